using Storing;
using Storing.Collections;

namespace BradaLix.Collections {
	/// <summary>
	/// Key-value collection.
	/// </summary>
	public sealed class KeyValueCollection : VirtualCollection {
		/// <summary>
		/// Initializes a new instance of the <see cref="BradaLix.Collections.KeyValueCollection"/> class.
		/// </summary>
		public KeyValueCollection()
			: base("keys") {
		}

		/// <summary>
		/// Gets a value by its key.
		/// </summary>
		/// <returns>Value.</returns>
		/// <param name="name">Key.</param>
		public string Get(string name) {
			// Reads the "value" column of the row whose key is the given name.
			return Get(name, "value");
		}

		/// <summary>
		/// Set the value by the key.
		/// </summary>
		/// <returns>True, when succeeded.</returns>
		/// <param name="name">Key.</param>
		/// <param name="value">Value.</param>
		public bool Set(string name, string value) {
			// When the update touches no row, the key is new. A row is baked and inserted, and
			// success means exactly one row was added.
			if (Set(name, "value", value) == 0) {
				var row = Bake(name);
				row.Add("value", value);
				return Add(row) == 1;
			}

			// Any nonzero update result counts as success.
			return true;
		}

		protected override void AllocateColumns() {
			base.AllocateColumns();
			columns.Add("value");
		}
	}
}
