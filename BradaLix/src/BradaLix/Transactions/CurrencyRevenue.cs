using System;
using UnityEngine;
using BradaLix.Collections;
using BradaLix.UI;

namespace BradaLix.Transactions
{
	/// <summary>
	/// An amount of one of the game's currencies ("coin", "diamond").
	/// </summary>
	public sealed class CurrencyRevenue : Revenue
	{
		//Public:
		public string currency;
		public long amount;

		public override Sprite icon
		{
			get { return UserInterface.instance.GetCurrencyIcon(currency); }
		}

		public override string text
		{
			get { return Utils.Format(amount); }
		}

		/// <summary>
		/// Gives amount plus what was added, rounded to whole units; e.g. 10 coins sold with a
		/// barter skill of 1.1 give 11.
		/// </summary>
		public override void Proceed(bool sale)
		{
			float total = amount + added;
			if (sale)
				total *= Human.barterSkill;
			Currencies.instance.Give(currency, (long)Math.Round(total));
		}
	}
}
