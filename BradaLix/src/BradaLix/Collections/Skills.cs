using System;
using System.Collections.Generic;
using Storing;
using Storing.Collections;
using BradaLix.Transactions;

namespace BradaLix.Collections
{
	/// <summary>
	/// The player's skills, each with five levels bought in coins. One row per level, grouped by
	/// skill, like MachineUpgrades.
	/// </summary>
	public sealed class Skills : Upgradables
	{
		public class Model
		{
			public Payment payment;

			/// <summary>
			/// What the skill is worth at this level: extra gadgets for gadgets_capacity, the
			/// extra sale share for barter_skill (0.1 sells for 110%), thousandths of luck for
			/// luckiness.
			/// </summary>
			public float value;
		}

		/// <summary>
		/// Levels are bought in order; level N is models[skill][N - 1].
		/// </summary>
		static public readonly Dictionary<String, Model[]> models =
			new Dictionary<String, Model[]>() {
			{ "gadgets_capacity", new[] { Level(5000, 5f), Level(15000, 10f), Level(50000, 15f), Level(150000, 20f), Level(500000, 30f) } },
			{ "barter_skill", new[] { Level(2500, 0.1f), Level(10000, 0.2f), Level(40000, 0.3f), Level(150000, 0.5f), Level(500000, 0.75f) } },
			{ "luckiness", new[] { Level(5000, 10f), Level(20000, 25f), Level(75000, 50f), Level(250000, 100f), Level(750000, 200f) } }
		};

		public Skills() : base("skills")
		{}

		static private Skills singleton;
		static public Skills instance
		{
			get
			{
				if (singleton == null) singleton = new Skills();

				return singleton;
			}
		}

		/// <summary>
		/// Level is the offset into the levels: "luckiness", 0 gives "skill_luckiness_0_title".
		/// </summary>
		static public String GetTitle(String skill, int level)
		{
			return Localization.Get("skill_" + skill + "_" + level + "_title");
		}

		static public String GetDescription(String skill, int level)
		{
			return Localization.Get("skill_" + skill + "_" + level + "_description");
		}

		/// <summary>
		/// The value of the bought level, 0 before the first.
		/// </summary>
		public float GetValue(String skill)
		{
			int level = GetLevelOfGroup(skill);
			if (level <= 0) return 0f;

			return models[skill][level - 1].value;
		}

		/// <summary>
		/// Level is 1-based, e.g. "skills:barter_skill_2" pays the second level.
		/// </summary>
		public void Purchase(String skill, int level)
		{
			models[skill][level - 1].payment.Proceed(table + ":" + skill + "_" + level);
		}

		protected override void OnCreate()
		{
			base.OnCreate();

			var builder = new List<StoreDictionary>();

			foreach (var skill in models)
			{
				for (int level = 1; level <= skill.Value.Length; level++)
				{
					builder.Add(Bake(skill.Key + "_" + level, skill.Key, level, false));
				}
			}

			Add(builder.ToArray());
		}

		static private Model Level(int price, float value)
		{
			return new Model { payment = new VirtualPayment { currency = "coin", price = price }, value = value };
		}
	}
}
