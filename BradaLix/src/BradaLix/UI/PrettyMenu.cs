/*
 * Runs the overlay menu as a set of sections, each holding pages. Public Open calls first show a
 * section, fading the menu in and pausing the machine if it was closed, and then switch to a page,
 * optionally sliding it in. Which section is shown is tracked in activeSection, where null or
 * empty means the menu is closed. The current page's sibling index is tracked in activePage, where
 * -1 means none yet. Hide reverses the open step, restores theme audio and sleep timeout, and
 * destroys pending toasts once the fade finishes. SetToolbar sizes the toolbar and pushes the
 * sections and toasts below it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BradaLix.UI.Menu;

namespace BradaLix.UI {
	/// <summary>
	/// The main menu overlaying the game user interface.
	/// </summary>
	public sealed class PrettyMenu : MonoBehaviour {

		private const float openDuration = 0.2f;
		private const Tweens.TweenEasing openEasing = Tweens.TweenEasing.EaseOutCubic;

		private const float navigateDuration = 0.3f;
		private const Tweens.TweenEasing navigateEasing = Tweens.TweenEasing.EaseInOutQuad;

		[Header ("Prefabs:")]
		[SerializeField] private RectTransform dividerPrefab;
		[SerializeField] private RectTransform progressPrefab;

		[Header ("References:")]
		public RectTransform toasts;
		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private RectTransform sections;
		[SerializeField] private RectTransform toolbar;

		private string activeSection;
		/// <summary>
		/// Sibling index of the visible page in the active section. It is reset to -1 whenever a
		/// new section opens, so that no previous page is hidden or blurred.
		/// </summary>
		private int activePage = -1;

		/// <summary>
		/// Check if the menu is opened (shown).
		/// </summary>
		public bool isOpened {
			get {
				return !String.IsNullOrEmpty (activeSection);
			}
		}

		private RectTransform rectTransform {
			get {
				return base.transform as RectTransform;
			}
		}

		public MenuElement CreateDivider () {
			return Utils.Instantiate (dividerPrefab, "Divider", base.transform).GetComponent<MenuElement> ();
		}

		public MenuProgress CreateProgress (string name) {
			return Utils.Instantiate (progressPrefab, name, base.transform).GetComponent<MenuProgress> ();
		}

		/// <summary>
		/// Opens the section specified by `section` name and navigates through its pages by name `page`.
		/// </summary>
		/// <returns>The root transform of the oppened section.</returns>
		public RectTransform Open (string section, string page, string transition = "") {
			RectTransform result = Open (section);

			// The page is looked up by child name; the int overload uses the child index instead.
			RectTransform p = result.Find (page) as RectTransform;
			Open (result, p, transition);

			return result;
		}

		/// <summary>
		/// Opens the section specified by `section` name and navigates through its pages by number `page`.
		/// </summary>
		/// <returns>The root transform of the oppened section.</returns>
		public RectTransform Open (string section, int page, string transition = "") {
			RectTransform result = Open (section);

			RectTransform p = result.GetChild (page) as RectTransform;
			Open (result, p, transition);

			return result;
		}

		public void Hide () {
			if (!isOpened) return;
			// The menu object is deactivated and the toasts destroyed only when the fade-out
			// completes, so they stay visible while fading.
			Tweens.TweenManager.AddTween (base.gameObject, "fade", true, false, openDuration, PrettyMenu.openEasing, Tweens.Tween.CreateStepAlpha (canvasGroup, canvasGroup.alpha, 0f), delegate {
				foreach (Transform t in toasts) UnityEngine.Object.Destroy (t.gameObject);
				base.gameObject.SetActive (false);
			});
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Environment.equipped.FadeInThemeAudio (PrettyMenu.navigateDuration, 0.6f);
			UserInterface.instance.FadeOutMenuAudio (PrettyMenu.navigateDuration);
			// Clearing the section makes isOpened false at once, so a second Hide during the fade
			// returns early.
			activeSection = null;

			Machine.equipped.ResumeFromUI ();
		}

		/// <summary>
		/// Navigates back to home page or hides the menu.
		/// </summary>
		public void Escape () {
			// Any page after the first returns to page 0 with the "left" slide; page 0 closes the
			// menu.
			if (activePage > 0) Open (activeSection, 0, "left"); else Hide ();
		}

		/// <summary>
		/// Plays click audio and navigates back to home page or hides the menu.
		/// </summary>
		public void OnEscapeClick () {
			UserInterface.instance.PlayAudioClick (false);
			Escape ();
		}

		/// <summary>
		/// Opens the section where it is possible to check earnings.
		/// </summary>
		public void OnStoreClick () {
			if (activeSection != "earnings") {
				Open ("earnings", 0, string.Empty);
				UserInterface.instance.PlayAudioClick (false);
			}
		}

		public void SetSize (float width, float height) {
			foreach (Transform t in sections) {
				t.GetComponent<MenuSection> ().OnResize (width, height);
			}
		}

		public void SetToolbar (string title, bool balances) {
			toolbar.Find ("Balances").gameObject.SetActive (balances);
			toolbar.Find ("Earnings").gameObject.SetActive (balances);

			// Are the balances too wide to display (without wrapping)?
			if (balances) balances = Window.width <= 414f;
			RectTransform t = toolbar.Find ("Title") as RectTransform;
			t.anchoredPosition = new Vector2 (t.anchoredPosition.x, balances ? 24f : 28f);
			t.GetComponent<Text> ().text = title;

			float height = 56f + (balances ? 48f : 0f);
			toolbar.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, height);

			// When the device flag in Utils is set, the toolbar moves 24 units down and the
			// content below it moves with it.
			if (Utils.isSamsungGalaxyS8) {
				toolbar.anchoredPosition = Vector2.down * 24f;
				height += 24f;
			}

			// Sections start right under the toolbar, and toasts start 4 units lower.
			sections.offsetMax = Vector2.down * height;
			toasts.offsetMax = -1f * new Vector2 (toasts.offsetMax.x, height + 4f);
		}

		/// <summary>
		/// Gets the section identified by name.
		/// </summary>
		/// <returns>The section component.</returns>
		public MenuSection GetSection (string name) {
			return base.transform.Find ("Sections/" + name).GetComponent<MenuSection> ();
		}

		public void OnLanguageChange (string value) {
			foreach (Transform t in sections) {
				t.GetComponent<MenuSection> ().OnLanguageChange (value);
			}
		}

		private RectTransform Open (string name) {
			RectTransform p = sections.Find (name) as RectTransform;

			// Already opened?
			if (activeSection == name) return p;

			sections.ToggleChildren (false, false);
			// The fade-in, audio swap, sleep prevention and machine pause happen only on the
			// transition from closed to open.
			if (!isOpened) {
				Tweens.TweenManager.AddTween (base.gameObject, "fade", true, false, PrettyMenu.openDuration, PrettyMenu.openEasing, Tweens.Tween.CreateStepAlpha (canvasGroup, canvasGroup.alpha, 1f));
				base.gameObject.SetActive (true);
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				Environment.equipped.FadeOutThemeAudio (PrettyMenu.navigateDuration);
				UserInterface.instance.FadeInMenuAudio (PrettyMenu.navigateDuration, 0.6f);

				Machine.equipped.PauseForUI ();
			}

			activeSection = name;
			activePage = -1;

			p.gameObject.SetActive (true);
			p.ToggleChildren (false, false);
			return p;
		}

		private void Open (Transform section, RectTransform page, string transition) {
			// Already active.
			int index = page.GetSiblingIndex ();
			// Asking for the page already shown does nothing, so no blur, focus or tween is
			// repeated.
			if (activeSection == section.name && activePage == index) return;

			RectTransform pr = activePage < 0 ? null : section.GetChild (activePage) as RectTransform;

			MenuSection ms = section.GetComponent<MenuSection> ();
			// The section is told the old page lost focus before the new one gains it in OnFocus.
			if (pr != null) ms.OnBlur (pr.name);

			switch (transition) {
			case "left":
			case "right":
				// The new page starts one window width away and slides to zero, while the old page
				// slides the opposite way and is deactivated when done. With "left", the new page
				// enters from the left and the old one leaves to the right.
				Vector2 to = Window.width * (transition == "right" ? Vector2.right : Vector2.left);
				if (pr != null) {
					Tweens.TweenManager.AddTween (pr.gameObject, "translate", true, false, PrettyMenu.navigateDuration, PrettyMenu.navigateEasing, delegate (float delta, float spent) {
						pr.anchoredPosition = Vector2.LerpUnclamped (Vector2.zero, to, -delta);
					}, Tweens.Tween.CreateCompleteToggleActive (pr.gameObject, false));
				}
				page.anchoredPosition = to;
				Tweens.TweenManager.AddTween (page.gameObject, "translate", true, false, PrettyMenu.navigateDuration, PrettyMenu.navigateEasing, Tweens.Tween.CreateStepTranslate (page, to, Vector2.zero));
				page.gameObject.SetActive (true);
				break;
			default:
				// Without a known transition, the switch is instant.
				if (pr != null) pr.gameObject.SetActive (false);
				page.anchoredPosition = Vector2.zero;
				page.gameObject.SetActive (true);
				break;
			}

			ms.OnFocus (page.name);

			activePage = index;
		}
	}
}
