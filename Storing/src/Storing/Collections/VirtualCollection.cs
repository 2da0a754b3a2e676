using System.Collections.Generic;
using System.IO;

namespace Storing.Collections
{
    /// <summary>
    /// A table of rows named by their "name" column, kept as a JSON array of objects in the file
    /// folder/table.json. Every call reads the file and every change writes it back, so each
    /// instance sees what is on disk.
    /// </summary>
    public abstract class VirtualCollection
    {
        /// <summary>
        /// The player's data folder where the tables are kept (set by the game at start-up).
        /// </summary>
        public static string folder;

        protected readonly string table;

        /// <summary>
        /// The table's column names, "name" first.
        /// </summary>
        protected readonly List<string> columns = new List<string>();

        public VirtualCollection(string table)
        {
            this.table = table;
            AllocateColumns();
        }

        protected virtual void AllocateColumns()
        {
            columns.Add("name");
        }

        /// <summary>
        /// Seeds the rows of a new table; runs only when the table's file doesn't exist yet.
        /// </summary>
        protected virtual void OnCreate()
        {
        }

        /// <summary>
        /// Makes a new row with the given name, not yet added.
        /// </summary>
        public StoreDictionary Bake(string name)
        {
            return new StoreDictionary("name", name);
        }

        /// <summary>
        /// Adds the rows and returns how many were added.
        /// </summary>
        public int Add(params StoreDictionary[] rows)
        {
            List<StoreDictionary> all = Load();
            all.AddRange(rows);
            Save(all);
            return rows.Length;
        }

        /// <summary>
        /// The value of the named row's column, or null.
        /// </summary>
        public string Get(string name, string column)
        {
            StoreDictionary row = Get(null, new StoreDictionary("name", name));
            return row == null ? null : row.Get(column);
        }

        /// <summary>
        /// The fallback when no row has the name; an empty or bad value reads as 0.
        /// </summary>
        public int GetAsInt(string name, string column, int fallback)
        {
            StoreDictionary row = Get(null, new StoreDictionary("name", name));
            return row == null ? fallback : row.GetAsInt(column, 0);
        }

        /// <summary>
        /// Sets a column of the named row and returns how many rows changed.
        /// </summary>
        public int Set(string name, string column, string value)
        {
            return Set(new StoreDictionary(column, value), new StoreDictionary("name", name));
        }

        /// <summary>
        /// Sets the values in every row that matches all of where's columns and returns how many
        /// rows changed.
        /// </summary>
        public int Set(StoreDictionary values, StoreDictionary where)
        {
            List<StoreDictionary> rows = Load();
            int changed = 0;

            foreach (StoreDictionary row in rows)
            {
                if (!Matches(row, where))
                    continue;

                foreach (var value in values)
                    row[value.Key] = value.Value;
                ++changed;
            }

            if (changed > 0)
                Save(rows);
            return changed;
        }

        /// <summary>
        /// The given fields (all, if null) of the first row that matches all of where's columns,
        /// or null.
        /// </summary>
        public StoreDictionary Get(StoreList fields, StoreDictionary where)
        {
            foreach (StoreDictionary row in Load())
            {
                if (!Matches(row, where))
                    continue;
                if (fields == null)
                    return row;

                StoreDictionary result = new StoreDictionary();
                foreach (string field in fields)
                    if (row.ContainsKey(field))
                        result.Add(field, row[field]);
                return result;
            }

            return null;
        }

        /// <summary>
        /// The rows on disk; a table whose file doesn't exist yet is created and seeded first.
        /// </summary>
        protected List<StoreDictionary> Load()
        {
            string path = Path.Combine(folder, table + ".json");
            if (!File.Exists(path))
            {
                Save(new List<StoreDictionary>());
                OnCreate();
            }

            JSON json = JSON.Parse(File.ReadAllText(path));
            List<StoreDictionary> rows = new List<StoreDictionary>();
            for (int i = 0; i < json.length; ++i)
                rows.Add(new StoreDictionary(json[i]));
            return rows;
        }

        protected void Save(List<StoreDictionary> rows)
        {
            JSON json = new JSON(JSON.Type.Array);
            foreach (StoreDictionary row in rows)
                json.Push(row.ToJSON());

            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, table + ".json"), json.ToString());
        }

        static bool Matches(StoreDictionary row, StoreDictionary where)
        {
            foreach (var pair in where)
                if (row.Get(pair.Key) != pair.Value)
                    return false;
            return true;
        }
    }
}
