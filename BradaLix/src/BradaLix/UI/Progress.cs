using UnityEngine;
using UnityEngine.UI;
using Tweens;

namespace BradaLix.UI
{
	/// <summary>
	/// A fill bar: its image's fill amount shows a fraction from 0 (empty) to 1 (full).
	/// </summary>
	public sealed class Progress : MonoBehaviour
	{
		//Constants:
		private const float animateDuration = 0.4f;
		private const TweenEasing animateEasing = TweenEasing.EaseOutCubic;
		[SerializeField] private Image fillImage = null;
		//Properties:
		/// <summary>
		/// The fraction shown now (mid-animation too).
		/// </summary>
		public float fill => fillImage.fillAmount;
		//Public:
		public void SetFill(float value, bool animate)
		{
			if (animate)
			{
				float from = fillImage.fillAmount;
				TweenManager.AddTween(gameObject, "fill", true, false, animateDuration, animateEasing, delegate (float delta, float spent)
				{
					fillImage.fillAmount = Mathf.Lerp(from, value, delta);
				});
			}
			else
			{
				// A running animation would overwrite the value set here.
				TweenManager.StopTween(gameObject, "fill");
				fillImage.fillAmount = value;
			}
		}
		/// <summary>
		/// Fills current out of max, e.g. 2 of 5 fills 0.4.
		/// </summary>
		public void SetFill(int current, int max, bool animate)
		{
			SetFill((float) current / max, animate);
		}
		/// <summary>
		/// Full or empty.
		/// </summary>
		public void SetFill(bool full, bool animate)
		{
			SetFill(full ? 1f : 0f, animate);
		}
	}
}
