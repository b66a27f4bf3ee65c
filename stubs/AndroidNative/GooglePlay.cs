// Stands in for Android Native's Google Play services: the player from the setting GOOGLE_PLAYER "id:name", friends from GOOGLE_FRIENDS "id,id", unlocked achievements from GOOGLE_UNLOCKED "name,name".
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayerTemplate
{
	public string playerId, name;
	public Texture2D image;
	public GooglePlayerTemplate(string id, string name) { playerId = id; this.name = name; }
}

public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED, STATE_HIDDEN }

public class GPAchievement
{
	public string name;
	public GPAchievementState state = GPAchievementState.STATE_REVEALED;
	public GPAchievement(string name) { this.name = name; }
}

public class GooglePlayResult
{
	public bool IsSucceeded;
	public GooglePlayResult(bool ok) { IsSucceeded = ok; }
}

public class GooglePlayConnectionResult
{
	public bool IsSuccess;
	public GooglePlayConnectionResult(bool ok) { IsSuccess = ok; }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	public void connect()
	{
		// The player comes from the GOOGLE_PLAYER environment variable instead of a Google
		// sign-in, and the result event fires at once.
		string[] u = NativeSettings.Account("GOOGLE_PLAYER");
		GooglePlayManager.instance.player = u == null ? null : new GooglePlayerTemplate(u[0], u[1]);
		Debug.Log(u == null ? "Google Play: connection refused" : "Google Play: connected as " + u[1]);
		if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(new GooglePlayConnectionResult(u != null));
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public static event Action<GooglePlayResult> ActionFriendsListLoaded, ActionAchievementsLoaded;
	public GooglePlayerTemplate player { get; internal set; }
	public List<string> friendsList = new List<string>();
	readonly Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();

	public void LoadAchievements()
	{
		if (player != null)
			foreach (string n in NativeSettings.List("GOOGLE_UNLOCKED")) GetAchievement(n).state = GPAchievementState.STATE_UNLOCKED;
		if (ActionAchievementsLoaded != null) ActionAchievementsLoaded(new GooglePlayResult(player != null));
	}

	public void LoadConnectedPlayers()
	{
		friendsList = player != null ? NativeSettings.List("GOOGLE_FRIENDS") : new List<string>();
		if (ActionFriendsListLoaded != null) ActionFriendsListLoaded(new GooglePlayResult(player != null));
	}

	public GPAchievement GetAchievement(string name)
	{
		GPAchievement a;
		if (!achievements.TryGetValue(name, out a)) achievements[name] = a = new GPAchievement(name);
		return a;
	}

	public void ShowAchievementsUI()
	{
		var l = new List<string>();
		foreach (GPAchievement a in achievements.Values) l.Add(a.name + (a.state == GPAchievementState.STATE_UNLOCKED ? " (unlocked)" : " (locked)"));
		Debug.Log("Google Play achievements: " + string.Join(", ", l));
	}
}
