/*
 * Wraps Google Mobile Ads behind static calls keyed by caller-chosen names, which adUnitsId turns
 * into ad unit ids. Banners and interstitials are kept per unit id in dictionaries. Reward videos
 * share one slot that holds at most one unit id at a time. Initialize or InitializeWithRewarded
 * must run first: every other method indexes adUnitsId and throws KeyNotFoundException for an
 * unknown name, and only InitializeWithRewarded sets rewardBasedVideo. A rewarded ad goes from
 * LoadRewarded to the loaded event, where autoplay shows it, then to the rewarded event, which
 * sets the success flag, and then to the closed event, which reports that flag and frees the slot.
 */
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Events;

namespace Advertisements
{
	public static class Advertisement
	{
		/// <summary>
		/// Initialize assigns the caller's dictionary itself, so later changes the caller makes to
		/// it are seen here.
		/// </summary>
		private static Dictionary<string, string> adUnitsId = new Dictionary<string, string>();
		private static RewardBasedVideoAd rewardBasedVideo = null;
		private static Dictionary<string, BannerView> banners = new Dictionary<string, BannerView>();
		private static Dictionary<string, InterstitialAd> interstitials = new Dictionary<string, InterstitialAd>();
		/// <summary>
		/// Unit id that occupies the reward video slot, or null when the slot is free; a failed
		/// load or a closed ad resets it.
		/// </summary>
		private static string rewarded = null;
		private static bool rewardedAutoplay = false;
		/// <summary>
		/// Only the rewarded event sets this, so an ad closed before its reward reports false.
		/// </summary>
		private static bool rewardedSuccess = false;
		private static UnityAction<bool> rewardedCallback = null;
		//Public:
		//Init:
		public static void Initialize(string appId, Dictionary<string, string> unitsId)
		{
			MobileAds.Initialize(appId);
			adUnitsId = unitsId;
		}
		public static void InitializeWithRewarded(string appId, Dictionary<string, string> unitsId)
		{
			Initialize(appId, unitsId);
			rewardBasedVideo = RewardBasedVideoAd.Instance;
			// A failed load frees the slot but does not call the callback, so the caller hears
			// nothing for that attempt.
			rewardBasedVideo.OnAdFailedToLoad += (sender, args) =>
			{
				rewarded = null;
			};
			rewardBasedVideo.OnAdLoaded += (sender, args) =>
			{
				if (rewardedAutoplay)
					rewardBasedVideo.Show();
			};
			rewardBasedVideo.OnAdRewarded += (sender, args) =>
			{
				rewardedSuccess = true;
			};
			rewardBasedVideo.OnAdClosed += (sender, args) =>
			{
				if (rewardedCallback != null)
					rewardedCallback(rewardedSuccess);
				rewarded = null;
			};
		}
		//Banner ad:
		public static void CreateBanner(string name, int width, int height, int x, int y, bool autoload)
		{
			var id = adUnitsId[name];
			// A banner that already exists for this unit id is left as it is, and the new size and
			// position are ignored.
			if (banners.ContainsKey(id))
				return;
			var size = new AdSize(width, height);
			var banner = new BannerView(id, size, x, y);
			banners[id] = banner;
			// Without autoload the banner stays empty until LoadBanner is called.
			if (autoload)
			{
				var request = new AdRequest.Builder().Build();
				banner.LoadAd(request);
			}
		}
		public static bool ExistsBanner(string name)
		{
			var id = adUnitsId[name];
			return banners.ContainsKey(id);
		}
		public static void LoadBanner(string name)
		{
			var id = adUnitsId[name];
			if (!banners.ContainsKey(id))
				return;
			var banner = banners[id];
			var request = new AdRequest.Builder().Build();
			banner.LoadAd(request);
		}
		public static void CleanBanner(string name)
		{
			var id = adUnitsId[name];
			if (!banners.ContainsKey(id))
				return;
			var banner = banners[id];
			banner.Destroy();
			banners.Remove(id);
		}
		//Interstitial ad:
		public static void LoadInterstitial(string name, bool autoplay)
		{
			var id = adUnitsId[name];
			// Loading is skipped while an instance for this unit id is registered, even one
			// already shown; CleanInterstitial must run before a fresh load.
			if (interstitials.ContainsKey(id))
				return;
			var interstitial = new InterstitialAd(id);
			var request = new AdRequest.Builder().Build();
			interstitial.LoadAd(request);
			interstitials[id] = interstitial;
			if (autoplay)
			{
				interstitial.OnAdLoaded += (sender, args) =>
				{
					interstitial.Show();
				};
			}
		}
		public static bool ExistsInterstitial(string name)
		{
			var id = adUnitsId[name];
			return interstitials.ContainsKey(id);
		}
		public static bool IsLoadedInterstitial(string name)
		{
			var id = adUnitsId[name];
			if (!interstitials.ContainsKey(id))
				return false;
			var interstitial = interstitials[id];
			return interstitial.IsLoaded();
		}
		public static void ShowInterstitial(string name)
		{
			var id = adUnitsId[name];
			if (!interstitials.ContainsKey(id))
				return;
			var interstitial = interstitials[id];
			if (interstitial.IsLoaded())
				interstitial.Show();
		}
		public static void CleanInterstitial(string name)
		{
			var id = adUnitsId[name];
			if (!interstitials.ContainsKey(id))
				return;
			var interstitial = interstitials[id];
			interstitial.Destroy();
			interstitials.Remove(id);
		}
		//Reward based video ad:
		public static void LoadRewarded(string name, bool autoplay, UnityAction<bool> callback)
		{
			var id = adUnitsId[name];
			// Repeating the load for the unit id already in the slot is ignored and keeps the
			// earlier callback; a different id takes over the slot and replaces its callback.
			if (rewarded == id)
				return;
			var request = new AdRequest.Builder().Build();
			rewardBasedVideo.LoadAd(request, id);
			rewarded = id;
			rewardedAutoplay = autoplay;
			rewardedSuccess = false;
			rewardedCallback = callback;
		}
		public static bool ExistsRewarded(string name)
		{
			var id = adUnitsId[name];
			return rewarded == id;
		}
		public static bool IsLoadedRewarded(string name)
		{
			var id = adUnitsId[name];
			if (rewarded != id)
				return false;
			return rewardBasedVideo.IsLoaded();
		}
		public static void ShowRewarded(string name)
		{
			var id = adUnitsId[name];
			if (rewarded != id)
				return;
			if (rewardBasedVideo.IsLoaded())
				rewardBasedVideo.Show();
		}
		public static void CleanRewarded(string name)
		{
			var id = adUnitsId[name];
			if (rewarded != id)
				return;
			// Only the local slot state is cleared. A video the SDK is still loading stays there,
			// but with autoplay off and no callback a late load neither shows nor reports.
			rewarded = null;
			rewardedAutoplay = false;
			rewardedSuccess = false;
			rewardedCallback = null;
		}
	}
}
