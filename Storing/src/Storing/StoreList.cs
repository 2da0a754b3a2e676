using System.Collections.Generic;

namespace Storing
{
    /// <summary>
    /// In this list, values are all stored 
    /// as strings and can be converted as the user wants.
    /// </summary>
    public class StoreList : List<string>
    {
        /// <summary>
        /// Creates a new StoreList with the given entries.
        /// </summary>
        public StoreList(params string[] entries)
        {
            // Entries keep their given order; an explicit null array makes AddRange throw.
            base.AddRange(entries);
        }

        /// <summary>
        /// Creates the StoreList from the given JSON data.
        /// </summary>
        public StoreList(JSON json)
        {
            // A null JSON yields an empty list; items are read by index, keeping array order.
            if (json != null)
                for (int i = 0; i < json.length; ++i)
                    base.Add((string)json[i]);
        }

        /// <summary>
        /// Converts the collection into a JSON array.
        /// </summary>
        public JSON ToJSON()
        {
            JSON json = new JSON(JSON.Type.Array);

            foreach (var item in this)
                json.Push((JSON)item);

            return json;
        }
    }
}
