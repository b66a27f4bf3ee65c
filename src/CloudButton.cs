using UnityEngine;

public class CloudButton : MonoBehaviour {
	public bool on = false;
	private UISprite mySprite;

	// Use this for initialization
	void Start () {
		mySprite = GetComponent<UISprite>();
	}

	/// <summary>
	/// Greys the sprite on press; nothing restores the colour on release.
	/// </summary>
	void OnPress(bool pressed) {
		if (pressed) {
			mySprite.color = Color.grey;
		} else {
			MasterAudio.PlaySoundAndForget("Click");
		}
	}
}
