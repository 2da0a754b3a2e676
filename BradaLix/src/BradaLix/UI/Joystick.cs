/*
 * Turns a dragged on-screen handle into the equipped machine's horizontal and vertical axes and a
 * drill direction. OnHandleDown and OnHandleUp bracket a drag, and Update reads the pointer every
 * frame while the handle is held. Update limits the handle to a circle, snaps it to an edge when
 * that direction has been enabled through ToggleDirection, and writes the result through the
 * Steering axis properties. When released, the handle eases back to the centre. After it has sat
 * idle for a while, it plays a short wiggle. NearBuilding and ExitBuilding swap the handle icon
 * and glow so that a tap can enter a building.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BradaLix.UI {

	/// <summary>
	/// Dynamically draws an animated joystick that is controlled by a touch gesture.
	/// </summary>
	public sealed class Joystick : Steering {

		/// <summary>
		/// Radius, in UI units, of the circle the handle may travel; the axes are the handle
		/// position divided by it.
		/// </summary>
		private const float halfLimit = 75f;
		/// <summary>
		/// Normalised axis value past which an enabled direction snaps fully to its edge.
		/// </summary>
		private const float edgeMax = 0.94f;

		[SerializeField] private RectTransform handle;
		[SerializeField] private RectTransform glow;

		/// <summary>
		/// True between OnHandleDown and OnHandleUp; selects the drag branch of Update.
		/// </summary>
		private bool isHandleDown;

		// The position where the joystick handle was grabbed.
		private Vector3 grabPointerPosition = Vector3.zero;

		// The offset of the pointer and the current position.
		private Vector2 handleOffset = Vector2.zero;

		// Reference velocity of animation.
		private Vector2 handleVelocity = Vector2.zero;

		// Boolean values for availability of directions.
		private bool[] availableDirections = new bool[4];

		/// <summary>
		/// Seconds the handle has rested at the centre. It is reset on grab and after each wiggle
		/// starts, and the wiggle starts once it passes 5.
		/// </summary>
		private float highlightTimeout;
		/// <summary>
		/// True while the idle wiggle tween runs, so that a new drag can stop it.
		/// </summary>
		private bool highlight;

		public override void ToggleDirection (Drill.Direction value, bool active) {
			// The index is the enum value minus one, and Update reads index 0 as top, 1 right, 2
			// bottom and 3 left.
			int i = (int) value - 1;
			if (availableDirections [i] != active) {
				availableDirections [i] = active;
			}
		}

		public override void SetColor (Color value) {
			handle.Find ("Glow").GetComponent<Image> ().color = value;
			handle.Find ("Disc").GetComponent<Image> ().color = value;
		}

		public void OnHandleDown () {
			isHandleDown = true;
			// Storing the offset between the pointer and the handle centre keeps the handle from
			// jumping under the finger when the drag starts.
			grabPointerPosition = Window.mousePosition;

			Vector2 pos = handle.anchoredPosition;
			pos.x += Window.width / 2f;
			pos.y += Window.width / 2f;
			handleOffset.x = grabPointerPosition.x - pos.x;
			handleOffset.y = grabPointerPosition.y - pos.y;

			highlightTimeout = 0f;
		}

		public void OnHandleUp () {
			// A release counts as a tap only if the pointer moved less than 5 units (squared
			// distance under 25), so a drag that ends over a building does not enter it.
			if (isNearBuilding) {
				Vector3 releasePosition = Window.mousePosition;
				float deltaX = releasePosition.x - grabPointerPosition.x, deltaY = releasePosition.y - grabPointerPosition.y;
				float sqrMagnitude = deltaX * deltaX + deltaY * deltaY;

				if (sqrMagnitude < 25f) {
					EnterBuilding ();
				}
			}

			isHandleDown = false;
		}

		protected override void NearBuilding () {
			// The Enter icon replaces the gamepad icon and the glow grows, signalling that a tap
			// enters the building.
			ToggleHandleIcon ("Gamepad", false);
			ToggleHandleIcon ("Enter", true);
			ToggleGlow (true);
		}

		protected override void ExitBuilding () {
			ToggleHandleIcon ("Gamepad", true);
			ToggleHandleIcon ("Enter", false);
			ToggleGlow (false);
		}

		private void Start () {
			SetColor (Environment.equipped.model.colors.ui);
		}

		private void Update () {
			Vector2 result = Vector2.zero;
			float horizontal = 0f, vertical = 0f;
			Drill.Direction direction = Drill.Direction.none;

			if (isHandleDown) {
				Vector3 value = Window.mousePosition;
				// The pointer position is shifted by half the window width on both axes, as in
				// OnHandleDown, and the grab offset is removed.
				Vector2 pos = new Vector2 (value.x - Window.width / 2f, value.y - Window.width / 2f) - handleOffset;

				// Below is 'sqrMagnitude / (halfLimit * halfLimit)'.
				float difference = (pos.x * pos.x + pos.y * pos.y) / halfLimit / halfLimit;
				// Positions outside the circle are scaled back onto it. For example, (150, 0)
				// gives difference 22500 / 5625 = 4, so it is scaled by 1/√4 to (75, 0).
				if (difference > 1f) {
					pos *= 1f / Mathf.Sqrt (difference);
				}

				// Snap movement to edges if constrained.
				horizontal = pos.x / halfLimit;
				vertical = pos.y / halfLimit;
				// A centred handle therefore still reports a small upward vertical value rather
				// than zero.
				if (vertical == 0f) vertical = 0.01f;

				// The snap checks run in order, so a later one overrides an earlier one. Left wins
				// over all the others, and right or left also zero the vertical axis.
				if (availableDirections [0] && vertical > Joystick.edgeMax) {
					vertical = 1f;
					direction = Drill.Direction.top;
				}
				if (availableDirections [1] && horizontal > Joystick.edgeMax) {
					horizontal = 1f;
					vertical = 0f;
					direction = Drill.Direction.right;
				}
				// The bottom snap triggers below -0.8, not at -edgeMax like the other three.
				if (availableDirections [2] && vertical < -0.8) {
					vertical = -1f;
					direction = Drill.Direction.bottom;
				}
				if (availableDirections [3] && horizontal < -Joystick.edgeMax) {
					horizontal = -1f;
					vertical = 0f;
					direction = Drill.Direction.left;
				}

				if (highlight) {
					Tweens.TweenManager.StopTweens (handle.gameObject);
					highlight = false;
				}

				result = pos;
			} else if (Mathf.Abs (handle.anchoredPosition.x) > 0.01 || Mathf.Abs (handle.anchoredPosition.y) > 0.01) {
				result = Vector2.SmoothDamp (handle.anchoredPosition, Vector2.zero, ref handleVelocity, 0.2f, Mathf.Infinity, Time.deltaTime);
			} else {
				highlightTimeout += Time.deltaTime;

				if (highlightTimeout > 5f) {
					float origin = UnityEngine.Random.Range (-2f, 2f);
					Vector2 from = new Vector2 (-4f, origin), to = new Vector2 (4f, -origin);
					// The sine term runs through two full cycles in the 1 s tween, so the handle
					// sways twice between (-4, origin) and (4, -origin).
					Tweens.TweenManager.AddTween (handle.gameObject, "rubber", true, false, 1f, Tweens.TweenEasing.EaseOutCubic, delegate (float delta, float spent) {
						float pingPong = (1f + Mathf.Sin (delta * 2f * 2f * Mathf.PI)) / 2f;
						handle.anchoredPosition = Vector2.Lerp (from, to, pingPong);
					}, delegate {
						highlight = false;
					});

					highlightTimeout = 0f;
					highlight = true;
				}
			}

			// The icon is touched only when the direction changes. Near a building, the Enter icon
			// set by NearBuilding is left alone.
			if (axisDirection != direction && !isNearBuilding) {
				if (direction == Drill.Direction.none) {
					ToggleHandleIcon ("Gamepad", true);
					ToggleHandleIcon ("Drill", false);
				} else {
					ToggleHandleIcon ("Gamepad", false);
					ToggleHandleIcon ("Drill", true);
					
					int angle = (int) direction - 1;
					// Each direction step turns the drill icon by 90 degrees about the negative z
					// axis, starting from 0 for top.
					handle.Find ("Icons/Drill").eulerAngles = Vector3.back * angle * 90f;
				}
			}

			handle.anchoredPosition = result;

			axisHorizontal = horizontal;
			axisVertical = vertical;
			axisDirection = direction;
		}

		private void ToggleHandleIcon (string name, bool active) {
			Transform icon = handle.Find ("Icons/" + name);
			Tweens.TweenManager.AddTween (icon.gameObject, "scale", true, false, 0.3f, Tweens.TweenEasing.EaseInOutCubic, Tweens.Tween.CreateStepScale2D (icon, icon.localScale.x, active ? 1f : 0f));
		}

		private void ToggleGlow (bool active) {
			Tweens.TweenManager.AddTween (glow.gameObject, "scale", true, false, 0.3f, Tweens.TweenEasing.EaseInOutCubic, Tweens.Tween.CreateStepScale2D (glow, glow.localScale.x, active ? 1f : 0f));
		}
	}
}
