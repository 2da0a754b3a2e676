using System;
using UnityEngine;
using BradaLix.Collections;
using BradaLix.UI;

namespace BradaLix.Transactions
{
	/// <summary>
	/// What the player pays for something. The reference names what is bought, as "table:name",
	/// e.g. "gadgets:c4" or "packs:1_tier_50_diamonds".
	/// </summary>
	public abstract class Payment
	{
		//Public:
		public abstract Sprite icon { get; }

		public abstract string text { get; }

		/// <summary>
		/// Pays and, once paid, delivers what the reference names.
		/// </summary>
		public abstract void Proceed(string reference);

		/// <summary>
		/// Hands over what a paid reference names. The menus equip bought machines, worlds and
		/// features themselves, and store the bought upgrade and skill levels.
		/// </summary>
		public static void Deliver(string reference)
		{
			int colon = reference.IndexOf(':');
			string table = reference.Substring(0, colon);
			string name = reference.Substring(colon + 1);

			switch (table)
			{
				case "gadgets":
					Gadgets.instance.Give(name, 1);
					break;
				case "machines":
					Machines.instance.Own(name);
					break;
				case "environments":
					Environments.instance.Own(name);
					break;
				case "machine_features":
					MachineFeatures.instance.Own(name);
					break;
				case "packs":
					Packs.Receive(name);
					break;
			}

			UserInterface.instance.PurchaseFeedback();
		}
	}
}
