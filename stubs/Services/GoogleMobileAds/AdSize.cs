// Stands in for Google Mobile Ads' AdSize: a banner's size, which the stand-in, drawing no banner,
// does not keep.
namespace GoogleMobileAds.Api
{
	public sealed class AdSize
	{
		public AdSize(int width, int height)
		{
		}
	}
}
