/*
 * Base class for the input schemes. It holds the building the miner stands near and funnels input
 * into the equipped machine through the axis properties, which apply tutorial hints, axis
 * inversion, a dead zone and clamping. Subclasses call the axis setters from their input handlers
 * and override NearBuilding, ExitBuilding and EnterBuilding hooks. OnBuildingStay and
 * OnBuildingExit drive those hooks and also advance the tutorial.
 */
using System;
using UnityEngine;
using BradaLix.UI.Menu;
using Tweens;

namespace BradaLix.UI {

	/// <summary>
	/// A component that controls the miner depending on the user interface model.
	/// </summary>
	public abstract class Steering : MonoBehaviour {

		public const string joystick = "joystick";
		public static readonly string[] models = new string[] { "joystick", "touch", "keyboard" };

		/// <summary>
		/// Sanitizes the model.
		/// </summary>
		/// <returns>Customized model if valid, otherwise the default value.</returns>
		/// <param name="value">The desired model.</param>
		public static string Sanitize (string value) {
			// Unknown or null model names fall back to "joystick".
			if (Array.IndexOf (Steering.models, value) >= 0) return value;
			else return Steering.joystick;
		}

		/// <summary>
		/// Inverts the horizontal direction.
		/// </summary>
		public static Drill.Direction Invert (Drill.Direction value) {
			// Only left and right are swapped; top, bottom and none pass through unchanged.
			switch (value) {
			case Drill.Direction.right: value = Drill.Direction.left; break;
			case Drill.Direction.left: value = Drill.Direction.right; break;
			}

			return value;
		}

		/// <summary>
		/// Name of the building currently in reach, or null when none.
		/// </summary>
		protected string building;

		protected bool isNearBuilding {
			get {
				return !String.IsNullOrEmpty (building);
			}
		}

		protected float axisHorizontal {
			get {
				return Machine.equipped.axisHorizontal;
			}
			set {
				if (UserInterface.instance.tutorialStep >= 0) {
					UserInterface.instance.HideTutorialStepOnMove (value);
				}

				// Inversion is applied before the dead zone, so it flips the sign of small values
				// too.
				if (Human.invertAxis) {
					value *= -1f;
				}

				// Values under 0.1 in magnitude become 0 before clamping. For example, 0.05 gives
				// 0 and -1.3 gives -1. The vertical axis has no such dead zone.
				if (Mathf.Abs (value) < 0.1f) {
					value = 0f;
				}

				Machine.equipped.axisHorizontal = UnityEngine.Mathf.Clamp (value, -1f, 1f);
			}
		}

		protected float axisVertical {
			get {
				return Machine.equipped.axisVertical;
			}
			set {
				if (UserInterface.instance.tutorialStep >= 0) {
					UserInterface.instance.HideTutorialStepOnMove (value);
				}

				Machine.equipped.axisVertical = UnityEngine.Mathf.Clamp (value, -1f, 1f);
			}
		}

		protected Drill.Direction axisDirection {
			get {
				return Machine.equipped.axisDirection;
			}
			set {
				if (Human.invertAxis) {
					value = Invert (value);
				}

				Machine.equipped.axisDirection = value;
			}
		}

		public void OnBuildingStay (string name) {
			// This may be called every frame while inside; only a change of building plays the
			// ding, advances the tutorial and fires NearBuilding.
			if (this.building != name) {
				if (!UserInterface.instance.isWaiting) UserInterface.instance.PlayAudioDing (true);
				switch (name) {
				case "storage":
					if (UserInterface.instance.tutorialStep == 1) UserInterface.instance.NextTutorialStep ();
					break;
				case "recharge":
					if (UserInterface.instance.tutorialStep == 3) UserInterface.instance.NextTutorialStep ();
					break;
				}

				this.building = name;
				NearBuilding ();
			}
		}

		public void OnBuildingExit (string name) {
			// The name is ignored; leaving clears whatever building is current.
			if (this.isNearBuilding) {
				this.building = null;
				ExitBuilding ();
			}
		}

		public virtual void OnLanguageChange (string value) {
		}

		public virtual void ToggleDirection (Drill.Direction value, bool active) {
		}

		public virtual void SetColor (Color value) {
		}

		protected virtual void NearBuilding () {
		}

		protected virtual void ExitBuilding () {
		}

		protected virtual void EnterBuilding () {
			// Recharge and storage each advance the tutorial from their own step (4 and 2) before
			// acting. A null or unknown building does nothing.
			switch (building) {
			case "recharge":
				if (UserInterface.instance.tutorialStep == 4) UserInterface.instance.NextTutorialStep ();
				Machine.equipped.Recharge ();
				break;
			case "storage":
				if (UserInterface.instance.tutorialStep == 2) UserInterface.instance.NextTutorialStep ();
				Machine.equipped.cargo.SellAll ();
				break;
			case "shop":
				UserInterface.instance.menu.Open ("shop", 0, string.Empty);
				break;
			case "zeppelin":
				UserInterface.instance.menu.Open ("travel", 0, string.Empty);
				break;
			}
		}
	}
}
