// Stand-in for the Appodeal ads SDK: prints each call; an initialised or cached ad type reports loaded to
// its listener on a later frame, show reports shown (an interstitial then closes), hide hides.
using System;
using System.Collections.Generic;
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
	public interface IBannerAdListener
	{
		void onBannerLoaded(bool precache);
		void onBannerFailedToLoad();
		void onBannerShown();
		void onBannerClicked();
	}

	public interface IInterstitialAdListener
	{
		void onInterstitialLoaded(bool isPrecache);
		void onInterstitialFailedToLoad();
		void onInterstitialShown();
		void onInterstitialClosed();
		void onInterstitialClicked();
	}
}

namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		public const int INTERSTITIAL = 3;
		public const int BANNER = 4;
		public const int BANNER_BOTTOM = 8;

		static IBannerAdListener bannerListener;
		static IInterstitialAdListener interstitialListener;
		static HashSet<int> manualCache = new HashSet<int>();

		static string Name(int adTypes)
		{
			List<string> names = new List<string>();
			if ((adTypes & INTERSTITIAL) == INTERSTITIAL) names.Add("INTERSTITIAL");
			if ((adTypes & BANNER) != 0) names.Add("BANNER");
			if ((adTypes & BANNER_BOTTOM) != 0) names.Add("BANNER_BOTTOM");
			return string.Join("|", names);
		}

		public static void disableNetwork(string network)
		{
			Console.WriteLine("Ads: disable network " + network);
		}

		public static void disableLocationPermissionCheck()
		{
			Console.WriteLine("Ads: disable location permission check");
		}

		public static void disableWriteExternalStoragePermissionCheck()
		{
			Console.WriteLine("Ads: disable write external storage permission check");
		}

		public static void setBannerCallbacks(IBannerAdListener listener)
		{
			bannerListener = listener;
		}

		public static void setInterstitialCallbacks(IInterstitialAdListener listener)
		{
			interstitialListener = listener;
		}

		public static void setAutoCache(int adTypes, bool autoCache)
		{
			Console.WriteLine("Ads: auto cache " + Name(adTypes) + " " + autoCache);
			if (autoCache) manualCache.Remove(adTypes); else manualCache.Add(adTypes);
		}

		/// <summary>Ad types that cache automatically load at once.</summary>
		public static void initialize(string appKey, int adTypes)
		{
			// appKey is never read here, whereas the Appodeal SDK uses it to register the app.
			Console.WriteLine("Ads: initialize " + Name(adTypes));
			foreach (int type in new int[] { INTERSTITIAL, BANNER })
				if ((adTypes & type) == type && !manualCache.Contains(type)) Load(type);
		}

		public static void cache(int adTypes)
		{
			Console.WriteLine("Ads: cache " + Name(adTypes));
			Load(adTypes);
		}

		static void Load(int adType)
		{
			if (adType == INTERSTITIAL) Engine.Later(() => interstitialListener.onInterstitialLoaded(false));
			else Engine.Later(() => bannerListener.onBannerLoaded(false));
		}

		public static void show(int adTypes)
		{
			Console.WriteLine("Ads: show " + Name(adTypes));
			// An interstitial is reported shown even if none was loaded, and it closes by itself
			// right after instead of when the user closes it.
			if (adTypes == INTERSTITIAL)
				Engine.Later(() => {
					interstitialListener.onInterstitialShown();
					Engine.Later(() => interstitialListener.onInterstitialClosed());
				});
			else Engine.Later(() => bannerListener.onBannerShown());
		}

		public static void hide(int adTypes)
		{
			// Only prints here; the Appodeal SDK removes the banner from the screen.
			Console.WriteLine("Ads: hide " + Name(adTypes));
		}
	}
}
