using System;
using System.Collections.Generic;
using Storing;
using Storing.Collections;
using BradaLix.Transactions;
using UnityEngine;

namespace BradaLix.Collections {
	/// <summary>
	/// Machines.
	/// </summary>
	public sealed class Machines : Equippables {
		/// <summary>
		/// The cargo column.
		/// </summary>
		public const string cargoColumn = "cargo";

		/// <summary>
		/// The fuel column.
		/// </summary>
		public const string fuelColumn = "fuel";

		/// <summary>
		/// The hull column.
		/// </summary>
		public const string	hullColumn = "hull";

		/// <summary>
		/// The wasted column.
		/// </summary>
		public const string wastedColumn = "wasted";

		/// <summary>
		/// Slug of the first machine.
		/// </summary>
		public const string rhinarium = "rhinarium";

		/// <summary>
		/// Model.
		/// </summary>
		public class Model {
			/// <summary>
			/// The payment for the machine.
			/// </summary>
			public Payment payment;

			/// <summary>
			/// The mass of machine.
			/// </summary>
			public float mass;

			/// <summary>
			/// The fuel consumption of machine.
			/// </summary>
			public float consumption;

			/// <summary>
			/// The repair.
			/// </summary>
			public int repair;

			/// <summary>
			/// The position of the machine's muffler.
			/// </summary>
			public Vector2 mufflerPosition;

			/// <summary>
			/// The fuel protein payment.
			/// </summary>
			public VirtualPayment fuelProtein;

			/// <summary>
			/// The hull protein payment.
			/// </summary>
			public VirtualPayment hullProtein;

			/// <summary>
			/// The healer payment.
			/// </summary>
			public Payment healer;

			/// <summary>
			/// Parameters.
			/// </summary>
			public Dictionary<string, float> parameters;

			/// <summary>
			/// Features.
			/// </summary>
			public Dictionary<string, Feature> features;

			/// <summary>
			/// Upgrades.
			/// </summary>
			public Dictionary<string, Upgrade[]> upgrades;
		}

		/// <summary>
		/// Feature.
		/// </summary>
		public class Feature {
			/// <summary>
			/// The payment.
			/// </summary>
			public Payment payment;
		}

		/// <summary>
		/// Upgrade.
		/// </summary>
		public class Upgrade {
			/// <summary>
			/// The payment.
			/// </summary>
			public Payment payment;

			/// <summary>
			/// The upgraded value.
			/// </summary>
			public float value;
		}

		/// <summary>
		/// The models.
		/// </summary>
		public static readonly Dictionary<string, Model> models;

		/// <summary>
		/// Created lazily by the instance property below.
		/// </summary>
		private static Machines singleton = null;

		public static Machines instance {
			get {
				if (singleton == null)
					singleton = new Machines();
				return singleton;
			}
		}

		/// <summary>
		/// Static catalogue of every machine. Slugs must not contain '_', because Parse splits
		/// names at the first '_'. Each upgrade list has five levels priced in coins. Drill speed
		/// levels are negative. Hull regeneration speed has no upgrade list.
		/// </summary>
		static Machines() {
			models = new Dictionary<string, Model> {
				{ rhinarium, new Model {
					payment = Coins(0),
					mass = 3934f,
					consumption = 0.5f,
					repair = 240,
					mufflerPosition = new Vector2(22f, 30f),
					fuelProtein = Coins(1),
					hullProtein = Coins(1),
					healer = Diamonds(5),
					parameters = new Dictionary<string, float> {
						{ "engine_fly", 22500f },
						{ "engine_tracks", 27500f },
						{ "drill_speed", 1.9f },
						{ "hull_resistance", 50f },
						{ "fuel_capacity", 50f },
						{ "cargo_capacity", 10f },
						{ "hull_regeneration_speed", 1f }
					},
					features = CreateFeatures(),
					upgrades = new Dictionary<string, Upgrade[]> {
						{ "cargo_capacity", new[] { Level(750, 10f), Level(5000, 25f), Level(40000, 40f), Level(325000, 65f), Level(1000000, 90f) } },
						{ "drill_speed", new[] { Level(750, -0.25f), Level(5000, -0.5f), Level(40000, -0.75f), Level(350000, -1f), Level(1000000, -1.25f) } },
						{ "engine_fly", new[] { Level(750, 7500f), Level(5000, 15000f), Level(40000, 25000f), Level(350000, 40000f), Level(1000000, 55000f) } },
						{ "engine_tracks", new[] { Level(750, 5000f), Level(5000, 10000f), Level(40000, 20000f), Level(350000, 30000f), Level(1000000, 45000f) } },
						{ "fuel_capacity", new[] { Level(750, 15f), Level(5000, 30f), Level(40000, 50f), Level(350000, 80f), Level(1000000, 115f) } },
						{ "hull_resistance", new[] { Level(750, 10f), Level(5000, 20f), Level(40000, 30f), Level(350000, 50f), Level(1000000, 100f) } }
					}
				} },
				{ "nematode", new Model {
					payment = Coins(500000),
					mass = 3934f,
					consumption = 0.6f,
					repair = 360,
					mufflerPosition = new Vector2(16f, 30f),
					fuelProtein = Coins(1),
					hullProtein = Coins(1),
					healer = Diamonds(5),
					parameters = new Dictionary<string, float> {
						{ "engine_fly", 40000f },
						{ "engine_tracks", 45000f },
						{ "drill_speed", 1.75f },
						{ "hull_resistance", 35f },
						{ "fuel_capacity", 35f },
						{ "cargo_capacity", 5f },
						{ "hull_regeneration_speed", 1f }
					},
					features = CreateFeatures(),
					upgrades = new Dictionary<string, Upgrade[]> {
						{ "cargo_capacity", new[] { Level(15000, 10f), Level(85000, 20f), Level(500000, 35f), Level(950000, 55f), Level(1500000, 80f) } },
						{ "drill_speed", new[] { Level(10000, -0.25f), Level(75000, -0.5f), Level(350000, -0.75f), Level(1000000, -1f), Level(2000000, -1.25f) } },
						{ "engine_fly", new[] { Level(7500, 7500f), Level(37500, 12500f), Level(200000, 22500f), Level(1000000, 30000f), Level(4000000, 45000f) } },
						{ "engine_tracks", new[] { Level(7500, 5000f), Level(25000, 10000f), Level(100000, 20000f), Level(450000, 30000f), Level(1000000, 45000f) } },
						{ "fuel_capacity", new[] { Level(10000, 15f), Level(50000, 30f), Level(250000, 50f), Level(1250000, 100f), Level(5000000, 150f) } },
						{ "hull_resistance", new[] { Level(10000, 10f), Level(35000, 20f), Level(100000, 50f), Level(350000, 100f), Level(1000000, 200f) } }
					}
				} },
				{ "techworm", new Model {
					payment = Diamonds(99),
					mass = 3934f,
					consumption = 0.4f,
					repair = 600,
					mufflerPosition = new Vector2(16f, 30f),
					fuelProtein = Coins(1),
					hullProtein = Coins(1),
					healer = Diamonds(5),
					parameters = new Dictionary<string, float> {
						{ "engine_fly", 30000f },
						{ "engine_tracks", 25000f },
						{ "drill_speed", 2f },
						{ "hull_resistance", 30f },
						{ "fuel_capacity", 100f },
						{ "cargo_capacity", 20f },
						{ "hull_regeneration_speed", 1f }
					},
					features = CreateFeatures(),
					upgrades = new Dictionary<string, Upgrade[]> {
						{ "cargo_capacity", new[] { Level(1500, 16f), Level(15000, 32f), Level(135000, 48f), Level(540000, 64f), Level(2160000, 80f) } },
						{ "drill_speed", new[] { Level(5500, -0.25f), Level(45000, -0.5f), Level(180000, -0.75f), Level(720000, -1f), Level(2000000, -1.25f) } },
						{ "engine_fly", new[] { Level(1500, 7500f), Level(10000, 15000f), Level(80000, 25000f), Level(700000, 35000f), Level(2000000, 45000f) } },
						{ "engine_tracks", new[] { Level(1000, 5000f), Level(10000, 10000f), Level(75000, 20000f), Level(500000, 30000f), Level(1500000, 45000f) } },
						{ "fuel_capacity", new[] { Level(3750, 15f), Level(25000, 30f), Level(200000, 50f), Level(2500000, 110f), Level(5000000, 200f) } },
						{ "hull_resistance", new[] { Level(2500, 10f), Level(15000, 20f), Level(100000, 50f), Level(875000, 100f), Level(2500000, 200f) } }
					}
				} }
			};
		}

		/// <summary>
		/// Prices are whole numbers; the currency is identified by the string "coin".
		/// </summary>
		private static VirtualPayment Coins(int price) {
			return new VirtualPayment { currency = "coin", price = price };
		}

		/// <summary>
		/// Same as Coins, with the currency string "diamond".
		/// </summary>
		private static VirtualPayment Diamonds(int price) {
			return new VirtualPayment { currency = "diamond", price = price };
		}

		/// <summary>
		/// Upgrade levels are always paid in coins; diamonds never apply here.
		/// </summary>
		private static Upgrade Level(int price, float value) {
			return new Upgrade { payment = Coins(price), value = value };
		}

		/// <summary>
		/// Returns a new dictionary on each call, so no two models share Feature objects. Every
		/// machine gets the same six features at the same diamond prices.
		/// </summary>
		private static Dictionary<string, Feature> CreateFeatures() {
			return new Dictionary<string, Feature> {
				{ "cargo_doubler", new Feature { payment = Diamonds(60) } },
				{ "cargo_sell_earth", new Feature { payment = Diamonds(5) } },
				{ "drill_titan", new Feature { payment = Diamonds(10) } },
				{ "fuel_bio", new Feature { payment = Diamonds(20) } },
				{ "hull_invulnerability", new Feature { payment = Diamonds(1) } },
				{ "hull_regeneration", new Feature { payment = Diamonds(20) } }
			};
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BradaLix.Collections.Machines"/> class.
		/// </summary>
		public Machines()
			: base("machines") {
		}

		/// <summary>
		/// Get title for the specified machine.
		/// </summary>
		/// <param name="slug">Machine slug.</param>
		public static string GetTitle(string slug) {
			// For example, "nematode" looks up "machine_nematode_title".
			return Localization.Get("machine_" + slug + "_title");
		}

		/// <summary>
		/// Get title for the specified upgrade.
		/// </summary>
		/// <param name="machine">Machine.</param>
		/// <param name="slug">Upgrade slug.</param>
		/// <param name="level">Level.</param>
		public static string GetUpgradeTitle(string machine, string slug, int level) {
			// For example, nematode, drill_speed, level 2 gives
			// "machine_nematode_upgrade_drill_speed_2_title".
			return Localization.Get("machine_" + machine + "_upgrade_" + slug + "_" + level + "_title");
		}

		/// <summary>
		/// Get description for the specified upgrade.
		/// </summary>
		/// <param name="machine">Machine.</param>
		/// <param name="slug">Upgrade slug.</param>
		/// <param name="level">Level.</param>
		public static string GetUpgradeDescription(string machine, string slug, int level) {
			return Localization.Get("machine_" + machine + "_upgrade_" + slug + "_" + level + "_description");
		}

		/// <summary>
		/// Get title for the specified feature.
		/// </summary>
		/// <param name="machine">Machine.</param>
		/// <param name="slug">Slug.</param>
		public static string GetFeatureTitle(string machine, string slug) {
			// For example, techworm, fuel_bio gives "machine_techworm_feature_fuel_bio_title".
			return Localization.Get("machine_" + machine + "_feature_" + slug + "_title");
		}

		/// <summary>
		/// Get description for the specified feature.
		/// </summary>
		/// <param name="machine">Machine.</param>
		/// <param name="slug">Slug.</param>
		public static string GetFeatureDescription(string machine, string slug) {
			return Localization.Get("machine_" + machine + "_feature_" + slug + "_description");
		}

		/// <summary>
		/// Parse the specified machine slug.
		/// </summary>
		/// <param name="full">Full.</param>
		/// <param name="machine">Machine.</param>
		/// <param name="slug">Slug.</param>
		public static void Parse(string full, out string machine, out string slug) {
			// Splits at the first '_' only: "techworm_fuel_bio" gives "techworm" and "fuel_bio".
			// If full has no '_', IndexOf returns -1 and Substring throws
			// ArgumentOutOfRangeException.
			var index = full.IndexOf('_');

			machine = full.Substring(0, index);
			slug = full.Substring(index + 1);
		}

		/// <summary>
		/// Purchase the specified machine.
		/// </summary>
		/// <param name="slug">Slug.</param>
		public void Purchase(string slug) {
			// The purchase id is the table name and the machine slug joined by ':'. An unknown
			// slug throws KeyNotFoundException.
			models[slug].payment.Proceed(table + ":" + slug);
		}

		/// <summary>
		/// Base columns come first; these four hold the per-machine state.
		/// </summary>
		protected override void AllocateColumns() {
			base.AllocateColumns();
			columns.Add(cargoColumn);
			columns.Add(fuelColumn);
			columns.Add(hullColumn);
			columns.Add(wastedColumn);
		}

		/// <summary>
		/// Set info by the specified slug.
		/// </summary>
		/// <param name="slug">Slug.</param>
		/// <param name="cargo">Cargo.</param>
		/// <param name="fuel">Fuel.</param>
		/// <param name="hull">Hull.</param>
		/// <param name="wasted">Wasted.</param>
		public int Set(string slug, string cargo, float fuel, float hull, string wasted) {
			// Fuel and hull are stored as text, so they are read back with GetAsFloat. Returns the
			// base Set result for the row named by slug.
			var row = new StoreDictionary(cargoColumn, cargo,
					fuelColumn, fuel + string.Empty,
					hullColumn, hull + string.Empty,
					wastedColumn, wasted);
			var pkey = new StoreDictionary("name", slug);
			return Set(row, pkey);
		}

		/// <summary>
		/// Set the machine's fuel by the slug.
		/// </summary>
		/// <param name="slug">Slug.</param>
		/// <param name="fuel">Fuel.</param>
		public int SetFuel(string slug, float fuel) {
			// Updates only the fuel column and leaves cargo, hull and wasted as they are.
			return Set(slug, fuelColumn, fuel + string.Empty);
		}

		/// <summary>
		/// Set the machine's hull by the slug.
		/// </summary>
		/// <param name="slug">Slug.</param>
		/// <param name="hull">Hull.</param>
		public int SetHull(string slug, float hull) {
			// Updates only the hull column.
			return Set(slug, hullColumn, hull + string.Empty);
		}

		/// <summary>
		/// Get info by the specified slug.
		/// </summary>
		/// <param name="slug">Slug.</param>
		/// <param name="cargo">Cargo.</param>
		/// <param name="fuel">Fuel.</param>
		/// <param name="hull">Hull.</param>
		/// <param name="wasted">Wasted.</param>
		public void Get(string slug, out string cargo, out float fuel, out float hull, out string wasted) {
			// These defaults are what callers get when no row matches the slug.
			cargo = string.Empty;
			fuel = 0;
			hull = 0;
			wasted = string.Empty;

			var fields = new StoreList(cargoColumn, fuelColumn, hullColumn, wastedColumn);
			var pkey = new StoreDictionary("name", slug);
			var row = Get(fields, pkey);

			if (row != null) {
				// Once a row is found, cargo and wasted can come back null instead of empty if the
				// column has no value.
				cargo = row.Get(cargoColumn, null);
				fuel = row.GetAsFloat(fuelColumn, 0);
				hull = row.GetAsFloat(hullColumn, 0);
				wasted = row.Get(wastedColumn, null);
			}
		}

		/// <summary>
		/// Seeds one row per model. Fuel and hull start at full capacity, so rhinarium starts with
		/// fuel 50 and hull 50.
		/// </summary>
		protected override void OnCreate() {
			base.OnCreate();

			var list = new List<StoreDictionary>();

			foreach (var machine in models) {
				var slug = machine.Key;
				var model = machine.Value;
				// Only the first machine is baked with true. Every other machine, and every
				// feature and upgrade row, is baked with false.
				var full = slug == rhinarium;

				var row = Bake(slug, ".", full);

				var parameters = model.parameters;

				// Every model must define "fuel_capacity" and "hull_resistance", or this throws
				// KeyNotFoundException.
				row.Add(fuelColumn, parameters["fuel_capacity"] + string.Empty);
				row.Add(hullColumn, parameters["hull_resistance"] + string.Empty);

				list.Add(row);
			}

			Add(list.ToArray());
		}
	}
}
