namespace BradaLix.Collections
{
	/// <summary>
	/// The player's stored settings and progress, one value per key, over the keys table.
	/// </summary>
	public static class KeyValues
	{
		private static readonly KeyValueCollection collection = new KeyValueCollection();

		/// <summary>
		/// The stored value, or null when the key was never set.
		/// </summary>
		public static string Get(string key)
		{
			return collection.Get(key);
		}

		public static bool GetAsBool(string key, bool fallback = false)
		{
			bool value;
			if (!bool.TryParse(Get(key), out value))
				value = fallback;
			return value;
		}

		public static int GetAsInt(string key, int fallback = 0)
		{
			int value;
			if (!int.TryParse(Get(key), out value))
				value = fallback;
			return value;
		}

		public static long GetAsLong(string key, long fallback = 0L)
		{
			long value;
			if (!long.TryParse(Get(key), out value))
				value = fallback;
			return value;
		}

		public static bool Set(string key, string value)
		{
			return collection.Set(key, value);
		}

		public static bool Set(string key, bool value)
		{
			return Set(key, value ? "true" : "false");
		}

		public static bool Set(string key, int value)
		{
			return Set(key, value + string.Empty);
		}

		public static bool Set(string key, long value)
		{
			return Set(key, value + string.Empty);
		}
	}
}
