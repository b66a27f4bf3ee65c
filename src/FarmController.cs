/*
 * Keeps the HUD's coin, gem and level labels in step with SaveData and appends lines to the
 * on-screen log. When signed in, on start it asks the backend for each of four leaderboards three
 * ways and for the mail, and only logs error replies. A static instance, set in Awake and cleared
 * only by its own OnDestroy, lets LogTab be called from anywhere and drop text when no farm is
 * loaded. UpdateLocalNotifications cancels everything pending, then reschedules from the server
 * clock.
 */
using UnityEngine;
using System;
using ElbeTix;

/// <summary>
/// The farm scene's HUD, event log and local notifications; asks for the boards and mail on start.
/// </summary>
public class FarmController : MonoBehaviour {
	public static FarmController instance;
	public UILabel coinLabel, gemLabel, levelLabel;
	public UITextList log;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		// Clears the instance only if it still points here, so a newer controller's Awake is not
		// undone.
		if (instance == this) instance = null;
	}

	void Start() {
		updateHUD();
		// Without an access token, only the HUD is filled.
		if (PlayerProfile.AccessToken == null) return;
		foreach (string key in new string[] { "playerLvl", "sheepSold", "dailyRevenue", "sheepUnlocked" }) {
			PlayerProfile.retreiveLeaderboard(key, OnServerReply);
			PlayerProfile.retreiveLeaderboardTop(key, OnServerReply);
			PlayerProfile.retreiveLeaderboardFriends(key, OnServerReply);
		}
		PlayerProfile.getMail(OnServerReply);
	}

	void OnServerReply(string error, string message) {
		if (error != null) Debug.Log(error);
	}

	public void updateHUD() {
		coinLabel.text = SaveData.instance.coin.ToString();
		gemLabel.text = SaveData.instance.gem.ToString();
		levelLabel.text = SaveData.instance.level.ToString();
	}

	public static void LogTab(string text) {
		if (instance != null && instance.log != null) instance.log.Add(text);
	}

	public void UpdateLocalNotifications() {
		AndroidNotificationManager.instance.CancelAllLocalNotifications();
		DateTime now = PlayerProfile.ServerTime;
		if (SaveData.instance.HasItem(FarmItem.food1)) {
			Schedule(TextLocalization.Language.text("food1"), TextLocalization.Language.text("foodBroken"), SaveData.instance.foodExpire - now);
		}
		foreach (Sheep s in SaveData.instance.Sheeps) {
			if (s != null && s.status == 0) {
				// Each sheep with status 0 is notified at its birth time plus the breed's growth
				// minutes. For example, born 10 minutes ago with growth 30 gives a wait of 20
				// minutes.
				Schedule(s.sheepName, s.sheepName + TextLocalization.Language.text("growUp"), s.birthtime.AddMinutes(ShephardConfig.SheepCfg[s.breedName]["growth"].AsFloat) - now);
			}
		}
	}

	/// <summary>
	/// Waits under one second, including ones already past, are skipped. The rest are truncated to
	/// whole seconds.
	/// </summary>
	static void Schedule(string title, string message, TimeSpan wait) {
		if (wait.TotalSeconds >= 1) AndroidNotificationManager.instance.ScheduleLocalNotification(title, message, (int)wait.TotalSeconds);
	}
}
