using UnityEngine;
using UnityEngine.UI;

namespace BradaLix.UI
{
	/// <summary>
	/// HUD count of the minerals in the cargo and how full it is.
	/// </summary>
	public sealed class CargoIndicator : MonoBehaviour
	{
		[SerializeField] private Text lengthText = null;
		[SerializeField] private Progress fillingProgress = null;
		//Public:
		/// <summary>
		/// The cargo's length (minerals carried) and filling (0 empty to 1 full).
		/// </summary>
		public void SetCargo(int length, float filling)
		{
			lengthText.text = Utils.Format(length);
			fillingProgress.SetFill(filling, false);
		}
	}
}
