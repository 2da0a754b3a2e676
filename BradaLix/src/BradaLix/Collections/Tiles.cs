using System;
using System.Collections.Generic;
using UnityEngine;
using BradaLix.Transactions;

namespace BradaLix.Collections
{
	/// <summary>
	/// Static catalogue of the tiles, keyed by nature (every world uses "earth"). A tile's sort
	/// says what it is: -3 concrete, -2 earthquake, -1 ruin, 0..13 tunnels, 14..15 plain earth,
	/// 16..26 minerals, 27..28 artifacts, 29..30 dangers, 31..32 the surface row. The Environments
	/// layer tables generate the sorts 16..30.
	/// </summary>
	public static class Tiles
	{
		public class Model
		{
			/// <summary>
			/// One sort per pattern of Tile.tunnels, same order. A pattern's border corners ('2')
			/// look like walls ('1'), so those patterns reuse the sprite of their wall twin.
			/// </summary>
			public int[] tunnels;

			/// <summary>
			/// Sorts of the surface row of the first level.
			/// </summary>
			public int[] overheads;

			/// <summary>
			/// Sorts of plain earth.
			/// </summary>
			public int[] entires;

			/// <summary>
			/// Drill particle systems, one per material "Tiles/nature/Particle-i".
			/// </summary>
			public int particlesCount;

			public Dictionary<int, Mineral> minerals;
			public Dictionary<int, Artifact> artifacts;
			public Dictionary<int, Danger> dangers;

			/// <summary>
			/// What one drilled earth tile sells for (the cargo_sell_earth feature).
			/// </summary>
			public Revenue revenue;
		}

		public class Mineral
		{
			public int points;

			/// <summary>
			/// What one of it sells for at the storage.
			/// </summary>
			public Revenue revenue;
		}

		public class Artifact
		{
			public enum Type
			{
				/// <summary>
				/// A revenue between parameters "from" and "to".
				/// </summary>
				Random,

				/// <summary>
				/// The revenue as it is.
				/// </summary>
				Fixed
			}

			public Type type;
			public Dictionary<string, object> parameters;
			public Revenue revenue;
			public int points;
		}

		public class Danger
		{
			public enum Type
			{
				/// <summary>
				/// Takes parameter "value" from the hull.
				/// </summary>
				Damage
			}

			public Type type;

			/// <summary>
			/// Whether a drill without drill_titan gets through it.
			/// </summary>
			public bool reachable;

			public Dictionary<string, object> parameters;
		}

		static public readonly Dictionary<String, Model> models;

		/// <summary>
		/// Dangers are the animated tiles: clip "Animation-sort" of controller "Tiles/nature".
		/// </summary>
		static public bool IsAnimation(String nature, int sort)
		{
			return IsDanger(nature, sort);
		}

		/// <summary>
		/// A blank placeholder unless "Sprites/Tiles/nature/sort" is registered.
		/// </summary>
		static public Sprite GetSprite(String nature, int sort)
		{
			return ResourceLoader.Sprite("Tiles/" + nature + "/" + sort);
		}

		/// <summary>
		/// Plain earth, the surface row included.
		/// </summary>
		static public bool IsEntire(String nature, int sort)
		{
			return Array.IndexOf(models[nature].entires, sort) >= 0 || Array.IndexOf(models[nature].overheads, sort) >= 0;
		}

		static public bool IsMineral(String nature, int sort)
		{
			return models[nature].minerals.ContainsKey(sort);
		}

		static public bool IsArtifact(String nature, int sort)
		{
			return models[nature].artifacts.ContainsKey(sort);
		}

		static public bool IsDanger(String nature, int sort)
		{
			return models[nature].dangers.ContainsKey(sort);
		}

		/// <summary>
		/// Only dangers have a reach: false for every other sort.
		/// </summary>
		static public bool IsReachable(String nature, int sort)
		{
			Danger danger;
			return models[nature].dangers.TryGetValue(sort, out danger) && danger.reachable;
		}

		/// <summary>
		/// For example, "earth", 16 gives "mineral_earth_16_title".
		/// </summary>
		static public String GetMineralTitle(String nature, int sort)
		{
			return Localization.Get("mineral_" + nature + "_" + sort + "_title");
		}

		static Tiles()
		{
			models = new Dictionary<String, Model>() {
				{
					"earth",
					new Model {
						tunnels = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 12, 11, 9, 9, 6, 7, 7, 5 },
						overheads = new int[] { 31, 32 },
						entires = new int[] { 14, 15 },
						particlesCount = 3,
						minerals = new Dictionary<int, Mineral>() {
							{ 16, Ore(10, 25) },
							{ 17, Ore(20, 50) },
							{ 18, Ore(35, 100) },
							{ 19, Ore(50, 175) },
							{ 20, Ore(75, 300) },
							{ 21, Ore(100, 450) },
							{ 22, Ore(150, 700) },
							{ 23, Ore(250, 1000) },
							{ 24, Ore(400, 1500) },
							{ 25, Ore(600, 2500) },
							{ 26, Ore(1000, 4000) }
						},
						artifacts = new Dictionary<int, Artifact>() {
							{
								27,
								new Artifact {
									type = Artifact.Type.Random,
									parameters = new Dictionary<string, object>() {
										{ "from", 1000 },
										{ "to", 5000 }
									},
									revenue = new CurrencyRevenue { currency = "coin", amount = 0 },
									points = 500
								}
							},
							{
								28,
								new Artifact {
									type = Artifact.Type.Fixed,
									revenue = new CurrencyRevenue { currency = "diamond", amount = 5 },
									points = 1000
								}
							}
						},
						dangers = new Dictionary<int, Danger>() {
							{
								29,
								new Danger {
									type = Danger.Type.Damage,
									reachable = true,
									parameters = new Dictionary<string, object>() {
										{ "value", 10 }
									}
								}
							},
							{
								30,
								new Danger {
									type = Danger.Type.Damage,
									reachable = false,
									parameters = new Dictionary<string, object>() {
										{ "value", 30 }
									}
								}
							}
						},
						revenue = new CurrencyRevenue { currency = "coin", amount = 10 }
					}
				}
			};
		}

		static private Mineral Ore(int points, int coins)
		{
			return new Mineral { points = points, revenue = new CurrencyRevenue { currency = "coin", amount = coins } };
		}
	}
}
