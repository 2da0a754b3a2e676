// Stands in for Google Mobile Ads' event arguments: why a load failed, what a video rewarded,
// and the custom native ad a loader got.
using System;

namespace GoogleMobileAds.Api
{
	public sealed class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public sealed class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public sealed class CustomNativeEventArgs : EventArgs
	{
	}
}
