namespace Storing.Collections
{
    /// <summary>
    /// A table of things that are owned and equipped: one equipped row per group, except in the
    /// group "-", whose rows are equipped each on its own.
    /// </summary>
    public abstract class Equippables : VirtualCollection
    {
        public Equippables(string table) : base(table)
        {
        }

        protected override void AllocateColumns()
        {
            base.AllocateColumns();
            columns.Add("group");
            columns.Add("owned");
            columns.Add("equipped");
        }

        /// <summary>
        /// Makes a new row in the group, owned and equipped or neither, not yet added.
        /// </summary>
        public StoreDictionary Bake(string name, string group, bool ownedAndEquipped)
        {
            StoreDictionary row = base.Bake(name);
            row.Add("group", group);
            row.Add("owned", ownedAndEquipped ? "1" : "0");
            row.Add("equipped", ownedAndEquipped ? "1" : "0");
            return row;
        }

        public bool IsOwned(string name)
        {
            return Get(name, "owned") == "1";
        }

        public bool IsEquipped(string name)
        {
            return Get(name, "equipped") == "1";
        }

        /// <summary>
        /// Marks the row owned (a delivered purchase).
        /// </summary>
        public void Own(string name)
        {
            Set(name, "owned", "1");
        }

        /// <summary>
        /// Equips the row and un-equips the others of its group, unless the group is "-".
        /// </summary>
        public void Equip(string name)
        {
            string group = Get(name, "group");
            if (group != "-")
                Set(new StoreDictionary("equipped", "0"), new StoreDictionary("group", group));

            Set(name, "equipped", "1");
        }

        /// <summary>
        /// The name of the group's equipped row, or null.
        /// </summary>
        public string GetEquipped(string group)
        {
            StoreDictionary row = Get(null, new StoreDictionary("group", group, "equipped", "1"));
            return row == null ? null : row.Get("name");
        }
    }
}
