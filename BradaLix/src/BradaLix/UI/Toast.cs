/*
 * Shows a timed notification that slides and fades in, counts down, then fades out and is
 * destroyed. Static Create and CreateInMenu overloads ask the user interface for a toast, in the
 * menu or outside it, and fill in its timeout, colour, optional button and message. Stacked toasts
 * keep a vertical offset that eases toward desiredOffset. When one is removed, the toasts after it
 * among its siblings have that target raised by one block height.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Tweens;

namespace BradaLix.UI {

	/// <summary>
	/// Displays an animmated toast dialog in the screen.
	/// </summary>
	public sealed class Toast : MonoBehaviour {

		/// <summary>
		/// Vertical space one toast occupies in the stack.
		/// </summary>
		public const float blockHeight = 52f;
		public static readonly Color32 successColor = new Color32 (76, 175, 80, 255);
		public static readonly Color32 dangerColor = new Color32 (244, 67, 54, 255);
		public static readonly Color32 warningColor = new Color32 (255, 193, 7, 255);
		public static readonly Color32 infoColor = new Color32 (33, 150, 243, 255);

		private const float animateDuration = 0.3f;
		private const TweenEasing animateEasing = TweenEasing.EaseInOutCubic;

		/// <summary>
		/// The visual height offset. Animated.
		/// </summary>
		[HideInInspector]
		public float offset = 0f;

		/// <summary>
		/// The desired vusual height offset.
		/// </summary>
		[HideInInspector]
		public float desiredOffset = 0f;

		[HideInInspector]
		public float timeout = 4f;

		[SerializeField] private Image fillImage;
		[SerializeField] private Text messageText;
		[SerializeField] private Button button;
		[SerializeField] private Text buttonLabelText;

		private bool countdown, isTranslated;

		public static Toast Create (string name, string message, float timeout) {
			return Toast.Create (name, message, timeout, Environment.equipped.model.colors.ui);
		}

		public static Toast Create (string name, string message, float timeout, Color color) {
			return Toast.Create (false, name, message, timeout, color, null, null);
		}

		public static Toast Create (string name, string message, float timeout, string buttonLabel, UnityAction buttonAction) {
			return Toast.Create (false, name, message, timeout, Environment.equipped.model.colors.ui, buttonLabel, buttonAction);
		}

		public static Toast CreateInMenu (string name, string message, float timeout) {
			return Toast.CreateInMenu (name, message, timeout, Environment.equipped.model.colors.ui);
		}

		public static Toast CreateInMenu (string name, string message, float timeout, Color color) {
			return Toast.Create (true, name, message, timeout, color, null, null);
		}

		public static Toast CreateInMenu (string name, string message, float timeout, string buttonLabel, UnityAction buttonAction) {
			return Toast.Create (true, name, message, timeout, Environment.equipped.model.colors.ui, buttonLabel, buttonAction);
		}

		private static Toast Create (bool inMenu, string name, string message, float timeout, Color color, string buttonLabel, UnityAction buttonAction) {
			Toast result = UserInterface.instance.CreateToast (inMenu, name);
			// CreateToast may return null, in which case nothing is configured and null is
			// returned to the caller.
			if (result != null) {
				result.timeout = timeout;
				result.SetColor (color);
				// A button is shown only when both a label and an action are given.
				if (!String.IsNullOrEmpty (buttonLabel) && buttonAction != null) result.SetButton (buttonLabel, buttonAction);
				result.SetMessage (message);
			}

			return result;
		}

		public RectTransform rectTransform {
			get {
				return base.transform as RectTransform;
			}
		}

		public bool isActive {
			get {
				// True only from the end of the slide-in until Hide starts.
				return isTranslated && countdown;
			}
		}

		/// <summary>
		/// Sets the color of the toast dialog.
		/// </summary>
		public void SetColor (Color value) {
			fillImage.color = value;
		}

		public void SetButton (string label, UnityAction onClick) {
			buttonLabelText.text = label;
			button.gameObject.SetActive (true);

			button.onClick.AddListener (delegate {
				onClick ();
			});
		}

		public void SetMessage (string value) {
			messageText.text = value;
		}

		private void Start () {
			Show ();
		}

		private void Update () {
			// Once the timeout drops below zero, Hide clears countdown, so it runs only once.
			if (countdown) {
				if (timeout < 0f) {
					Hide ();
				}

				timeout -= Time.deltaTime;
			}

			if (desiredOffset != offset) {
				// Offset moves at 400 units per second. It is applied to the position only after
				// the slide-in; before that, the Show tween reads offset itself.
				offset = Mathf.MoveTowards (offset, desiredOffset, 400f * Time.deltaTime);
				if (isTranslated) {
					rectTransform.anchoredPosition = Vector2.down * offset;
				}
			}
		}

		private void FadeTo (float to) {
			CanvasGroup cg = base.GetComponent<CanvasGroup> ();

			Tweens.TweenManager.AddTween (base.gameObject, "fade", true, false, Toast.animateDuration, Tweens.TweenEasing.Linear, Tweens.Tween.CreateStepAlpha (cg, cg.alpha, to));
		}

		private void Show () {
			Tweens.TweenManager.AddTween (base.gameObject, "translate", true, true, Toast.animateDuration, Toast.animateEasing, delegate (float delta, float spent) {
				// The toast starts 44 units below its slot and rises into it as delta goes from 0
				// to 1.
				float value = offset + (1f - delta) * 44f;
				rectTransform.anchoredPosition = Vector2.down * value;
			}, delegate {
				rectTransform.anchoredPosition = Vector2.down * offset;
				countdown = true;
				isTranslated = true;
			});

			FadeTo (1f);
		}

		private void Hide () {
			Tweens.TweenManager.AddTween (base.gameObject, "hide", true, false, Toast.animateDuration, Tweens.TweenEasing.Linear, null, delegate {
				Transform parent = base.transform.parent;
				// Each later sibling moves up one block. For example, a toast with desiredOffset
				// 104 eases to 52.
				for (int i = base.transform.GetSiblingIndex () + 1; i < parent.childCount; i++) {
					Transform child = parent.GetChild (i);
					child.GetComponent<Toast> ().desiredOffset -= Toast.blockHeight;
				}

				UnityEngine.Object.Destroy (base.gameObject);
			});

			FadeTo (0f);
			countdown = false;
		}
	}
}
