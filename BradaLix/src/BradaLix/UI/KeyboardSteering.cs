/*
 * Maps arrow keys to the machine's axes and drill direction every frame, and uses Space or Return
 * to enter a nearby building. The building button is scaled in or out by NearBuilding and
 * ExitBuilding, and its label is relabelled in the current language. ToggleDirection is a no-op,
 * so every arrow direction is always accepted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BradaLix.UI.Menu;

namespace BradaLix.UI {

	/// <summary>
	/// A steering methods for keyboard control.
	/// </summary>
	public sealed class KeyboardSteering : Steering {

		[SerializeField] private RectTransform button;

		public override void OnLanguageChange (string value) {
			if (isNearBuilding) SetButtonLabel (Localization.Get ("steering_" + building));
		}

		public override void ToggleDirection (Drill.Direction value, bool active) {
		}

		protected override void NearBuilding () {
			SetButtonLabel (Localization.Get ("steering_" + building));
			ToggleButton (true);
		}

		protected override void ExitBuilding () {
			ToggleButton (false);
		}

		private void SetButtonLabel (string value) {
			button.Find ("Label").GetComponent<Text> ().text = value.ToUpper ();
		}

		private void ToggleButton (bool active) {
			Tweens.TweenManager.AddTween (button.gameObject, "scale", true, false, 0.3f, Tweens.TweenEasing.EaseInOutCubic, Tweens.Tween.CreateStepScale2D (button, button.localScale.x, active ? 1f : 0f));
		}

		private void Update () {
			float vertical = 0f;
			float horizontal = 0f;

			// Adapted to drill-down mechanic.
			Drill.Direction direction = Drill.Direction.none;
			// Checks run in priority order. Up sets top, left or right then overrides it, and down
			// overrides everything but leaves vertical at 0. Holding left and right together
			// cancels out to horizontal 0.
			if (Input.GetKey (KeyCode.UpArrow)) {
				direction = Drill.Direction.top;
				vertical = 1f;
			}

			if (Input.GetKey (KeyCode.LeftArrow)) {
				horizontal--;
			}

			if (Input.GetKey (KeyCode.RightArrow)) {
				horizontal++;
			}

			if (horizontal != 0f) {
				direction = horizontal > 0 ? Drill.Direction.right : Drill.Direction.left;
			}

			if (Input.GetKey (KeyCode.DownArrow)) {
				direction = Drill.Direction.bottom;
			}

			axisVertical = vertical;
			axisHorizontal = horizontal;
			axisDirection = direction;

			// With no building nearby, EnterBuilding matches no case and does nothing.
			if (Input.GetKeyDown (KeyCode.Space) || Input.GetKeyDown (KeyCode.Return)) EnterBuilding ();
		}
	}
}
