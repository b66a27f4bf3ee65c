/*
 * Static wrapper over UM_AdManager. init runs its setup at most once, and prepareBanner creates
 * one top-centered banner and keeps its id. The show, hide and refresh calls act on that id only
 * when it exists and the banner has loaded.
 */
using UnityEngine;

namespace TelroTro
{
	public class AdsController 
	{
		private static bool inited = false;
		private static int bID = -1;
		private static bool interstitialReady = false;


		private static GoogleMobileAdBanner banner = null;
		/// Initialise ads
		public static void init()
		{
			if (inited) return;
		
			UM_AdManager.instance.Init();
			inited = true;
		}
		
		/// Prepares the Banner.
		public static void prepareBanner(bool showOnLoad = true, int x = 0, int y = 0)
		{
			 bID = UM_AdManager.instance.CreateAdBanner(TextAnchor.UpperCenter);
		}
		
		/// Called when the Banner is to be loaded.
		private static void OnBannerLoaded(GoogleMobileAdBanner b)
		{
		}
		
		/// Shows the Banner.
		public static void showBanner()
		{
			// bID stays -1 until prepareBanner runs, and showing is skipped when the banner is
			// already on screen, so repeated calls do nothing extra.
			if (bID == -1 || 
			    !UM_AdManager.instance.IsBannerLoaded(bID) || 
			    UM_AdManager.instance.IsBannerOnScreen(bID)) return;

			UM_AdManager.instance.ShowBanner(bID);
		}

		/// Hides the Banner.
		public static void hideBanner()
		{
			if (bID == -1 || 
			    !UM_AdManager.instance.IsBannerLoaded(bID) || 
			    !UM_AdManager.instance.IsBannerOnScreen(bID)) return;
			
			UM_AdManager.instance.HideBanner(bID);
		}

		public static void refreshBanner()
		{
			if (bID == -1 || !UM_AdManager.instance.IsBannerLoaded(bID)) return;

			// Refresh first puts a loaded but hidden banner on screen.
			if (!UM_AdManager.instance.IsBannerOnScreen(bID))  UM_AdManager.instance.ShowBanner(bID);
			UM_AdManager.instance.RefreshBanner(bID);
		}
		
		public static void showInterstitial()
		{
			UM_AdManager.instance.StartInterstitialAd();
		}
	}
}
