// Stands in for Google Mobile Ads' AdSize: a banner's width and height.
namespace GoogleMobileAds.Api
{
	public sealed class AdSize
	{
		public int Width { get; private set; }
		public int Height { get; private set; }

		public AdSize(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}
}
