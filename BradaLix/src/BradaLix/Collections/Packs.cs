/*
 * Defines the purchasable packs as a static table keyed by slug, each pairing a Payment that is
 * charged with a Revenue that is granted. Purchase and Receive are separate steps: Purchase only
 * starts the payment, tagged with the slug, and Receive later grants that pack's revenue. Neither
 * step calls the other, so the caller links them. The table is filled once by the static
 * constructor and is only read after that.
 */
using System.Collections.Generic;
using BradaLix.Transactions;

namespace BradaLix.Collections
{
  public static class Packs
  {
    // Classes

    public class Model
    {
      // Public Members

      public Payment payment;
      /// <summary>
      /// Either member can hold any subclass; the table below uses MarketPayment or VirtualPayment
      /// and CurrencyRevenue.
      /// </summary>
      public Revenue revenue;
    }

    // Public Members

    public static readonly Dictionary<string, Model> models;

    /// <summary>
    /// The slug must be a key of models, or the Dictionary indexer throws KeyNotFoundException
    /// before any payment starts.
    /// </summary>
    public static void Purchase(string slug)
    {
      Model model = models[slug];

      // The slug is passed on with a "packs:" prefix, so "1_tier_50_diamonds" becomes
      // "packs:1_tier_50_diamonds".
      model.payment.Proceed("packs:" + slug);
    }

    /// <summary>
    /// This grants only the revenue and charges nothing, so it is meant to follow a payment that
    /// has finished.
    /// </summary>
    public static void Receive(string slug)
    {
      Model model = models[slug];

      model.revenue.Proceed(false);
    }

    static Packs()
    {
      // The first four packs are MarketPayment entries, each with a sku and a float price. The
      // last three are VirtualPayment entries priced in diamonds that give coins. For example,
      // "10_diamonds_7500_coins" costs 10 diamonds and grants 7500 coins.
      models = new Dictionary<string, Model>()
      {
        {
          "1_tier_50_diamonds",
          new Model()
          {
            payment = new MarketPayment()
            {
              sku = "1_tier_50_vouchers",
              price = 0.99f
            },
            revenue = new CurrencyRevenue()
            {
              currency = "diamond",
              amount = 50
            }
          }
        },
        {
          "2_tier_150_diamonds",
          new Model()
          {
            payment = new MarketPayment()
            {
              sku = "2_tier_150_vouchers",
              price = 1.99f
            },
            revenue = new CurrencyRevenue()
            {
              currency = "diamond",
              amount = 150
            }
          }  
        },
        {
          "5_tier_750_diamonds",
          new Model()
          {
            payment = new MarketPayment()
            {
              sku = "5_tier_750_vouchers",
              price = 4.99f
            },
            revenue = new CurrencyRevenue()
            {
              currency = "diamond",
              amount = 750
            }
          }
        },
        {
          "10_tier_2000_diamonds",
          new Model()
          {
            payment = new MarketPayment()
            {
              sku = "10_tier_2000_vouchers",
              price = 9.99f
            },
            revenue = new CurrencyRevenue()
            {
              currency = "diamond",
              amount = 2000
            }
          }
        },
        {
          "1_diamonds_500_coins",
          new Model()
          {
            payment = new VirtualPayment()
            {
              currency = "diamond",
              price = 1
            },
            revenue = new CurrencyRevenue()
            {
              currency = "coin",
              amount = 500
            }
          }
        },
        {
          "10_diamonds_7500_coins",
          new Model()
          {
            payment = new VirtualPayment()
            {
              currency = "diamond",
              price = 10
            },
            revenue = new CurrencyRevenue()
            {
              currency = "coin",
              amount = 7500
            }
          }
        },
        {
          "100_diamonds_100000_coins",
          new Model()
          {
            payment = new VirtualPayment()
            {
              currency = "diamond",
              price = 100
            },
            revenue = new CurrencyRevenue()
            {
              currency = "coin",
              amount = 100000
            }
          }
        }
      };
    }
  }
}
