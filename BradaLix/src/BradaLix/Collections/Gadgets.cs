/*
 * Holds a catalogue of seven buyable gadgets, each keyed by slug and carrying only a coin price. A
 * lazily created singleton bakes one entry per key in OnCreate and adds them all in one call.
 * Purchase looks up the slug's payment, and title and description keys use a "gadget_" prefix.
 */
using System;
using System.Collections.Generic;
using Storing.Collections;
using BradaLix.Transactions;

namespace BradaLix.Collections
{
	public sealed class Gadgets : Countables32
	{
		/// <summary>
		/// Prices run from 2500 (dynamite) to 25000 (teleporter); any new key is baked and
		/// purchasable automatically.
		/// </summary>
		static public readonly Dictionary<String,Model> models = 
			new  Dictionary<String,Model>() {
			{
				"dynamite",
				new Model {
					payment = new VirtualPayment {
						currency = "coin",
						price = 2500
					}
				}
			},
			{
				"mine",
				new Model {
					payment = new VirtualPayment {
						currency = "coin",
						price = 10000
					}
				}
			},
			{
				"c4", 
				new Model {
					payment = new VirtualPayment {
						currency = "coin",
						price = 15000
					}
				}
			},
			{
				"fast_refill", 
				new Model {
					payment = new VirtualPayment {
						currency = "coin",
						price = 5000
					}
				}
			},
			{
				"fast_repair", 
				new Model {
					payment = new VirtualPayment {
						currency = "coin",
						price = 7500
					}
				}
			},
			{
				"thermite", 
				new Model {
					payment = new VirtualPayment {
						currency = "coin",
						price = 15000
					}
				}
			},
			{
				"teleporter", 
				new Model {
					payment = new VirtualPayment {
						currency = "coin",
						price = 25000
					}
				}
			}
		};

		public class Model
		{
			public Payment payment;
		}

		public Gadgets() : base("gadgets")
		{}

		static private Gadgets singleton;
		static public Gadgets instance
		{
			get 
			{
				if (singleton == null) singleton = new Gadgets();

				return singleton;
			}
		}

		static public String GetTitle(String slug)
		{
			return Localization.Get("gadget_" + slug + "_title");
		}

		static public String GetDescription(String slug)
		{
			return Localization.Get("gadget_" + slug + "_description");
		}

		public void Purchase(String slug)
		{
			// An unknown slug throws KeyNotFoundException before Proceed runs.
			models[slug].payment.Proceed(table + ":" + slug);
		}

		protected override void OnCreate()
		{
			base.OnCreate();

			var builder = new List<Storing.StoreDictionary>();

			foreach (var gadget in models)
			{
				var slug = gadget.Key;

				// Unlike environments, only the slug is passed to Bake.
				builder.Add(Bake(slug));
			}

			Add(builder.ToArray());
		}
	}
}
