using UnityEngine;
using BradaLix.Collections;
using BradaLix.UI;

namespace BradaLix.Transactions
{
	/// <summary>
	/// A price in one of the game's currencies ("coin", "diamond").
	/// </summary>
	public sealed class VirtualPayment : Payment
	{
		//Public:
		public string currency;
		public long price;

		public override Sprite icon
		{
			get { return UserInterface.instance.GetCurrencyIcon(currency); }
		}

		public override string text
		{
			get { return Utils.Format(price); }
		}

		/// <summary>
		/// Too small a balance throws InsufficientBalanceException: nothing is taken and nothing
		/// delivered.
		/// </summary>
		public override void Proceed(string reference)
		{
			Currencies.instance.Take(currency, price);
			Deliver(reference);
		}
	}
}
