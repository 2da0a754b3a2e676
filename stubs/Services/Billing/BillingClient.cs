// Stands in for the app store's billing service. There is no store here: every purchase comes
// back unpaid, unless a test's own call to MarkPaid has marked that sku paid.
using System.Collections.Generic;

namespace Billing
{
	public static class BillingClient
	{
		private static HashSet<string> paidSkus = new HashSet<string>();
		private static List<Purchase> unconsumed = new List<Purchase>();

		/// <summary>
		/// The store is always there and lets this device pay.
		/// </summary>
		public static bool Connect()
		{
			return true;
		}

		/// <summary>
		/// Lists the asked skus at the prices the app gives.
		/// </summary>
		public static Product[] QueryProducts(Dictionary<string, float> prices)
		{
			var products = new List<Product>();
			foreach (var pair in prices)
				products.Add(new Product { sku = pair.Key, price = pair.Value });
			return products.ToArray();
		}

		/// <summary>
		/// A paid purchase stays in the store's list until it is consumed.
		/// </summary>
		public static Purchase Buy(string sku, string payload)
		{
			var purchase = new Purchase { sku = sku, payload = payload, isPaid = paidSkus.Contains(sku) };
			if (purchase.isPaid)
				unconsumed.Add(purchase);
			return purchase;
		}

		/// <summary>
		/// The paid purchases that were not consumed yet, e.g. to restore after an interruption.
		/// </summary>
		public static Purchase[] QueryPurchases()
		{
			return unconsumed.ToArray();
		}

		public static void Consume(Purchase purchase)
		{
			unconsumed.Remove(purchase);
		}

		/// <summary>
		/// Test hook: from now on purchases of this sku come back paid.
		/// </summary>
		public static void MarkPaid(string sku)
		{
			paidSkus.Add(sku);
		}

		/// <summary>
		/// Test hook: forgets the marks and the unconsumed purchases.
		/// </summary>
		public static void Reset()
		{
			paidSkus.Clear();
			unconsumed.Clear();
		}
	}
}
