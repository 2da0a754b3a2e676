/*
 * Defines an exception whose message names the collection and the amount that could not be taken
 * from it.
 */
namespace Storing.Collections
{
    public sealed class InsufficientBalanceException : System.Exception
    {
        public InsufficientBalanceException(string collection, int amount)
        : base("Insufficient balance to take " + amount + " from " + collection + ".")
        {
            // Nothing to do here.
        }
        /// <summary>
        /// Builds the same message for long amounts, so callers need not narrow them to int.
        /// </summary>
        public InsufficientBalanceException(string collection, long amount)
        : base("Insufficient balance to take " + amount + " from " + collection + ".")
        {
            // Nothing to do here.
        }
    }
}
