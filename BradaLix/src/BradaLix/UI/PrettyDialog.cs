/*
 * Drives a pop-up that offers two ways to heal the equipped machine, watching an ad or paying, and
 * fills and spins a timer while it shows. Open and Hide animate the scale, and the active flag
 * doubles as visibility. Labels are localized, and the pay label combines a localized prefix with
 * the payment text.
 */
using UnityEngine;
using UnityEngine.UI;
using Tweens;
using BradaLix.Transactions;

namespace BradaLix.UI {
	public sealed class PrettyDialog : MonoBehaviour {

		[SerializeField]
		private Image timerProgress;

		[SerializeField]
		private RectTransform timerIcon;

		public bool isVisible {
			get { return gameObject.activeSelf; }
		}

		private RectTransform rectTransform {
			get { return transform as RectTransform; }
		}

		public void OnLanguageChange(string value) {
			var content = transform.Find("Content");
			var description = content.Find("Description").GetComponent<Text>();
			description.text = Localization.Get("wasted_description");
			var watchAd = content.Find("Buttons/Watch-Ad/Label").GetComponent<Text>();
			watchAd.text = Localization.Get("wasted_offert_free").ToUpper();

			var pay = content.Find("Buttons/Pay/Label").GetComponent<Text>();
			// Keeps the text after the first space, which is the payment text SetPayment appended,
			// and swaps in the new prefix; an empty label means no payment was set yet.
			if (!string.IsNullOrEmpty(pay.text)) {
				pay.text = Localization.Get("wasted_offert_pay").ToUpper() +
					" " + pay.text.Substring(pay.text.IndexOf(" ") + 1);
			}
		}

		public void Open() {
			if (isVisible)
				return;

			// The scale tween grows from the current scale to 1, and the object is activated so
			// the tween is visible.
			TweenManager.AddTween(
				gameObject,
				"scale",
				true,
				false,
				0.3f,
				TweenEasing.EaseOutBack,
				Tween.CreateStepScale2D(transform, transform.localScale.x, 1f),
				null
			);
			gameObject.SetActive(true);
		}

		public void Hide() {
			if (!isVisible)
				return;

			// The object stays active while shrinking to 0, and the completion step deactivates
			// it, so isVisible stays true until the animation ends.
			TweenManager.AddTween(
				gameObject,
				"scale",
				true,
				false,
				0.3f,
				TweenEasing.EaseOutBack,
				Tween.CreateStepScale2D(transform, transform.localScale.x, 0f),
				Tween.CreateCompleteToggleActive(gameObject, false)
			);
		}

		public void SetPayment(Payment value) {
			var pay = transform.Find("Content/Buttons/Pay") as RectTransform;

			// Icon
			var payIcon = pay.Find("Icon").GetComponent<Image>();
			payIcon.sprite = value.icon;

			// Label
			var payLabel = pay.Find("Label").GetComponent<Text>();
			payLabel.text = Localization.Get("wasted_offert_pay").ToUpper() + " " + value.text;
		}

		public void SetTimer(float progress) {
			timerProgress.fillAmount = progress;
			// Multiplying by the frame time spins the icon at 45 degrees per second when this is
			// called every frame.
			timerIcon.Rotate(Vector3.back, 45f * Time.deltaTime);
		}

		public void OnWatchAdClick() {
			Machine.equipped.HealFree();
		}

		public void OnPayClick() {
			Machine.equipped.HealPay();
		}

	}
}
