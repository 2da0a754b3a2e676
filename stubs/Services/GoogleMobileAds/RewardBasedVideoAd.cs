// Stands in for Google Mobile Ads' RewardBasedVideoAd: the one rewarded video of the app. A load
// succeeds in the next frame (a request without an ad unit fails); a shown video rewards the
// player in the frame after, then closes.
using System;

namespace GoogleMobileAds.Api
{
	public sealed class RewardBasedVideoAd
	{
		private static RewardBasedVideoAd instance = null;

		/// <summary>
		/// The run of the game (AdEvents.session) this instance belongs to.
		/// </summary>
		private int session;
		private bool loaded = false;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		public static RewardBasedVideoAd Instance
		{
			get
			{
				// One instance a run: a new run of the game gets a new one, with no handlers yet.
				AdEvents.Open();

				if (instance == null || instance.session != AdEvents.session)
					instance = new RewardBasedVideoAd() { session = AdEvents.session };

				return instance;
			}
		}

		private RewardBasedVideoAd()
		{
		}

		public void LoadAd(AdRequest request, string adUnitId)
		{
			AdEvents.Post(() =>
			{
				if (string.IsNullOrEmpty(adUnitId))
				{
					if (OnAdFailedToLoad != null)
						OnAdFailedToLoad(this, new AdFailedToLoadEventArgs());
					return;
				}

				loaded = true;

				if (OnAdLoaded != null)
					OnAdLoaded(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			if (!loaded)
				return;

			loaded = false;

			// The player watches the video to its end: the reward comes, then the video closes.
			AdEvents.Post(() =>
			{
				if (OnAdRewarded != null)
					OnAdRewarded(this, new Reward());

				if (OnAdClosed != null)
					OnAdClosed(this, EventArgs.Empty);
			});
		}
	}
}
