// Stands in for the app store's billing service: one purchase as the store answers it.
namespace Billing
{
	public sealed class Purchase
	{
		public string sku;

		/// <summary>
		/// What the app handed over with the purchase; the store gives it back unchanged.
		/// </summary>
		public string payload;

		public bool isPaid;
	}
}
