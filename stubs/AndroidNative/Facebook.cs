// Stands in for Android Native's SA_Singleton and its Facebook plugin: the account and friends come from the settings FB_USER "id:name" and FB_FRIENDS "id,id".
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;
	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<T>();
			}
			return _instance;
		}
	}
}

static class NativeSettings
{
	public static string[] Account(string key)
	{
		string v = Environment.GetEnvironmentVariable(key);
		if (string.IsNullOrEmpty(v)) return null;
		int i = v.IndexOf(':');
		return i < 0 ? new[] { v, v } : new[] { v.Substring(0, i), v.Substring(i + 1) };
	}
	public static List<string> List(string key)
	{
		var l = new List<string>();
		foreach (string s in (Environment.GetEnvironmentVariable(key) ?? "").Split(','))
			if (s.Trim().Length > 0) l.Add(s.Trim());
		return l;
	}
}

public class FacebookUserInfo
{
	public string id, name;
	public FacebookUserInfo(string id, string name) { this.id = id; this.name = name; }
}

public class FBResult
{
	public bool IsSucceeded;
	public FBResult(bool ok) { IsSucceeded = ok; }
}

public class FBAppRequestResult : FBResult
{
	public List<string> Recipients;
	public FBAppRequestResult(bool ok, List<string> to) : base(ok) { Recipients = to; }
}

public class SPFacebook : SA_Singleton<SPFacebook>
{
	public event Action OnInitCompleteAction;
	public event Action<FBResult> OnAuthCompleteAction, OnUserDataRequestCompleteAction, OnFriendsDataRequestCompleteAction;
	public event Action<FBAppRequestResult> OnAppRequestCompleteAction;
	public bool IsInited { get; private set; }
	public bool IsLoggedIn { get; private set; }
	public FacebookUserInfo userInfo;
	public List<FacebookUserInfo> friendsList = new List<FacebookUserInfo>();

	public void Init()
	{
		IsInited = true;
		Debug.Log("Facebook: initialized");
		if (OnInitCompleteAction != null) OnInitCompleteAction();
	}

	// The sign-in dialog answers on a later frame.
	public void Login() => StartCoroutine(Answer());

	System.Collections.IEnumerator Answer()
	{
		yield return null;
		// The account comes from the FB_USER environment variable instead of a Facebook sign-in;
		// an unset variable means login is refused.
		string[] u = NativeSettings.Account("FB_USER");
		IsLoggedIn = u != null;
		Debug.Log(IsLoggedIn ? "Facebook: logged in as " + u[1] : "Facebook: login refused");
		if (OnAuthCompleteAction != null) OnAuthCompleteAction(new FBResult(IsLoggedIn));
	}

	public void LoadUserData()
	{
		string[] u = NativeSettings.Account("FB_USER");
		userInfo = IsLoggedIn && u != null ? new FacebookUserInfo(u[0], u[1]) : null;
		if (OnUserDataRequestCompleteAction != null) OnUserDataRequestCompleteAction(new FBResult(userInfo != null));
	}

	public void LoadFrientdsInfo(int limit)
	{
		friendsList.Clear();
		if (IsLoggedIn)
			foreach (string id in NativeSettings.List("FB_FRIENDS"))
				if (friendsList.Count < limit) friendsList.Add(new FacebookUserInfo(id, null));
		if (OnFriendsDataRequestCompleteAction != null) OnFriendsDataRequestCompleteAction(new FBResult(IsLoggedIn));
	}

	public void Post(string toId, string link, string name, string caption, string description, string picture, string actionName, string actionLink, string reference)
	{
		// Nothing reaches Facebook, and no completion event fires.
		Debug.Log("Facebook: post \"" + name + "\" " + caption + " / " + description + " " + link + " " + picture);
	}

	public void AppRequest(string message)
	{
		var to = new List<string>();
		// No request reaches Facebook; the recipients are simply all loaded friends.
		if (IsLoggedIn) foreach (FacebookUserInfo f in friendsList) to.Add(f.id);
		Debug.Log("Facebook: app request \"" + message + "\" to " + (to.Count > 0 ? string.Join(",", to) : "nobody"));
		if (OnAppRequestCompleteAction != null) OnAppRequestCompleteAction(new FBAppRequestResult(IsLoggedIn && to.Count > 0, to));
	}
}
