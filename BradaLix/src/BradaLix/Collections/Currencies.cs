/*
 * Holds persistent 64-bit currency balances under the "currencies" key, reached through a lazily
 * created shared instance. When created, it seeds the starting balances by baking each pair and
 * adding them in one batch after the base setup.
 */
using BradaLix;
using Storing;
using Storing.Collections;
using System.Collections.Generic;

namespace BradaLix.Collections
{
	public sealed class Currencies : Countables64
	{
		/// <summary>
		/// Starting balances: 10 diamonds and 100 coins.
		/// </summary>
		private static Dictionary<string, long> initialBalances = new Dictionary<string, long>()
		{
			{ "diamond", 10 },
			{ "coin", 100 },
		};
		private static Currencies singleton = null;

		public static Currencies instance
		{
			get
			{
				if (singleton == null)
					singleton = new Currencies();
				return singleton;
			}
		}

		public Currencies() : base("currencies") { }

		protected override void OnCreate()
		{
			base.OnCreate();
			var list = new List<StoreDictionary>();
			foreach (var pair in initialBalances)
			{
				list.Add(Bake(pair.Key, pair.Value));
			}
			Add(list.ToArray());
		}
	}
}
