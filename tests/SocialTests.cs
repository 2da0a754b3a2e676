/*
 * Checks the earnings rewards, the social login and score posting, and the ad wrapper, each on a
 * freshly booted scene with a new temporary data folder. Rewards are triggered by clicking their
 * buttons on the earnings page, and the results are read from currency balances, toasts and button
 * visibility. Score posting is checked by setting Human.score, pausing the engine and querying
 * FB.API for the stored score. The Advertisement test reaches into the wrapper's private static
 * banner dictionary by reflection to see whether instances are reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Advertisements;
using BradaLix;
using BradaLix.Collections;
using BradaLix.UI;
using Facebook.Unity;
using UnityEngine;
using Xunit;
using static Start.Scene;

// Facebook and ads: the earnings rewards, the login, the score upload, Advertisement's calls.
public class SocialTests
{
	/// <summary>
	/// Prefix to which a reward slug and a child name are appended, as in
	/// Reward-easy_diamonds/Button.
	/// </summary>
	const string Rewards = "Menu/Sections/earnings/panel/Layout/Content/Reward-";
	const string Settings = "Menu/Sections/settings/panel/Layout/Content/";

	static long Diamonds => Currencies.instance.GetBalance("diamond");

	static void Boot()
	{
		Start.Scene.Boot(Directory.CreateTempSubdirectory("social").FullName, Path.Combine(AppContext.BaseDirectory, "Resources"));
		Frames(400);
	}

	/// <summary>
	/// Clicks and then waits 30 frames, so a reward and its toast are in place before the next
	/// assertion.
	/// </summary>
	static void Step(string path) { Click(path); Frames(30); }

	static bool Shown(string path) => ui.transform.Find(path).gameObject.activeSelf;

	[Fact]
	public void AdRewardGivesADiamondAVideoUntilFiveInTheWindow()
	{
		Boot();
		Step("Indicators/Store");
		for (int i = 1; i <= 5; i++)
		{
			Step(Rewards + "easy_diamonds/Button");
			// A new player starts with 10 diamonds, and each ad adds one: 11, 12, up to 15 after
			// the fifth.
			Assert.Equal(10L + i, Diamonds);
		}
		Assert.Equal(1f, Find<Progress>(Rewards + "easy_diamonds/Bar").fill);
		Step(Rewards + "easy_diamonds/Button");
		// A sixth ad in the same window is refused, so diamonds stay at 15 and the maximum toast
		// shows.
		Assert.Equal(15L, Diamonds);
		Assert.NotNull(ui.menu.toasts.Find("reward_ad_maximum"));
	}

	[Fact]
	public void FacebookLoginRewardGives25DiamondsOnce()
	{
		Boot();
		Assert.True(FB.IsInitialized);
		Step("Indicators/Store");
		Step(Rewards + "facebook_login/Button");
		// 35 is the seeded 10 plus the 25-diamond login reward.
		Assert.Equal(35L, Diamonds);
		Assert.True(Shown(Settings + "Facebook-Logout") && !Shown(Settings + "Facebook-Login"));
		Step(Rewards + "facebook_login/Button");
		Assert.NotNull(ui.menu.toasts.Find("reward_owned"));
		Step("Indicators/Settings");
		Step(Settings + "Facebook-Logout");
		Assert.True(Shown(Settings + "Facebook-Login") && !Shown(Settings + "Facebook-Logout"));
		Step(Settings + "Facebook-Login");
		// Logging out and back in does not pay the reward again. It stays at 35.
		Assert.Equal(35L, Diamonds);
	}

	[Fact]
	public void PageVisitRewardGivesItsCoinsWhenTheAppGoesToTheBackground()
	{
		Boot();
		Step("Indicators/Store");
		Step(Rewards + "visit_facebook/Button");
		Assert.Contains("https://www.facebook.com/examplegamepage/", Engine.openedUrls);
		Assert.Equal(1100L, Currencies.instance.GetBalance("coin"));
		Engine.Pause(true);
		// The coins were already given when the page was visited, and pausing leaves them at 1100,
		// so the reward is not paid twice.
		Assert.Equal(1100L, Currencies.instance.GetBalance("coin"));
	}

	[Fact]
	public void SavePostsTheScoreOnlyWhenLoggedIn()
	{
		Boot();
		// Reads the score field of the first entry in the response's data list. It stays -1 if the
		// callback has not run by the time FB.API returns.
		long Posted() { long score = -1; FB.API("/me/scores", HttpMethod.GET, r => score = (long) ((IDictionary<string, object>) ((List<object>) r.ResultDictionary["data"])[0])["score"]); return score; }
		Step("Indicators/Settings");
		Step(Settings + "Facebook-Login");
		Human.score = 4321;
		// Pausing is what makes the game save and post the score here.
		Engine.Pause(true);
		Assert.Equal(4321L, Posted());
		Step(Settings + "Facebook-Logout");
		Human.score = 5000;
		Engine.Pause(true);
		Step(Settings + "Facebook-Login");
		// The 5000 set while logged out was not posted, so logging back in still reads 4321.
		Assert.Equal(4321L, Posted());
	}

	[Fact]
	public void AdvertisementCreatesLoadsShowsAndCleansItsAds()
	{
		Boot();
		string ad = Brain.adMachineHeal;
		// banners is a private static field, so reflection is the only way to count the banner
		// instances that exist.
		var banners = (IDictionary) typeof(Advertisement).GetField("banners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Advertisement.CreateBanner(ad, 320, 50, 0, 0, true);
		object banner = banners.Values.Cast<object>().Single();
		Advertisement.CreateBanner(ad, 728, 90, 0, 0, true);
		// A second CreateBanner for the same ad, with a different size, keeps the existing
		// instance instead of adding one.
		Assert.Same(banner, banners.Values.Cast<object>().Single());
		Advertisement.CleanBanner(ad);
		Assert.False(Advertisement.ExistsBanner(ad));

		Advertisement.LoadInterstitial(ad, false);
		Assert.True(Advertisement.ExistsInterstitial(ad) && !Advertisement.IsLoadedInterstitial(ad));
		// Loading finishes two frames after the request, not during the call.
		Frames(2);
		Assert.True(Advertisement.IsLoadedInterstitial(ad));
		Advertisement.ShowInterstitial(ad);
		Assert.False(Advertisement.IsLoadedInterstitial(ad));
		Advertisement.CleanInterstitial(ad);
		Assert.False(Advertisement.ExistsInterstitial(ad));

		bool? rewarded = null, other = null;
		Advertisement.LoadRewarded(ad, false, success => rewarded = success);
		Frames(2);
		Assert.True(Advertisement.IsLoadedRewarded(ad));
		Advertisement.LoadRewarded(ad, false, success => other = success);
		Advertisement.ShowRewarded(ad);
		Frames(2);
		// Showing the ad reports success only to the first load's callback. The second
		// LoadRewarded, made while the ad was already loaded, never has its callback run.
		Assert.Equal((true, (bool?) null), (rewarded, other));
		Assert.False(Advertisement.ExistsRewarded(ad));
		Advertisement.LoadRewarded(ad, false, null);
		Advertisement.CleanRewarded(ad);
		Assert.False(Advertisement.ExistsRewarded(ad));

		// An ad name with no configuration throws instead of creating a banner.
		Assert.Throws<KeyNotFoundException>(() => Advertisement.CreateBanner("nope", 320, 50, 0, 0, false));
	}
}
