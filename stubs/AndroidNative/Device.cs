// Stands in for Android Native's device services: share intents, ads (Ultimate Mobile / Google Mobile Ads), local notifications and the iOS result type; each prints what it shows.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ISN_Error
{
	public string description;
}

public class ISN_Result
{
	public bool IsSucceeded;
	public ISN_Error error;
}

public static class AndroidSocialGate
{
	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
	{
		// Unlike the real share intent, no share chooser opens; the stub only logs.
		Debug.Log("Share via " + packageNamePattern + ": " + caption + ": " + message + (texture != null ? " (with image)" : ""));
	}
}

public class GoogleMobileAdBanner
{
	public int id;
	public TextAnchor anchor;
	public bool IsLoaded, IsOnScreen;
}

public class UM_AdManager
{
	public static readonly UM_AdManager instance = new UM_AdManager();
	readonly List<GoogleMobileAdBanner> banners = new List<GoogleMobileAdBanner>();
	bool inited;

	public void Init() { inited = true; Debug.Log("Ads: initialized"); }

	public int CreateAdBanner(TextAnchor anchor)
	{
		var b = new GoogleMobileAdBanner { id = banners.Count + 1, anchor = anchor };
		// No ad is requested from any network; a banner counts as loaded at once whenever Init ran
		// and the device is reachable.
		b.IsLoaded = inited && Application.internetReachability != NetworkReachability.NotReachable;
		banners.Add(b);
		Debug.Log("Ads: banner " + b.id + " at " + anchor + (b.IsLoaded ? " loaded" : " failed to load"));
		return b.id;
	}

	GoogleMobileAdBanner Banner(int id) { return id > 0 && id <= banners.Count ? banners[id - 1] : null; }
	public bool IsBannerLoaded(int id) { var b = Banner(id); return b != null && b.IsLoaded; }
	public bool IsBannerOnScreen(int id) { var b = Banner(id); return b != null && b.IsOnScreen; }
	public void ShowBanner(int id) { Place(id, true); }
	public void HideBanner(int id) { Place(id, false); }
	void Place(int id, bool on)
	{
		var b = Banner(id);
		if (b == null || !b.IsLoaded) return;
		b.IsOnScreen = on;
		Debug.Log("Ads: banner " + id + (on ? " shown" : " hidden"));
	}
	public void RefreshBanner(int id) { if (IsBannerLoaded(id)) Debug.Log("Ads: banner " + id + " refreshed"); }
	public void StartInterstitialAd()
	{
		// No interstitial appears; the stub only logs.
		Debug.Log(inited && Application.internetReachability != NetworkReachability.NotReachable ? "Ads: interstitial shown" : "Ads: no interstitial");
	}
}

public class LocalNotificationTemplate
{
	public int id;
	public string title, message;
	public DateTime fireDate;
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	public readonly List<LocalNotificationTemplate> scheduled = new List<LocalNotificationTemplate>();
	int lastId;

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		// Nothing is scheduled with Android; the notification is only kept in scheduled and
		// logged, and cancelling just clears that list.
		var n = new LocalNotificationTemplate { id = ++lastId, title = title, message = message, fireDate = DateTime.Now.AddSeconds(seconds) };
		scheduled.Add(n);
		Debug.Log("Notification " + n.id + " at " + n.fireDate.ToString("yyyy-MM-dd HH:mm:ss") + ": " + title + ": " + message);
		return n.id;
	}

	public void CancelAllLocalNotifications() { scheduled.Clear(); }
}
