// Stands in for Google Mobile Ads' AdRequest: a request for an ad, made by its builder.
namespace GoogleMobileAds.Api
{
	public sealed class AdRequest
	{
		private AdRequest()
		{
		}

		public sealed class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}
}
