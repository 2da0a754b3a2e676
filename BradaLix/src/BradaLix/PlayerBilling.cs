using System.Collections.Generic;
using Billing;
using BradaLix.Collections;
using BradaLix.Transactions;
using BradaLix.UI;

namespace BradaLix
{
	/// <summary>
	/// The player's side of the app store: which packs can be bought for real money, buying them
	/// and delivering what the store has paid.
	/// </summary>
	public static class PlayerBilling
	{
		//Private:
		private static bool connected = false;
		private static bool fetched = false;

		//Public:
		public static bool canMakePayments
		{
			get { return connected; }
		}

		public static bool areProductsFetched
		{
			get { return fetched; }
		}

		public static void Setup()
		{
			connected = BillingClient.Connect();
			Refresh();
		}

		/// <summary>
		/// Fetches the store's products for the market packs and delivers paid purchases that were
		/// not delivered yet.
		/// </summary>
		public static void Refresh()
		{
			if (!connected)
				return;

			var prices = new Dictionary<string, float>();
			foreach (var pack in Packs.models.Values)
			{
				var payment = pack.payment as MarketPayment;
				if (payment != null)
					prices[payment.sku] = payment.price;
			}
			Product[] products = BillingClient.QueryProducts(prices);
			fetched = products.Length == prices.Count;

			foreach (Billing.Purchase purchase in BillingClient.QueryPurchases())
				Deliver(purchase);
		}

		/// <summary>
		/// Asks the store to buy the sku; the overlay shows while the store is asked. An unpaid
		/// answer delivers nothing.
		/// </summary>
		public static void Purchase(string sku, string reference)
		{
			UserInterface.instance.ShowOverlay(Localization.Get("billing_waiting"));
			Billing.Purchase purchase = BillingClient.Buy(sku, reference);
			UserInterface.instance.HideOverlay();

			if (purchase.isPaid)
				Deliver(purchase);
		}

		//Private:
		private static void Deliver(Billing.Purchase purchase)
		{
			Payment.Deliver(purchase.payload);
			BillingClient.Consume(purchase);
		}
	}
}
