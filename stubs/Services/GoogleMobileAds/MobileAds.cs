// Stands in for Google Mobile Ads' MobileAds: starting the SDK for the app.
namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId)
		{
			AdEvents.Open();
		}
	}
}
