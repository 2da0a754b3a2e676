using System.Collections.Generic;
using Storing;
using Storing.Collections;

namespace BradaLix.Collections {
	/// <summary>
	/// Machine features.
	/// </summary>
	public sealed class MachineFeatures : Equippables {
		private static MachineFeatures singleton = null;

		/// <summary>
		/// Created on first access; later calls return the same object.
		/// </summary>
		public static MachineFeatures instance {
			get {
				if (singleton == null)
					singleton = new MachineFeatures();
				return singleton;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BradaLix.Collections.MachineFeatures"/> class.
		/// </summary>
		public MachineFeatures()
			: base("machine_features") {
		}

		/// <summary>
		/// Purchase the specified machine feature.
		/// </summary>
		/// <param name="machine">Machine slug.</param>
		/// <param name="slug">Slug.</param>
		public void Purchase(string machine, string slug) {
			// The purchase id joins the table name, machine slug and feature slug. A missing
			// machine or feature slug throws KeyNotFoundException from the dictionary indexer.
			Machines.models[machine].features[slug].payment.Proceed(table + ":" + machine + "_" + slug);
		}

		protected override void OnCreate() {
			base.OnCreate();

			var list = new List<StoreDictionary>();

			foreach (var machine in Machines.models) {
				var machineSlug = machine.Key;

				foreach (var feature in machine.Value.features) {
					var featureSlug = feature.Key;

					// The row name is machine and feature joined by '_'. Machines.Parse splits at
					// the first '_', so "rhinarium_cargo_doubler" gives "rhinarium" and
					// "cargo_doubler".
					var row = Bake(machineSlug + "_" + featureSlug, "-", false);
					row.Add("machine", machineSlug);

					list.Add(row);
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
