// Stands in for the app store's billing service: a product as the store lists it.
namespace Billing
{
	public sealed class Product
	{
		public string sku;
		public float price;
	}
}
