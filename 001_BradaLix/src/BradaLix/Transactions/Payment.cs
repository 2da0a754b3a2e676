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
		/// features themselves; they also store the bought levels, which are set here too, so that
		/// a purchase made elsewhere is not lost.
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
				case "machine_upgrades":
				{
					string group;
					int level;
					ParseLevel(name, out group, out level);
					MachineUpgrades.instance.SetLevelOfGroup(group, level);
					break;
				}
				case "skills":
				{
					string group;
					int level;
					ParseLevel(name, out group, out level);
					Skills.instance.SetLevelOfGroup(group, level);
					break;
				}
				case "packs":
					Packs.Receive(name);
					break;
			}

			UserInterface.instance.PurchaseFeedback();
		}

		//Private:
		/// <summary>
		/// "rhinarium_drill_speed_2" gives the group "rhinarium_drill_speed" and level 2.
		/// </summary>
		private static void ParseLevel(string name, out string group, out int level)
		{
			int underscore = name.LastIndexOf('_');
			group = name.Substring(0, underscore);
			level = int.Parse(name.Substring(underscore + 1));
		}
	}
}
