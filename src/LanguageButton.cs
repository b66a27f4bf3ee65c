/*
 * Greys the sprite while pressed; on release it restores white, clicks and hands lang to the
 * parent's panel.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour {
	public string lang;
	private UISprite mySprite;

	// Use this for initialization
	void Start () {
		mySprite = GetComponent<UISprite>();
	}

	void OnPress(bool pressed) {
		if (pressed) {
			mySprite.color = Color.grey;
		} else {
			mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click");
			// The parent must carry a SysSettingPanel, which only marks the pick.
			transform.parent.GetComponent<SysSettingPanel>().chooseLanguage(lang);
		}
	}
}
