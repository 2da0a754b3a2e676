using UnityEngine;
using UnityEngine.UI;
using BradaLix.Collections;
using Tweens;

namespace BradaLix.UI
{
	/// <summary>
	/// HUD score and balances. Hidden, it fades in when asked and out again after the time asked.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public sealed class ProfileIndicator : MonoBehaviour
	{
		//Constants:
		private const float fadeDuration = 0.3f;
		private const TweenEasing fadeEasing = TweenEasing.EaseOutCubic;
		[SerializeField] private Text scoreText = null;
		[SerializeField] private Text diamondsText = null;
		[SerializeField] private Text coinsText = null;
		/// <summary>
		/// Seconds left to stay shown; 0 when hidden or fading out.
		/// </summary>
		private float timeout = 0f;
		//Properties:
		private CanvasGroup canvasGroup => GetComponent<CanvasGroup>();
		//Public:
		/// <summary>
		/// Shows the score and balances for that many seconds; a longer time already left is kept.
		/// </summary>
		public void FadeIn(float seconds)
		{
			if (timeout <= 0f)
				Fade(1f);
			timeout = Mathf.Max(timeout, seconds);
		}
		//Private:
		private void Fade(float alpha)
		{
			TweenManager.AddTween(gameObject, "fade", true, false, fadeDuration, fadeEasing, Tween.CreateStepAlpha(canvasGroup, canvasGroup.alpha, alpha));
		}
		//Events:
		private void Awake()
		{
			canvasGroup.alpha = 0f;
		}
		private void Update()
		{
			if (timeout <= 0f)
				return;
			// Read while shown: the score of the find that asked to show it is added just after.
			scoreText.text = Utils.Format(Human.score);
			diamondsText.text = Utils.Format(Currencies.instance.GetBalance("diamond"));
			coinsText.text = Utils.Format(Currencies.instance.GetBalance("coin"));
			timeout -= Time.deltaTime;
			if (timeout <= 0f)
				Fade(0f);
		}
	}
}
