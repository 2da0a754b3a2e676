using UnityEngine;
using UnityEngine.UI;

namespace BradaLix.UI
{
	/// <summary>
	/// HUD depth of the machine, in meters below the surface.
	/// </summary>
	public sealed class Altimeter : MonoBehaviour
	{
		[SerializeField] private Text depthText = null;
		//Public:
		public void SetDepth(int depth)
		{
			depthText.text = Utils.Format(depth) + " m";
		}
	}
}
