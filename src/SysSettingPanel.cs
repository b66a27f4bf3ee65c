/*
 * Edits volume and language on a panel and commits them on demand. OnEnable loads the stored
 * values into the sliders and highlights. applyMusic applies the slider volumes without storing
 * them, and applySettings stores all three, reloads the text and saves.
 */
using UnityEngine;
using SystemSettings;

public class SysSettingPanel : MonoBehaviour {
	public UISlider soundBar;
	public UISlider musicBar;
	private string language;
	public UISprite[] langButtons = new UISprite[3];
	// Use this for initialization
	void OnEnable () {
		soundBar.value = SettingData.instance.sfxVolume;
		musicBar.value = SettingData.instance.musicVolume;
		chooseLanguage(SettingData.instance.language);
	}
	public void chooseLanguage(string lang) {
		language = lang;
		// Any other code keeps index 0, so the first button lights up.
		int index = 0;
		if (lang == "zh-tw") {
			index = 0;
		}
		if (lang == "jp") {
			index = 1;
		}
		if (lang == "en") {
			index = 2;
		}
		for (int i = 0; i < langButtons.Length; i++) {
			if (index == i) {
				langButtons[i].color = Color.white;
			} else {
				langButtons[i].color = Color.grey;
			}
		}
	}
	public void applyMusic() {
		SoundSettings.updateVolume(soundBar.value, musicBar.value);
	}
	public void applySettings() {
		SettingData.instance.sfxVolume = soundBar.value;
		SettingData.instance.musicVolume = musicBar.value;
		SettingData.instance.language = language;
		SoundSettings.updateVolume();
		// Expects a TextAsset at Resources/Text/<language>; the remote text fetched next is
		// appended on top when it arrives.
		TextLocalization.Language.setLanguage((Resources.Load("Text/"+language) as TextAsset).text);
		ElbeTix.PlayerProfile.SetLang(language);
		ElbeTix.PlayerProfile.getLanguage(OnLanguageLoaded);
		SaveData.save();
	}
	void OnLanguageLoaded(string error, string message) {
		if (error == null) {
			TextLocalization.Language.appendLanguage(message);
		}
		// UpdateLocalized is broadcast even when the fetch failed, so labels refresh with the
		// local text.
		transform.root.BroadcastMessage("UpdateLocalized");
	}
	void OnDisable () {
		SoundSettings.updateVolume();
	}
}
