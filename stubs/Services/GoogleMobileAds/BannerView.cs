// Stands in for Google Mobile Ads' BannerView: a banner at a place on the screen. A load
// succeeds in the next frame; a destroyed banner loads no more.
using System;

namespace GoogleMobileAds.Api
{
	public sealed class BannerView
	{
		private bool destroyed = false;

		public event EventHandler<EventArgs> OnAdLoaded;

		/// <summary>
		/// There is no screen here to place the banner on.
		/// </summary>
		public BannerView(string adUnitId, AdSize adSize, int x, int y)
		{
		}

		public void LoadAd(AdRequest request)
		{
			AdEvents.Post(() =>
			{
				if (!destroyed && OnAdLoaded != null)
					OnAdLoaded(this, EventArgs.Empty);
			});
		}

		public void Destroy()
		{
			destroyed = true;
		}
	}
}
