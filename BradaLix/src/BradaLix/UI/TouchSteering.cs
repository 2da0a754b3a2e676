/*
 * Touch input scheme. A press-and-hold area drives the vertical axis, direction buttons set the
 * drill direction and horizontal axis, and, when no direction button is held, device tilt drives
 * horizontal movement. Only the top and bottom direction buttons are shown or hidden, and an Enter
 * button appears near buildings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BradaLix.UI.Menu;

namespace BradaLix.UI {

	/// <summary>
	/// A steering methods for handheald touch devices.
	/// </summary>
	public sealed class TouchSteering : Steering {

		[SerializeField] [Tooltip ("Top and bottom.")] private RectTransform[] directionButtons;
		[SerializeField] private RectTransform button;

		private bool isPointerDown;
		private bool isDirectionDown;
		/// <summary>
		/// Last requested visibility of the top and bottom buttons, used to skip redundant scale
		/// tweens.
		/// </summary>
		private bool[] directionButtonsVisibility = new bool[2];

		public override void OnLanguageChange (string value) {
			if (isNearBuilding) SetButtonLabel (Localization.Get ("steering_" + building));
		}

		public override void ToggleDirection (Drill.Direction value, bool active) {
			int index = (int) value - 1;
			// Only even indices (top and bottom) have buttons; index / 2 maps them to 0 and 1.
			if (index % 2 != 0) return;

			index /= 2;

			RectTransform t = directionButtons [index];
			if (directionButtonsVisibility [index] != active) {
				Tweens.TweenManager.AddTween (t.gameObject, "scale", true, false, 0.3f, Tweens.TweenEasing.EaseInOutCubic, Tweens.Tween.CreateStepScale2D (t, t.localScale.x, active ? 1f : 0f));
				directionButtonsVisibility [index] = active;
			}
		}

		public void OnPointerDown () {
			this.isPointerDown = true;
			// Holding the pointer drives the vertical axis at full value until release.
			this.axisVertical = 1f;
		}

		public void OnPointerUp () {
			this.isPointerDown = false;
			this.axisVertical = 0f;
		}

		public void OnButtonClick () {
			EnterBuilding ();
		}

		public void OnDirectionDown (string name) {
			float horizontal = 0;
			Drill.Direction value = Drill.Direction.none;

			switch (name) {
			case "top":
				value = Drill.Direction.top;
				break;
			case "right":
				horizontal = 1f;
				value = Drill.Direction.right;
				break;
			case "bottom":
				value = Drill.Direction.bottom;
				break;
			case "left":
				horizontal = -1f;
				value = Drill.Direction.left;
				break;
			}

			this.axisHorizontal = horizontal;
			this.axisDirection = value;

			// While a direction button is held, Update stops overriding the horizontal axis with
			// tilt.
			isDirectionDown = true;
		}

		public void OnDirectionUp () {
			this.axisHorizontal = 0f;
			this.axisDirection = Drill.Direction.none;
			isDirectionDown = false;
		}

		protected override void NearBuilding () {
			SetButtonLabel (Localization.Get ("steering_" + building));
			ToggleButton (true);
		}

		protected override void ExitBuilding () {
			ToggleButton (false);
		}

		private void Update () {
			// For walking trough buildings.
			if (!isDirectionDown) {
				float value = Input.acceleration.x;
				// Tilt below 0.15 gives 0, and full output comes at 0.5. For example, x = 0.325
				// gives (0.325 - 0.15) / 0.35 = 0.5. After the Steering dead zone, any tilt under
				// 0.185 ends up as 0.
				axisHorizontal = Mathf.InverseLerp (0f, 0.35f, Mathf.Abs (value) - 0.15f) * Mathf.Sign (value);
			}
		}

		private void SetButtonLabel (string value) {
			button.Find ("Label").GetComponent<Text> ().text = value.ToUpper ();
		}

		private void ToggleButton (bool active) {
			Tweens.TweenManager.AddTween (button.gameObject, "scale", true, false, 0.3f, Tweens.TweenEasing.EaseInOutCubic, Tweens.Tween.CreateStepScale2D (button, button.localScale.x, active ? 1f : 0f));
		}
	}
}
