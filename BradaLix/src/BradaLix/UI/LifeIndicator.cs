using UnityEngine;

namespace BradaLix.UI
{
	/// <summary>
	/// HUD bars of the machine's fuel and hull.
	/// </summary>
	public sealed class LifeIndicator : MonoBehaviour
	{
		[SerializeField] private Progress fuelProgress = null;
		[SerializeField] private Progress hullProgress = null;
		//Public:
		/// <summary>
		/// Fuel left out of the fuel capacity, e.g. 30 of 120 fills a quarter.
		/// </summary>
		public void SetFuel(float fuel, float capacity)
		{
			fuelProgress.SetFill(fuel / capacity, false);
		}
		/// <summary>
		/// Hull left out of the hull resistance.
		/// </summary>
		public void SetHull(float hull, float resistance)
		{
			hullProgress.SetFill(hull / resistance, false);
		}
	}
}
