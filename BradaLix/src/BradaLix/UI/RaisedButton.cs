using UnityEngine;
using UnityEngine.UI;
using Tweens;

namespace BradaLix.UI
{
	/// <summary>
	/// A menu's action button: it can be disabled, and it shakes when its action is refused.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public sealed class RaisedButton : MonoBehaviour
	{
		//Constants:
		private const float shakeDuration = 0.4f;
		/// <summary>
		/// Widest swing to each side, and how many swings there are.
		/// </summary>
		private const float shakeOffset = 8f;
		private const int shakeSwings = 3;
		/// <summary>
		/// Where the button rests; kept while a shake runs, so a shake started during another one
		/// still ends there.
		/// </summary>
		private Vector2 restPosition;
		private bool isShaking = false;
		//Properties:
		private RectTransform rectTransform => transform as RectTransform;
		//Public:
		public void SetEnabled(bool enabled)
		{
			GetComponent<Button>().interactable = enabled;
		}
		public void Shake()
		{
			if (!isShaking)
				restPosition = rectTransform.anchoredPosition;
			isShaking = true;
			UserInterface.instance.PlayAudioError(false);
			// Swings left and right around the rest position, smaller and smaller.
			TweenManager.AddTween(gameObject, "shake", true, false, shakeDuration, TweenEasing.Linear, delegate (float delta, float spent)
			{
				float swing = Mathf.Sin(delta * Mathf.PI * 2f * shakeSwings) * shakeOffset * (1f - delta);
				rectTransform.anchoredPosition = restPosition + Vector2.right * swing;
			}, delegate
			{
				rectTransform.anchoredPosition = restPosition;
				isShaking = false;
			});
		}
	}
}
