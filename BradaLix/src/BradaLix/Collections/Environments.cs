/*
 * Holds a fixed catalogue of three playable environments, each keyed by a slug and described by a
 * nested Model of physics values, mineral tables, colours, layer heights, building placements and
 * resource paths. The singleton is created on first use, and its OnCreate bakes one store entry
 * per key of the static models dictionary, flagging only the highlands entry. The tuning data
 * itself stays in the public static dictionary, and only slugs reach Bake. Purchase looks the same
 * slug up in that dictionary and passes its payment a key built from the inherited table name.
 * GetTitle and GetDescription build localization keys from the slug.
 */
using System;
using System.Collections.Generic;
using Storing.Collections;
using UnityEngine;
using BradaLix.Transactions;

namespace BradaLix.Collections
{
	/// <summary>
	/// Sealed subclass whose base receives the name "environments" from the constructor below.
	/// </summary>
	public sealed class Environments : Equippables
	{
		/// <summary>
		/// readonly fixes only the reference: entries and nested objects stay mutable, and every
		/// caller shares them. The keys are highlands (through the constant), "lowlands" and
		/// "winterland", priced 0, 250000 and 500000 coin. Any added key is baked automatically in
		/// OnCreate and can be bought through Purchase. Purchase dereferences payment without a
		/// check, so every entry needs a non-null payment.
		/// </summary>
		static public readonly Dictionary<String,Model> models = 
			new  Dictionary<String,Model>() {
			{
				highlands,
				new Model() {
					payment = new VirtualPayment {
						currency = "coin",
						price = 0
					},
					gravity = 9.78f, 
					airResistance = 0.554f,
					friction = 0.42f,
					nature = "earth",
					mineralRate = 0.25f,
					earthquakeRate = .16f, 
					concretes = new int[] { -17, -16, -15, -14, -13, -12, -10, -9, -8, -7, -6, -5, -2, -1,  0,  1,  5,  6,  7,  8 },
					tiling = 3,
					clouds = new Clouds {
						wind = 20f,
						rotate = 0
					},
					colors = new Colors {
						sky = new Color32[]
						{
							new Color32(207, 255, 255, 255), // top border
							new Color32(133, 199, 255, 255), // sky
							new Color32(223, 240, 255, 255), // cloud
							new Color32( 94,  97, 115, 255), // dark cloud
							new Color32(252, 142, 121, 255), // grass-1
							new Color32( 46,  55,  71, 255), // grass-2
							new Color32(  0,   4,  47, 255)  // bottom
						},
						shell = new Color32[]
						{
							new Color32(52 , 47 , 41 , 255), // earth
							new Color32(90 , 65 , 45 , 255), // wood
							new Color32(93 , 93 , 93 , 255), // profile
							new Color32(74 , 37 , 26 , 255), // stone          
							new Color32(16 , 45 , 69 , 255), // water          
							new Color32(112, 3  , 3  , 255), // magma
							new Color32(21 , 9  , 0  , 255)  // cave         
						},
						ui = new Color32(0, 150, 136, 255)
					},
					layers = new Layers {
						grass = 18,
						clouds = new float[] { 553, 582 },
						terrains = new float[] { 137, 141, 133, 127, 289 }
					},
					buildings = new Dictionary<String, Building>() {
						{
							"recharge",
							new Building {
								position = new Vector2(575, 130), 
								size = new Vector2(300, 220), 
								graphic = Building.Graphic.Sprite,
								resource = "Environments/Buildings/highlands-recharge"
							}
						},
						{
							"storage",
							new Building {
								position = new Vector2(0, 139.5f), 
								size = new Vector2(300, 239),
								graphic = Building.Graphic.Sprite,
								resource = "Environments/Buildings/highlands-storage"
							}
						},
						{
							"shop",
							new Building {
								position = new Vector2(-575, 200), 
								size = new Vector2(400, 360),
								graphic = Building.Graphic.Sprite,
								resource = "Environments/Buildings/highlands-shop"
							}
						},
						{
							"zeppelin",
							new Building {
								position = new Vector2(-1130, 220), 
								size = new Vector2(460, 380),
								graphic = Building.Graphic.Animation,
								floating = 20,
								resource = "Environments/Buildings/highlands-zeppelin"
							}
						}
					},
					minerals = new Dictionary<int, float>[] {
						// surface
						new Dictionary<int, float>() {
							{ 16, 0.5f },
							{ 17, 0.2f },
							{ 18, 0.1f }
						},
						// earth
						new Dictionary<int, float>() {
							{ 16, 0.2f }, 
							{ 17, 0.3f },
							{ 18, 0.3f },
							{ 19, 0.1f },
							{ 27, 0.001f },
							{ 28, 0.0005f }
						},
						// wood
						new Dictionary<int, float>() {
							{ 16, 0.1f }, 
							{ 17, 0.1f },
							{ 18, 0.25f },
							{ 19, 0.3f },
							{ 20, 0.05f },
							{ 27, 0.001f },
							{ 28, 0.0005f },
							{ 29, 0.05f }
						},
						// profile
						new Dictionary<int, float>() {
							{ 17, 0.05f }, 
							{ 18, 0.1f },
							{ 19, 0.2f },
							{ 20, 0.15f },
							{ 21, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.001f },
							{ 29, 0.1f }
						},
						// stone
						new Dictionary<int, float>() {
							{ 18, 0.05f }, 
							{ 19, 0.1f },
							{ 20, 0.2f },
							{ 21, 0.15f },
							{ 22, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.15f }
						},
						// water
						new Dictionary<int, float>() {
							{ 18, 0.05f }, 
							{ 19, 0.1f },
							{ 20, 0.1f },
							{ 21, 0.25f },
							{ 22, 0.2f },
							{ 23, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.2f }
						},
						// magma
						new Dictionary<int, float>() {
							{ 19, 0.05f }, 
							{ 20, 0.05f },
							{ 21, 0.1f },
							{ 22, 0.15f },
							{ 23, 0.15f },
							{ 24, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.15f },
							{ 30, 0.05f }
						},
						// cave
						new Dictionary<int, float>() {
							{ 20, 0.02f }, 
							{ 21, 0.03f },
							{ 22, 0.05f },
							{ 23, 0.1f },
							{ 24, 0.15f },
							{ 25, 0.05f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.2f },
							{ 30, 0.1f }
						},
						// profile + stone
						new Dictionary<int, float>() {
							{ 21, 0.01f }, 
							{ 22, 0.02f },
							{ 23, 0.05f },
							{ 24, 0.1f },
							{ 25, 0.1f },
							{ 26, 0.02f },
							{ 27, 0.002f },
							{ 28, 0.002f },
							{ 29, 0.15f },
							{ 30, 0.15f }
						},
						// earth + wood
						new Dictionary<int, float>() {
							{ 16, 0.01f },
							{ 17, 0.01f },
							{ 18, 0.01f },
							{ 19, 0.01f },
							{ 20, 0.01f },
							{ 21, 0.01f }, 
							{ 22, 0.01f },
							{ 23, 0.01f },
							{ 24, 0.05f },
							{ 25, 0.05f },
							{ 26, 0.02f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.1f },
							{ 30, 0.2f }
						}
					},
					concreteResource = "Environments/highlands-Concrete",
					musicResource = "Environments/highlands-Theme"
				}
			},
			{
				"lowlands", 
				new Model {
					payment = new VirtualPayment {
						currency = "coin",
						price = 250000
					},
					gravity = 9.807f, 
					airResistance = 0.583f,
					friction = 0.43f,
					nature = "earth",
					mineralRate = 0.3f,
					earthquakeRate = .1f, 
					concretes = new int[] { -17, -16, -15, -14, -13, -12, -10, -9, -8, -7, -6, -5, -2, -1,  0,  1,  5,  6,  7,  8 },
					tiling = 3,
					clouds = new Clouds {
						wind = 60f,
						rotate = 0
					},
					colors = new Colors {
						sky = new Color32[]
						{
							new Color32(207, 255, 255, 255), // top border
							new Color32(133, 199, 255, 255), // sky
							new Color32(223, 240, 255, 255), // cloud
							new Color32( 94,  97, 115, 255), // dark cloud
							new Color32(252, 142, 121, 255), // grass-1
							new Color32( 46,  55,  71, 255), // grass-2
							new Color32(  0,   4,  47, 255)  // bottom
						},
						shell = new Color32[]
						{
							new Color32(52 , 47 , 41 , 255), // earth
							new Color32(90 , 65 , 45 , 255), // wood
							new Color32(93 , 93 , 93 , 255), // profile
							new Color32(74 , 37 , 26 , 255), // stone          
							new Color32(16 , 45 , 69 , 255), // water          
							new Color32(112, 3  , 3  , 255), // magma
							new Color32(21 , 9  , 0  , 255)  // cave         
						},
						ui = new Color32(245, 124, 0, 255)
					},
					layers = new Layers {
						grass = 17,
						clouds = new float[] { 582, 554 },
						terrains = new float[] { 138, 83, 74, 99, 172 }
					},
					buildings = new Dictionary<String, Building>() {
						{
							"recharge",
							new Building {
								position = new Vector2(575, 130), 
								size = new Vector2(300, 220), 
								graphic = Building.Graphic.Sprite,
								resource = "Environments/Buildings/highlands-recharge"
							}
						},
						{
							"storage",
							new Building {
								position = new Vector2(0, 139.5f), 
								size = new Vector2(300, 239),
								graphic = Building.Graphic.Sprite,
								resource = "Environments/Buildings/highlands-storage"
							}
						},
						{
							"shop",
							new Building {
								position = new Vector2(-575, 200), 
								size = new Vector2(400, 360),
								graphic = Building.Graphic.Sprite,
								resource = "Environments/Buildings/highlands-shop"
							}
						},
						{
							"zeppelin",
							new Building {
								position = new Vector2(-1130, 220), 
								size = new Vector2(460, 380),
								graphic = Building.Graphic.Animation,
								floating = 16,
								resource = "Environments/Buildings/lowlands-zeppelin"
							}
						}
					},
					minerals = new Dictionary<int, float>[] {
						// surface
						new Dictionary<int, float>() {
							{ 16, 0.5f },
							{ 17, 0.2f },
							{ 18, 0.1f }
						},
						// earth
						new Dictionary<int, float>() {
							{ 16, 0.2f }, 
							{ 17, 0.3f },
							{ 18, 0.3f },
							{ 19, 0.1f },
							{ 27, 0.001f },
							{ 28, 0.0005f }
						},
						// wood
						new Dictionary<int, float>() {
							{ 16, 0.1f }, 
							{ 17, 0.1f },
							{ 18, 0.25f },
							{ 19, 0.3f },
							{ 20, 0.05f },
							{ 27, 0.001f },
							{ 28, 0.0005f },
							{ 29, 0.05f }
						},
						// profile
						new Dictionary<int, float>() {
							{ 17, 0.05f }, 
							{ 18, 0.1f },
							{ 19, 0.2f },
							{ 20, 0.15f },
							{ 21, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.001f },
							{ 29, 0.1f }
						},
						// stone
						new Dictionary<int, float>() {
							{ 18, 0.05f }, 
							{ 19, 0.1f },
							{ 20, 0.2f },
							{ 21, 0.15f },
							{ 22, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.15f }
						},
						// water
						new Dictionary<int, float>() {
							{ 18, 0.05f }, 
							{ 19, 0.1f },
							{ 20, 0.1f },
							{ 21, 0.25f },
							{ 22, 0.2f },
							{ 23, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.2f }
						},
						// magma
						new Dictionary<int, float>() {
							{ 19, 0.05f }, 
							{ 20, 0.05f },
							{ 21, 0.1f },
							{ 22, 0.15f },
							{ 23, 0.15f },
							{ 24, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.15f },
							{ 30, 0.05f }
						},
						// cave
						new Dictionary<int, float>() {
							{ 20, 0.02f }, 
							{ 21, 0.03f },
							{ 22, 0.05f },
							{ 23, 0.1f },
							{ 24, 0.15f },
							{ 25, 0.05f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.2f },
							{ 30, 0.1f }
						},
						// profile + stone
						new Dictionary<int, float>() {
							{ 21, 0.01f }, 
							{ 22, 0.02f },
							{ 23, 0.05f },
							{ 24, 0.1f },
							{ 25, 0.1f },
							{ 26, 0.02f },
							{ 27, 0.002f },
							{ 28, 0.002f },
							{ 29, 0.15f },
							{ 30, 0.15f }
						},
						// earth + wood
						new Dictionary<int, float>() {
							{ 16, 0.01f },
							{ 17, 0.01f },
							{ 18, 0.01f },
							{ 19, 0.01f },
							{ 20, 0.01f },
							{ 21, 0.01f }, 
							{ 22, 0.01f },
							{ 23, 0.01f },
							{ 24, 0.05f },
							{ 25, 0.05f },
							{ 26, 0.02f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.1f },
							{ 30, 0.2f }
						}
					},
					concreteResource = "Environments/highlands-Concrete",
					musicResource = "Environments/lowlands-Theme"
				}
			},
			{
				"winterland", 
				new Model {
					payment = new VirtualPayment {
						currency = "coin",
						price = 500000
					},
					gravity = 9.82f, 
					airResistance = 0.496f,
					friction = 0.22f,
					nature = "earth",
					mineralRate = 0.32f,
					earthquakeRate = .08f, 
					concretes = new int[] { -21, -20, -19, -18, -17, -16, -14, -13, -12, -11, -10, -9,  -6,  -5,  -4, -3,  2,  3,  4, 5 },
					tiling = 3,
					clouds = new Clouds {
						wind = 4f,
						rotate = 0
					},
					colors = new Colors {
						sky = new Color32[]
						{
							new Color32(207, 255, 255, 255), // top border
							new Color32( 77, 138, 192, 255), // sky
							new Color32(252, 142, 121, 255), // cloud
							new Color32(156, 131, 171, 255), // dark cloud
							new Color32(184, 161, 145, 255), // grass-1
							new Color32(160, 176, 202, 255), // grass-2
							new Color32(  0,  59, 127, 255)  // bottom
						},
						shell = new Color32[]
						{
							new Color32( 92,  94,  86, 255), // earth
							new Color32( 64,  63,  57, 255), // wood
							new Color32(105, 101,  83, 255), // profile
							new Color32(105, 130, 140, 255), // stone          
							new Color32(147, 174, 181, 255), // water          
							new Color32(208, 226, 242, 255), // magma
							new Color32(  1,  46,  64, 255)  // cave         
						},
						ui = new Color32(33, 150, 243, 255)
					},
					layers = new Layers {
						grass = 120,
						clouds = new float[] { 551, 523 },
						terrains = new float[] { 116, 65, 67, 91, 204 }
					},
					buildings = new Dictionary<String, Building>() {
						{
							"recharge",
							new Building {
								position = new Vector2(320, 121), 
								size = new Vector2(300, 220), 
								graphic = Building.Graphic.Sprite,
								resource = "Environments/Buildings/highlands-recharge"
							}
						},
						{
							"storage",
							new Building {
								position = new Vector2(-320, 130.5f), 
								size = new Vector2(300, 239),
								graphic = Building.Graphic.Sprite,
								resource = "Environments/Buildings/winterland-storage"
							}
						},
						{
							"shop",
							new Building {
								position = new Vector2(-880, 191), 
								size = new Vector2(400, 360),
								graphic = Building.Graphic.Sprite,
								resource = "Environments/Buildings/winterland-shop"
							}
						},
						{
							"zeppelin",
							new Building {
								position = new Vector2(-1410, 220), 
								size = new Vector2(460, 380),
								graphic = Building.Graphic.Animation,
								floating = 24,
								resource = "Environments/Buildings/winterland-zeppelin"
							}
						}
					},
					minerals = new Dictionary<int, float>[] {
						// surface
						new Dictionary<int, float>() {
							{ 16, 0.5f },
							{ 17, 0.2f },
							{ 18, 0.1f }
						},
						// earth
						new Dictionary<int, float>() {
							{ 16, 0.2f }, 
							{ 17, 0.3f },
							{ 18, 0.3f },
							{ 19, 0.1f },
							{ 27, 0.001f },
							{ 28, 0.0005f }
						},
						// wood
						new Dictionary<int, float>() {
							{ 16, 0.1f }, 
							{ 17, 0.1f },
							{ 18, 0.25f },
							{ 19, 0.3f },
							{ 20, 0.05f },
							{ 27, 0.001f },
							{ 28, 0.0005f },
							{ 29, 0.05f }
						},
						// profile
						new Dictionary<int, float>() {
							{ 17, 0.05f }, 
							{ 18, 0.1f },
							{ 19, 0.2f },
							{ 20, 0.15f },
							{ 21, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.001f },
							{ 29, 0.1f }
						},
						// stone
						new Dictionary<int, float>() {
							{ 18, 0.05f }, 
							{ 19, 0.1f },
							{ 20, 0.2f },
							{ 21, 0.15f },
							{ 22, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.15f }
						},
						// water
						new Dictionary<int, float>() {
							{ 18, 0.05f }, 
							{ 19, 0.1f },
							{ 20, 0.1f },
							{ 21, 0.25f },
							{ 22, 0.2f },
							{ 23, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.2f }
						},
						// magma
						new Dictionary<int, float>() {
							{ 19, 0.05f }, 
							{ 20, 0.05f },
							{ 21, 0.1f },
							{ 22, 0.15f },
							{ 23, 0.15f },
							{ 24, 0.1f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.15f },
							{ 30, 0.05f }
						},
						// cave
						new Dictionary<int, float>() {
							{ 20, 0.02f }, 
							{ 21, 0.03f },
							{ 22, 0.05f },
							{ 23, 0.1f },
							{ 24, 0.15f },
							{ 25, 0.05f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.2f },
							{ 30, 0.1f }
						},
						// profile + stone
						new Dictionary<int, float>() {
							{ 21, 0.01f }, 
							{ 22, 0.02f },
							{ 23, 0.05f },
							{ 24, 0.1f },
							{ 25, 0.1f },
							{ 26, 0.02f },
							{ 27, 0.002f },
							{ 28, 0.002f },
							{ 29, 0.15f },
							{ 30, 0.15f }
						},
						// earth + wood
						new Dictionary<int, float>() {
							{ 16, 0.01f },
							{ 17, 0.01f },
							{ 18, 0.01f },
							{ 19, 0.01f },
							{ 20, 0.01f },
							{ 21, 0.01f }, 
							{ 22, 0.01f },
							{ 23, 0.01f },
							{ 24, 0.05f },
							{ 25, 0.05f },
							{ 26, 0.02f },
							{ 27, 0.0015f },
							{ 28, 0.0015f },
							{ 29, 0.1f },
							{ 30, 0.2f }
						}
					},				
					concreteResource = "Environments/highlands-Concrete",
					musicResource = "Environments/winterland-Theme"
				}
			}
		};

		/// <summary>
		/// Tuning record for one environment, filled only by object initializers. Any field left
		/// unset keeps its default (null for arrays and dictionaries, 0 for numbers), and nothing
		/// here validates the values.
		/// </summary>
		public class Model
		{
			/// <summary>
			/// Declared as Payment, but every shown entry assigns a VirtualPayment priced in coin.
			/// Purchase calls Proceed on it.
			/// </summary>
			public Payment payment;

			// physics constants
			public float gravity, airResistance, friction;
			// material constants
			public string nature;
			/// <summary>
			/// The shown data uses plain fractions (highlands 0.25 and 0.16, winterland 0.32 and
			/// 0.08), and no range is enforced here.
			/// </summary>
			public float mineralRate, earthquakeRate;
			/// <summary>
			/// Each shown list holds 20 ascending integers with gaps. Highlands and lowlands share
			/// the same list. Winterland's first sixteen values sit 4 lower, e.g. -17 becomes -21,
			/// and its last four sit 3 lower, e.g. 8 becomes 5.
			/// </summary>
			public int[] concretes;
			/// <summary>
			/// Set to 3 in all three entries.
			/// </summary>
			public int tiling;

			// decorations
			public Clouds clouds;
			/// <summary>
			/// Groups the sky palette, the shell palette and one accent colour.
			/// </summary>
			public Colors colors;
			/// <summary>
			/// Heights for grass, clouds and terrain bands, stored as floats.
			/// </summary>
			public Layers layers;
			/// <summary>
			/// Keyed by building name, and every shown environment defines recharge, storage, shop
			/// and zeppelin. Looking up a name that is missing throws through the Dictionary
			/// indexer.
			/// </summary>
			public Dictionary<String,Building> buildings;

			/// <summary>
			/// Ten weight tables selected by position, labelled in the initializer comments:
			/// surface, the seven shell materials in shell order, then two mixed entries. Each
			/// table maps an integer id to a weight, and the weights are not normalised, e.g.
			/// surface gives 0.5 + 0.2 + 0.1 = 0.8. All three environments carry the same ten
			/// tables.
			/// </summary>
			public Dictionary<int,float>[] minerals;

			/// <summary>
			/// Resource path strings. All three entries share the highlands concrete path, while
			/// the music path differs per environment.
			/// </summary>
			public String concreteResource, musicResource;
		}

		/// <summary>
		/// Cloud motion settings: wind is 20, 60 and 4 across the three entries, and rotate is 0 in
		/// each.
		/// </summary>
		public class Clouds
		{
			public float wind, rotate;
		}

		/// <summary>
		/// Palettes held as Color32, so each channel is a byte from 0 to 255, with alpha 255
		/// throughout.
		/// </summary>
		public class Colors
		{
			/// <summary>
			/// Seven colours with no keys, so only position identifies each one. The trailing
			/// comments in the initializer name the slots from top border down to bottom.
			/// </summary>
			public Color32[] sky;
			/// <summary>
			/// Seven material colours, earth through cave. shell[0..6] lines up with
			/// minerals[1..7], because the minerals array starts with an extra surface table.
			/// </summary>
			public Color32[] shell;
			/// <summary>
			/// A single accent colour that differs in each of the three environments.
			/// </summary>
			public Color32 ui;
		}

		/// <summary>
		/// Vertical layout values for decorative layers, as floats.
		/// </summary>
		public class Layers
		{
			/// <summary>
			/// 18 for highlands, 17 for lowlands and 120 for winterland.
			/// </summary>
			public float grass;
			/// <summary>
			/// Two values in the slot order of the example. Highlands lists 553 then 582, while the
			/// other two put the larger value first, so position and not size decides which slot a
			/// number fills.
			/// </summary>
			public float[] clouds; // e.g. { cover, base }
			/// <summary>
			/// Five values in the slot order of the example, e.g. highlands puts 289 in the last
			/// (core) slot and 137 in the first (mantel) slot.
			/// </summary>
			public float[] terrains; // e.g. { mantel, magma, water, stage, core }
		}

		/// <summary>
		/// Placement and art for one building in an environment's scene.
		/// </summary>
		public class Building
		{
			/// <summary>
			/// Float coordinates; storage uses y 139.5, so whole numbers are not assumed.
			/// </summary>
			public Vector2 position;
			/// <summary>
			/// Width and height; recharge, storage, shop and zeppelin keep the same size in all
			/// three environments.
			/// </summary>
			public Vector2 size;
			/// <summary>
			/// Zeppelins use Animation and every other building uses Sprite.
			/// </summary>
			public Graphic graphic;
			/// <summary>
			/// Resource path string, e.g. every environment reuses highlands-recharge for its
			/// recharge building.
			/// </summary>
			public String resource;
			/// <summary>
			/// Set only on zeppelin entries (20, 16 and 24); every other building leaves it at 0.
			/// </summary>
			public float floating;

			/// <summary>
			/// How a building's art is drawn.
			/// </summary>
			public enum Graphic
			{
				/// <summary>
				/// First member, so it has the underlying value 0 and is the default when graphic
				/// is left unset.
				/// </summary>
				Sprite,
				/// <summary>
				/// Value 1; reordering the members would change which one is the default.
				/// </summary>
				Animation
			}
		}

		/// <summary>
		/// Passes the table name "environments" to the base. The constructor is public, so
		/// instances other than the singleton can be built.
		/// </summary>
		public Environments() : base("environments")
		{}

		/// <summary>
		/// Null until instance is first read.
		/// </summary>
		static private Environments singleton;
		/// <summary>
		/// Lazy accessor: the first read constructs the object, and every later read returns the
		/// stored one.
		/// </summary>
		static public Environments instance
		{
			get 
			{
				if (singleton == null) singleton = new Environments();

				return singleton;
			}
		}

		/// <summary>
		/// Builds "environment_" + slug + "_title", e.g. "environment_lowlands_title". The prefix
		/// is singular, unlike the table name, and slug is not checked against models.
		/// </summary>
		static public String GetTitle(String slug)
		{
			return Localization.Get("environment_" + slug + "_title");
		}

		/// <summary>
		/// Same pattern with a "_description" suffix, e.g. "environment_winterland_description".
		/// </summary>
		static public String GetDescription(String slug)
		{
			return Localization.Get("environment_" + slug + "_description");
		}

		/// <summary>
		/// An unknown slug throws KeyNotFoundException from the Dictionary indexer, and a null slug
		/// throws ArgumentNullException, before any payment starts.
		/// </summary>
		public void Purchase(String slug)
		{
			// The key passed to Proceed is the inherited table, a colon and the slug, e.g. table
			// followed by ":lowlands".
			models[slug].payment.Proceed(table + ":" + slug);
		}

		protected override void OnCreate()
		{
			// Base setup runs before any entries are added.
			base.OnCreate();

			// Collects every baked entry so that a single Add call registers them all.
			var builder = new List<Storing.StoreDictionary>();

			// Order follows Dictionary enumeration of models.
			foreach (var environment in models)
			{
				var slug = environment.Key;

				// The second argument "." is the same for every slug. The third is true only for
				// highlands, which is also the only entry priced 0.
				builder.Add(Bake(slug, ".", slug == highlands));
			}

			// Receives one StoreDictionary per model key, three with the current data.
			Add(builder.ToArray());
		}

		/// <summary>
		/// Used both as a dictionary key and in the comparison in OnCreate, so both follow any
		/// change to this value. String == compares by value, not by reference.
		/// </summary>
		public const String highlands = "highlands";
	}
}
