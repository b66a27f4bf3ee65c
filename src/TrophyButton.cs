/*
 * On release, plays a click and opens the Google Play achievements screen, logging in first when
 * no player is signed in.
 */
using UnityEngine;
using ElbeTix;

public class TrophyButton : MonoBehaviour {
	void OnPress(bool pressed) {
		
		if (pressed) {
			return;
		}
		
		MasterAudio.PlaySoundAndForget("Click");
		
		if (GooglePlayManager.instance.player != null) {
			GooglePlayManager.instance.ShowAchievementsUI();	
		} else {
			PlayerProfile.loginGoogle(SystemSettings.SettingData.instance.language, OnGoogleLoginComplete);
		}
	}
	
	private void OnGoogleLoginComplete (string error, string message) {
		if (error == null) {
			// After a successful login, trophy i takes the unlocked state of the achievement for
			// TrophyEnum value i; a failed login does nothing.
			for (int i = 0; i < TrophyClass.list.Length; i++) {
				GPAchievement ac = GooglePlayManager.instance.GetAchievement(TrophyClass.getName((TrophyEnum)i));
				TrophyClass.list[i].unlocked = ac.state == GPAchievementState.STATE_UNLOCKED;
			}
			GooglePlayManager.instance.ShowAchievementsUI();
		}
	}
}
