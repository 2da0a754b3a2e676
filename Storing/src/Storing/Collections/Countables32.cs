namespace Storing.Collections
{
    /// <summary>
    /// A table of int balances, one row per countable thing.
    /// </summary>
    public abstract class Countables32 : VirtualCollection
    {
        public Countables32(string table) : base(table)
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
        public StoreDictionary Bake(string name, int initial = 0)
        {
            StoreDictionary row = base.Bake(name);
            row.Add("balance", initial + string.Empty);
            return row;
        }

        /// <summary>
        /// The balance of the named row, 0 if there is none.
        /// </summary>
        public int GetBalance(string name)
        {
            int balance;
            int.TryParse(Get(name, "balance"), out balance);
            return balance;
        }

        /// <summary>
        /// Adds the amount to the balance.
        /// </summary>
        public void Give(string name, int amount)
        {
            Set(name, "balance", GetBalance(name) + amount + string.Empty);
        }

        /// <summary>
        /// Takes the amount from the balance; throws and leaves it when the balance is short.
        /// </summary>
        public void Take(string name, int amount)
        {
            int balance = GetBalance(name);
            if (balance < amount)
                throw new InsufficientBalanceException(table, amount);

            Set(name, "balance", balance - amount + string.Empty);
        }
    }
}
