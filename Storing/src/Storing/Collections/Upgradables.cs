using System.Collections.Generic;

namespace Storing.Collections
{
    /// <summary>
    /// A table of levels: one row per level of a group, owned once the group reaches it.
    /// </summary>
    public abstract class Upgradables : VirtualCollection
    {
        public Upgradables(string table) : base(table)
        {
        }

        protected override void AllocateColumns()
        {
            base.AllocateColumns();
            columns.Add("group");
            columns.Add("level");
            columns.Add("owned");
        }

        /// <summary>
        /// Makes a new row for a level of the group, not yet added.
        /// </summary>
        public StoreDictionary Bake(string name, string group, int level, bool owned)
        {
            StoreDictionary row = base.Bake(name);
            row.Add("group", group);
            row.Add("level", level + string.Empty);
            row.Add("owned", owned ? "1" : "0");
            return row;
        }

        /// <summary>
        /// The highest owned level of the group, 0 if none.
        /// </summary>
        public int GetLevelOfGroup(string group)
        {
            int level = 0;
            foreach (StoreDictionary row in Load())
                if (row.Get("group") == group && row.Get("owned") == "1")
                    level = System.Math.Max(level, row.GetAsInt("level"));
            return level;
        }

        /// <summary>
        /// Owns the group's levels up to the given one and no higher.
        /// </summary>
        public void SetLevelOfGroup(string group, int level)
        {
            List<StoreDictionary> rows = Load();
            foreach (StoreDictionary row in rows)
                if (row.Get("group") == group)
                    row["owned"] = row.GetAsInt("level") <= level ? "1" : "0";
            Save(rows);
        }
    }
}
