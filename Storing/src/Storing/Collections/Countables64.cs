namespace Storing.Collections
{
    /// <summary>
    /// A table of long balances, one row per countable thing.
    /// </summary>
    public abstract class Countables64 : VirtualCollection
    {
        public Countables64(string table) : base(table)
        {
        }

        protected override void AllocateColumns()
        {
            base.AllocateColumns();
            columns.Add("balance");
        }

        /// <summary>
        /// Makes a new row with the given starting balance, not yet added.
        /// </summary>
        public StoreDictionary Bake(string name, long initial = 0)
        {
            StoreDictionary row = base.Bake(name);
            row.Add("balance", initial + string.Empty);
            return row;
        }

        /// <summary>
        /// The balance of the named row, 0 if there is none.
        /// </summary>
        public long GetBalance(string name)
        {
            long balance;
            long.TryParse(Get(name, "balance"), out balance);
            return balance;
        }

        /// <summary>
        /// Adds the amount to the balance.
        /// </summary>
        public void Give(string name, long amount)
        {
            Set(name, "balance", GetBalance(name) + amount + string.Empty);
        }

        /// <summary>
        /// Takes the amount from the balance; throws and leaves it when the balance is short.
        /// </summary>
        public void Take(string name, long amount)
        {
            long balance = GetBalance(name);
            if (balance < amount)
                throw new InsufficientBalanceException(table, amount);

            Set(name, "balance", balance - amount + string.Empty);
        }
    }
}
