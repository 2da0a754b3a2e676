/*
 * Keeps a persistent "rewards" collection with one row per entry in the static models table, and
 * records how many times each reward was given and when it was last given. Instance creates the
 * single object lazily. OnCreate bakes a row for every model name, and AllocateColumns adds the
 * times and timestamp columns to the base columns. Give reads the stored count, writes the
 * timestamp and the new count, and then grants the model's revenue. GetTitle and GetDescription
 * build localization keys from the slug.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using BradaLix.Transactions;
using Storing.Collections;
using Storing;

namespace BradaLix.Collections
{
  public sealed class Rewards : VirtualCollection 
  {
    // Classes

    public class Model 
    {
      // Types

      public enum Type
      {
        Ad,

        FacebookLogin,

        FacebookPage
      }

      // Public Members

      public Revenue revenue;

      public Type type;

      /// <summary>
      /// Only "easy_diamonds" sets parameters, with "reset" and "length" entries. The other models
      /// leave this field null, so readers must check for null first.
      /// </summary>
      public Dictionary<string, object> parameters;
    }

    // Public Members

    public static readonly Dictionary<string, Model> models;

    // Private Members

    private static Rewards singleton;
    
    public const string timesColumn = "times";

    public const string timestampColumn = "timestamp";

    /// <summary>
    /// The object is created on the first access and reused after that; this class never resets the
    /// field once it is set.
    /// </summary>
    public static Rewards instance
    {
      get
      {
        if (singleton == null)
        {
          singleton = new Rewards();
        }

        return singleton;
      }
    }

    public static string GetTitle(string slug)
    {
      // For example, slug "facebook_login" looks up "reward_facebook_login_title".
      return Localization.Get("reward_" + slug + "_title");
    }

    public static string GetDescription(string slug)
    {
      return Localization.Get("reward_" + slug + "_description");
    }

    public int GetTimesGiven(string name)
    {
      // -1 is passed to GetAsInt as the fallback, so a row whose count can't be read reports -1
      // rather than 0.
      return GetAsInt(name, timesColumn, -1);
    }
    
    /// <summary>
    /// Setting 0 rather than clearing the value keeps the count non-negative, so Give still works
    /// on this name afterwards.
    /// </summary>
    public int ResetTimesGiven(string name)
    {
      return SetTimesGiven(name, 0);
    }

    public string GetLastTimestamp(string name)
    {
      return Get(name, timestampColumn);
    }

    public bool WasGiven(string name)
    {
      return GetTimesGiven(name) > 0;
    }

    /// <summary>
    /// The name must be a key of models. Give acts only when the stored count is 0 or more, so a
    /// fallback of -1 makes it a no-op with no revenue. For example, a count of 2 becomes 3, and
    /// "easy_diamonds" then grants 1 diamond.
    /// </summary>
    public void Give(string name, bool updateTimestamp = true)
    {
      int currentTimesGiven = GetTimesGiven(name);

      if (currentTimesGiven >= 0)
      {
        if (updateTimestamp)
        {
          // The current local time is written in a fixed invariant-culture format, so the stored
          // string doesn't depend on the device locale.
          string todayTimestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

          SetLastTimestamp(name, todayTimestamp);
        }

        SetTimesGiven(name, currentTimesGiven + 1);

        Model model = models[name];

        model.revenue.Proceed(false);
      }
    }

    private int SetTimesGiven(string name, int value)
    {
      // The count is stored as text, and appending string.Empty converts the int to its string
      // form.
      return Set(name, timesColumn, value + string.Empty);
    }
    
    private int SetLastTimestamp(string name, string value)
    {
      return Set(name, timestampColumn, value);
    }

    public Rewards() : base("rewards")
    {}

    // Modified Members

    protected override void OnCreate()
    {
      base.OnCreate();

      List<StoreDictionary> rows = new List<StoreDictionary>();

      foreach (KeyValuePair<string, Model> item in models)
      {
        string name = item.Key;

        rows.Add(Bake(name));
      }

      // One row is added for each model name, so every reward has a row before anything reads or
      // sets its columns.
      Add(rows.ToArray());
    }

    protected override void AllocateColumns()
    {
      base.AllocateColumns();

      // These names are the column keys that the getters and setters above use.
      columns.Add(timesColumn);
      columns.Add(timestampColumn);
    }

    // Constructor

    static Rewards()
    {
      models = new Dictionary<string, Rewards.Model>()
      {
        {
          "easy_diamonds",
          new Rewards.Model()
          {
            revenue = new CurrencyRevenue()
            {
              currency = "diamond",
              amount = 1
            },
            type = Rewards.Model.Type.Ad,
            parameters = new Dictionary<string, object>()
            {
              {
                "reset",
                7200
              },
              {
                "length",
                5
              }
            }
          }
        },
        {
          "facebook_login",
          new Rewards.Model()
          {
            revenue = new CurrencyRevenue()
            {
              currency = "diamond",
              amount = 25
            },
            type = Rewards.Model.Type.FacebookLogin
          }
        },
        {
          "visit_facebook",
          new Rewards.Model()
          {
            revenue = new CurrencyRevenue()
            {
              currency = "coin",
              amount = 1000
            },
            type = Rewards.Model.Type.FacebookPage
          }
        }
      };

      singleton = null;
    }
  }
}
