/*
 * Holds the player's profile as static state backed by KeyValues: score, settings, tutorial
 * progress, discoveries and skill-derived values. Several properties load from storage lazily and
 * keep a cached copy, using sentinel values or flags to mark the cache as unread. Score changes
 * stay in memory until Save writes them and, when logged in, sends them to Facebook. UseGadget
 * dispatches on a gadget slug to place explosions around the machine's cell, refill, repair or
 * teleport, then plays the gadget's sound and takes one from the inventory.
 */
using System.Collections.Generic;
using BradaLix.Collections;
using UnityEngine;

namespace BradaLix
{
    public static class Human
    {
        /// <summary>
        /// -1 marks the score as not loaded; the first read fills it from storage.
        /// </summary>
        private static long cachedScore = -1L;

        public static long score
        {
            get
            {
                if(cachedScore < 0L)
                {
                    cachedScore = KeyValues.GetAsLong("score", 0L);
                }

                return cachedScore;
            }
            // Only updates memory; Save persists the value.
            set { cachedScore = value; }
        }

        public static bool sounds
        {
            // Not cached, so each read goes to storage.
            get { return KeyValues.GetAsBool("sounds", true); }
            set { KeyValues.Set("sounds", value); }
        }

        private static bool cachedInvertAxis;
        /// <summary>
        /// A separate flag is needed because false is itself a valid cached value.
        /// </summary>
        private static bool isCachedInvertAxis;

        public static bool invertAxis
        {
            get
            {
                if(!isCachedInvertAxis)
                {
                    cachedInvertAxis = KeyValues.GetAsBool("invert_axis");
                    isCachedInvertAxis = true;
                }

                return cachedInvertAxis;
            }
            set
            {
                KeyValues.Set("invert_axis", value);
                cachedInvertAxis = value;
            }
        }

        public static string steering
        {
            get
            {
                // The stored value is sanitised on every read, while the setter stores what it is
                // given and applies it to the UI at once.
                return UI.Steering.Sanitize(KeyValues.Get("steering"));
            }
            set
            {
                KeyValues.Set("steering", value);
                UI.UserInterface.instance.SetSteering(value);
            }
        }

        /// <summary>
        /// -2 marks the value as not loaded; it must be below -1 because -1 is a value that can be
        /// stored and read back.
        /// </summary>
        private static int cachedTutorial = -2;

        public static int tutorial
        {
            get
            {
                if(cachedTutorial < -1)
                {
                    cachedTutorial = KeyValues.GetAsInt("tutorial", 0);
                }

                return cachedTutorial;
            }
            set
            {
                KeyValues.Set("tutorial", value);
                cachedTutorial = value;
            }
        }

        public static bool isTutorial
        {
            // Any negative value, -1 included, reads as not in the tutorial.
            get { return tutorial >= 0; }
        }

        private static List<string> discoveriesCached;

        /// <summary>
        /// Stored as one comma-joined string, loaded once into a list; a missing or empty value
        /// gives an empty list.
        /// </summary>
        public static List<string> discoveries
        {
            get
            {
                if(discoveriesCached == null)
                {
                    discoveriesCached = new List<string>();
                    string discoveries = KeyValues.Get("discoveries");

                    if(!string.IsNullOrEmpty(discoveries))
                    {
                        discoveriesCached.AddRange(discoveries.Split(','));
                    }
                }

                return discoveriesCached;
            }
            // Writes the joined list back to storage and replaces the cached list.
            set
            {
                string result = string.Join(",", value.ToArray());
                KeyValues.Set("discoveries", result);
                discoveriesCached = value;
            }
        }

        public static int gadgetsCapacity
        {
            get
            {
                // Ten slots plus the skill bonus, truncated: a bonus of 3.7 gives 13.
                int bonusSkill = (int)Skills.instance.GetValue("gadgets_capacity");
                return bonusSkill + 10;
            }
        }

        public static float barterSkill
        {
            // Multiplier of 1 plus the skill value.
            get { return Skills.instance.GetValue("barter_skill") + 1f; }
        }

        /// <summary>
        /// Returns a uniform roll from 0 to 1. When increased, it adds a thousandth of the
        /// luckiness skill and caps the sum at 1: with skill 50, a roll of 0.97 becomes 1.
        /// </summary>
        public static float Luckiness(bool increased)
        {
            float luckiness = Random.Range(0f, 1f);

            if(increased)
            {
                luckiness += Skills.instance.GetValue("luckiness") * 0.001f;

                if(luckiness > 1f)
                {
                    luckiness = 1f;
                }
            }

            return luckiness;
        }

        public static bool HasDiscovered(string item)
        {
            foreach(string i in discoveries)
            {
                if(i == item)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ditems is the same list as discoveries; adding to it and assigning it back runs the
        /// setter, which persists the list. No duplicate check is made here, and Drill calls it
        /// only for items that are not yet discovered.
        /// </summary>
        public static void AddDiscovery(string item)
        {
            List<string> ditems = discoveries;
            discoveries.Add(item);
            discoveries = ditems;
        }

        /// <summary>
        /// Returns false when the gadget is refused, and nothing is consumed then. Every other
        /// path, including unknown slugs, falls through to the sound and the Take call at the end.
        /// </summary>
        public static bool UseGadget(string slug)
        {
            switch(slug)
            {
                case "dynamite":
{
                    // Explosives are refused while the machine stands above y 0.
                    if(Machine.equipped.transform.position.y > 0f)
                    {
                        BradaLix.UI.Toast.CreateInMenu("gadget", Localization.Get("gadget_restrict"), 2f, BradaLix.UI.Toast.dangerColor);
                        return false;
                    }

                    int  X = Machine.equipped.absoluteX;
                    int  Y = Machine.equipped.absoluteY;
                    // Y 257 gives level 2, row 57.
                    int level = Y / 100;
                    int row = Y % 100;

                    // Blows up the eight cells around the machine, each after a random delay of up
                    // to 0.175 s. Drilling is blocked for 2 s beyond that longest delay.
                    Environment.equipped.CreateExplosion(level, X - 1, row - 1, Random.Range(0f, 0.175f));
                    Environment.equipped.CreateExplosion(level, X, row - 1, Random.Range(0f, 0.175f));
                    Environment.equipped.CreateExplosion(level, X + 1, row - 1, Random.Range(0f, 0.175f));
                    Environment.equipped.CreateExplosion(level, X + 1, row, Random.Range(0f, 0.175f));
                    Environment.equipped.CreateExplosion(level, X + 1, row + 1, Random.Range(0f, 0.175f));
                    Environment.equipped.CreateExplosion(level, X, row + 1, Random.Range(0f, 0.175f));
                    Environment.equipped.CreateExplosion(level, X - 1, row + 1, Random.Range(0f, 0.175f));
                    Environment.equipped.CreateExplosion(level, X - 1, row, Random.Range(0f, 0.175f));

                    Machine.equipped.drill.Prevent(2.175f);
                    break;
}

                case "c4":
{
                    if(Machine.equipped.transform.position.y > 0f)
                    {
                        BradaLix.UI.Toast.CreateInMenu("gadget", Localization.Get("gadget_restrict"), 2f, BradaLix.UI.Toast.dangerColor);
                        return false;
                    }

                    int  X = Machine.equipped.absoluteX;
                    int  Y = Machine.equipped.absoluteY;
                    int level = Y / 100;
                    int row = Y % 100;

                    // Covers a 5×5 area around the machine without its centre and four corners: an
                    // inner ring of eight cells and an outer ring of twelve.
                    Environment.equipped.CreateExplosion(level, X - 1, row - 1, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X, row - 1, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X + 1, row - 1, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X + 1, row, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X + 1, row + 1, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X, row + 1, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X - 1, row + 1, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X - 1, row, Random.Range(0f, 0.19f));

                    Environment.equipped.CreateExplosion(level, X - 1, row - 2, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X, row - 2, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X + 1, row - 2, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X + 2, row - 1, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X + 2, row, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X + 2, row + 1, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X + 1, row + 2, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X, row + 2, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X - 1, row + 2, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X - 2, row + 1, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X - 2, row, Random.Range(0f, 0.19f));
                    Environment.equipped.CreateExplosion(level, X - 2, row - 1, Random.Range(0f, 0.19f));

                    Machine.equipped.drill.Prevent(2.19f);
                    break;
}

                case "mine":
{
                    if(Machine.equipped.transform.position.y > 0f)
                    {
                        BradaLix.UI.Toast.CreateInMenu("gadget", Localization.Get("gadget_restrict"), 2f, BradaLix.UI.Toast.dangerColor);
                        return false;
                    }

                    int  X = Machine.equipped.absoluteX;
                    int  Y = Machine.equipped.absoluteY;
                    int level = Y / 100;
                    int row = Y % 100;
                    // Explodes the three cells beside the machine on the side of orientation. The
                    // delays are 0.08, 0.04 and 0 s, so the farthest cell goes first.
                    int orientation = Machine.equipped.orientation;

                    for(int x=1; x<=3; x++)
                    {
                        Environment.equipped.CreateExplosion(level, X + (x * orientation), row, 0.12f - 0.04f * x);
                    }

                    Machine.equipped.drill.Prevent(2.12f);
                    break;
}

                case "fast_refill":
{
                    float capacity = Machine.equipped.GetProperty("fuel_capacity");
                    // Adds 30 fuel, capped at capacity. Less than one missing unit floors to 0, so
                    // with capacity 100 and fuel 99.5 nothing is added, though the gadget is still
                    // taken below.
                    int missing = Mathf.FloorToInt(capacity - Machine.equipped.fuel);

                    if(missing > 0)
                    {
                        Machine.equipped.fuel = Mathf.Min(Machine.equipped.fuel + 30f, capacity);
                    }

                    break;
}

                case "fast_repair":
{
                    float resistance = Machine.equipped.GetProperty("hull_resistance");
                    // Adds 30 hull, capped at resistance, under the same whole-unit rule as fuel.
                    int missing = Mathf.FloorToInt(resistance - Machine.equipped.hull);

                    if(missing > 0)
                    {
                        Machine.equipped.hull = Mathf.Min(Machine.equipped.hull + 30f, resistance);
                    }

                    break;
}

                case "thermite":
{
                    if(Machine.equipped.transform.position.y > 0f)
                    {
                        BradaLix.UI.Toast.CreateInMenu("gadget", Localization.Get("gadget_restrict"), 2f, BradaLix.UI.Toast.dangerColor);
                        return false;
                    }

                    int  X = Machine.equipped.absoluteX;
                    int  Y = Machine.equipped.absoluteY;
                    int level = Y / 100;
                    int row = Y % 100;

                    // Explodes the five cells from row + 1 to row + 5 in the machine's column,
                    // with delays from 0.16 s down to 0, so the farthest cell goes first.
                    for(int i=1; i<=5; i++)
                    {
                        Environment.equipped.CreateExplosion(level, X, row + i, 0.2f - 0.04f * i);
                    }

                    Machine.equipped.drill.Prevent(2.2f);
                    break;
}

                case "teleporter":
{
                    if(Machine.equipped.isWasted)
                    {
                        return false;
                    }

                    Machine.equipped.Teleport();
                    break;
}
            }

            AudioClip gadgetAudioClip = ResourceLoader.AudioClip("Gadgets/" + slug);
            Brain.instance.gadgetAudioSource.PlayOneShot(gadgetAudioClip);
            Gadgets.instance.Take(slug, 1);

            return true;
        }

        /// <summary>
        /// Sends the score to Facebook when logged in, then stores it; reading score here loads it
        /// from storage first if it was never read.
        /// </summary>
        public static void Save()
        {
            if(Social.FacebookPlatform.isLogged)
            {
                Social.FacebookPlatform.SetScore(score);
            }

            KeyValues.Set("score", score);
        }
    }
}
