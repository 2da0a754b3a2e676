using UnityEngine;

namespace BradaLix.Transactions
{
	/// <summary>
	/// A price in real money, paid to the app store through PlayerBilling.
	/// </summary>
	public sealed class MarketPayment : Payment
	{
		//Public:
		public string sku;
		public float price;

		/// <summary>
		/// No currency icon: the pack buttons hide it.
		/// </summary>
		public override Sprite icon
		{
			get { return null; }
		}

		public override string text
		{
			get { return "$" + Utils.Format(price); }
		}

		/// <summary>
		/// The reference travels with the store purchase and is delivered once the store answers
		/// paid, here or on a later PlayerBilling.Refresh.
		/// </summary>
		public override void Proceed(string reference)
		{
			PlayerBilling.Purchase(sku, reference);
		}
	}
}
