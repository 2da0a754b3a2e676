// Stands in for Google Mobile Ads' InterstitialAd: a full-screen ad. A load succeeds in the next
// frame; a shown ad is used up and has to be loaded again.
using System;

namespace GoogleMobileAds.Api
{
	public sealed class InterstitialAd
	{
		private bool loaded = false;
		private bool destroyed = false;

		public event EventHandler<EventArgs> OnAdLoaded;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			AdEvents.Post(() =>
			{
				if (destroyed)
					return;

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
			loaded = false;
		}

		public void Destroy()
		{
			loaded = false;
			destroyed = true;
		}
	}
}
