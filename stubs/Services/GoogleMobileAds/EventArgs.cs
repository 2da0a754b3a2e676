// Stands in for Google Mobile Ads' event arguments of a failed load, a rewarded video and a custom
// native ad; the game reads none of their contents.
using System;

namespace GoogleMobileAds.Api
{
	public sealed class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public sealed class Reward : EventArgs
	{
	}

	public sealed class CustomNativeEventArgs : EventArgs
	{
	}
}
