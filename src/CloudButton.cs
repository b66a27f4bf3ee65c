using UnityEngine;
using SystemSettings;

public class CloudButton : MonoBehaviour {
	public bool on = false;
	private UISprite mySprite;

	// Use this for initialization
	void Start () {
		mySprite = GetComponent<UISprite>();
		Show();
	}

	/// <summary>
	/// Greys the sprite on press; release turns the cloud save on or off and shows it: white on, grey off.
	/// </summary>
	void OnPress(bool pressed) {
		if (pressed) {
			mySprite.color = Color.grey;
		} else {
			MasterAudio.PlaySoundAndForget("Click");
			SettingData.instance.cloudSave = 1 - SettingData.instance.cloudSave;
			Show();
		}
	}

	void Show() {
		on = SettingData.instance.cloudSave == 1;
		mySprite.color = on ? Color.white : Color.grey;
	}
}
