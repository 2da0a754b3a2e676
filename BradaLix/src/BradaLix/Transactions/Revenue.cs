using UnityEngine;

namespace BradaLix.Transactions
{
	/// <summary>
	/// What the player earns. Add puts an extra amount on top of the next Proceed until Reset.
	/// </summary>
	public abstract class Revenue
	{
		//Protected:
		protected float added = 0f;

		//Public:
		public abstract Sprite icon { get; }

		public abstract string text { get; }

		public void Reset()
		{
			added = 0f;
		}

		public void Add(float amount)
		{
			added += amount;
		}

		/// <summary>
		/// A sale is multiplied by Human.barterSkill.
		/// </summary>
		public abstract void Proceed(bool sale);
	}
}
