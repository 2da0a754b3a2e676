using System.Collections.Generic;

namespace Storing
{
    /// <summary>
    /// In this dictionary, keys and values are all stored 
    /// as strings and can be converted as the user wants.
    /// </summary>
    public class StoreDictionary : Dictionary<string, string>
    {
        /// <summary>
        /// Creates a new StoreDictionary with the given entries.
        /// </summary>
        public StoreDictionary(params string[] entries)
        {
            // An odd trailing entry has no partner and is dropped, e.g. 5 entries give max 4, so
            // two pairs are added. A repeated key makes Add throw.
            int max = entries.Length - (entries.Length % 2);

            for (int i = 0; i < max; i += 2)
                base.Add(entries[i], entries[i + 1]);
        }

        /// <summary>
        /// Creates the StoreDictionary from the given JSON data.
        /// </summary>
        public StoreDictionary(JSON json)
        {
            // A null JSON yields an empty dictionary instead of throwing.
            if (json != null)
                foreach (string j in json)
                    base.Add(j, (string)json[j]);
        }

        /// <summary>
        /// Gets a value from the dictionary and checks
        /// if it exists, using a fallback if it doesn't.
        /// </summary>
        public string Get(string key, string fallback = null)
        {
            if (ContainsKey(key))
                return this[key];
            else
                return fallback;
        }

        /// <summary>
        /// Gets a value from the dictionary and checks
        /// if it exists, using a fallback if it doesn't.
        /// </summary>
        public int GetAsInt(string key, int fallback = 0)
        {
            int value;
            // A missing key gives null, which TryParse rejects, so missing, malformed and
            // out-of-range values all return the fallback.
            if (!int.TryParse(Get(key), out value))
                value = fallback;

            return value;
        }

        /// <summary>
        /// Gets a value from the dictionary and checks
        /// if it exists, using a fallback if it doesn't.
        /// </summary>
        public long GetAsLong(string key, long fallback = 0)
        {
            long value;
            if (!long.TryParse(Get(key), out value))
                value = fallback;

            return value;
        }

        /// <summary>
        /// Gets a value from the dictionary and checks
        /// if it exists, using a fallback if it doesn't.
        /// </summary>
        public float GetAsFloat(string key, float fallback = 0f)
        {
            float value;
            // Parsing uses the current culture, so the accepted decimal separator depends on the
            // device locale.
            if (!float.TryParse(Get(key), out value))
                value = fallback;

            return value;
        }

        /// <summary>
        /// Converts the collection into a JSON object.
        /// </summary>
        public JSON ToJSON()
        {
            JSON json = new JSON(JSON.Type.Object);

            // Every value is written back as a JSON string, so numbers read with GetAsInt stay
            // strings in the output.
            foreach (var item in this)
                json[item.Key] = new JSON(item.Value);

            return json;
        }
    }
}
