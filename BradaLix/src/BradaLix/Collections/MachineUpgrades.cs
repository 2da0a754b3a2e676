using System.Collections.Generic;
using Storing;
using Storing.Collections;
using BradaLix.Transactions;

namespace BradaLix.Collections {
	/// <summary>
	/// Machine upgrade list.
	/// </summary>
	public sealed class MachineUpgrades : Upgradables {
		/// <summary>
		/// Created lazily by the instance property below.
		/// </summary>
		private static MachineUpgrades singleton = null;

		public static MachineUpgrades instance {
			get {
				if (singleton == null)
					singleton = new MachineUpgrades();
				return singleton;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BradaLix.Collections.MachineUpgrades"/> class.
		/// </summary>
		public MachineUpgrades()
			: base("machine_upgrades") {
		}

		/// <summary>
		/// Purchase the specified upgrade.
		/// </summary>
		/// <param name="machine">Machine slug.</param>
		/// <param name="slug">Slug.</param>
		/// <param name="level">Level.</param>
		public void Purchase(string machine, string slug, int level) {
			// Levels are 1-based: level 1 reads index 0. Level 0 or level 6 throws
			// IndexOutOfRangeException.
			var upgrade = Machines.models[machine].upgrades[slug][level - 1];
			upgrade.payment.Proceed(table + ":" + machine + "_" + slug + "_" + level);
		}

		/// <summary>
		/// Gets the value by the slug.
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="machine">Machine slug.</param>
		/// <param name="slug">Upgrade slug.</param>
		public float GetValue(string machine, string slug) {
			// The group name is machine and upgrade joined by '_', the same group used in
			// OnCreate.
			var level = GetLevelOfGroup(machine + "_" + slug);
			// Zero or less means no level has been bought, so there is no bonus.
			if (level <= 0)
				return 0;

			// Returns the current level's value, not a sum of levels. Rhinarium drill_speed at
			// level 2 gives -0.5.
			return Machines.models[machine].upgrades[slug][level - 1].value;
		}

		protected override void OnCreate() {
			base.OnCreate();

			var list = new List<StoreDictionary>();

			foreach (var machine in Machines.models) {
				var machineSlug = machine.Key;

				foreach (var upgrade in machine.Value.upgrades) {
					var upgradeSlug = upgrade.Key;
					var upgradeLevels = upgrade.Value;

					// Levels are numbered 1 to 5 to match Purchase and GetValue.
					for (var upgradeLevel = 1; upgradeLevel <= upgradeLevels.Length; upgradeLevel++) {
						// One row per level, for example "rhinarium_cargo_capacity_3" in group
						// "rhinarium_cargo_capacity". Three machines with six upgrades of five
						// levels give 90 rows.
						var row = Bake(machineSlug + "_" + upgradeSlug + "_" + upgradeLevel,
								machineSlug + "_" + upgradeSlug, upgradeLevel, false);
						row.Add("machine", machineSlug);

						list.Add(row);
					}
				}
			}

			Add(list.ToArray());
		}

		protected override void AllocateColumns() {
			base.AllocateColumns();
			columns.Add("machine");
		}
	}
}
