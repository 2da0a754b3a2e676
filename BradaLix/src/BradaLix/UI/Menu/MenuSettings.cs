/*
 * Runs a settings menu section with four pages: a main panel of toggles and links, a language
 * list, a steering slider and a wiki of tile cards. OnFocus fills each sub-page on its first visit
 * only, and checks whether its layout already has children to decide. OnLanguageChange relabels
 * the panel and any existing steering cards in place. It empties the wiki sliders so their texts
 * are rebuilt in the new language. Picking a language or steering moves the checked mark from the
 * old element to the new one, stores the choice and closes the page. The wiki section slider's
 * OnSlide event rebuilds the card list for the chosen category.
 */
using BradaLix.Collections;
using BradaLix.Social;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BradaLix.UI.Menu
{
	public sealed class MenuSettings : MenuSection
	{
		public const string pageLanguages = "languages";
		public const string pageSteerings = "steerings";
		public const string pageWiki      = "wiki";

		[SerializeField]
		private RectTransform languageButtonPrefab;

		[SerializeField]
		private RectTransform wikiSectionPrefab;

		[SerializeField]
		private RectTransform wikiCardPrefab;

		/// <summary>
		/// Number of wiki categories; it must match the cases 0 to 2 in OnWikiSectionsSlide and the
		/// "settings_wiki_i" text keys.
		/// </summary>
		static readonly int wikiSections = 3;

		/// <summary>
		/// Counts clicks on the sound toggle; at seven it may trigger a reset and then starts over
		/// from zero.
		/// </summary>
		int clicksToReset = 0;
		/// <summary>
		/// Keeps OnWikiSectionsSlide from being subscribed again when the sections are rebuilt
		/// after a language change, which would rebuild the lists twice per slide.
		/// </summary>
		bool wikiSectionsAddedEvents = false;

		public override void OnLanguageChange(string value)
		{
			MenuLayout panelLayout = GetPageLayout(MenuSection.pagePanel);
			RectTransform panel = panelLayout.content;
			panel.Find("Sounds").GetComponent<MenuCheckbox>().SetText(Localization.Get("settings_mute_title"), Localization.Get("settings_mute_description"));
			panel.Find("Invert-Axis").GetComponent<MenuCheckbox>().SetText(Localization.Get("settings_invert_title"), Localization.Get("settings_invert_description"));
			panel.Find("Language").GetComponent<MenuButton>().SetTitle(Localization.Get("settings_language"));
			panel.Find("Steering").GetComponent<MenuButton>().SetTitle(Localization.Get("settings_steering"));
			panel.Find("Tutorial").GetComponent<MenuButton>().SetTitle(Localization.Get("settings_tutorial"));
			panel.Find("Wiki").GetComponent<MenuButton>().SetTitle(Localization.Get("settings_wiki"));
			panel.Find("Rate").GetComponent<MenuButton>().SetTitle(Localization.Get("settings_rate"));
			panel.Find("Privacy-Policy").GetComponent<MenuButton>().SetTitle(Localization.Get("settings_privacy_policy"));
			panel.Find("Facebook-Login").GetComponent<MenuButton>().SetTitle(Localization.Get("settings_facebook_login"));
			panel.Find("Facebook-Logout").GetComponent<MenuButton>().SetTitle(Localization.Get("settings_facebook_logout"));
			panelLayout.Calculate();

			string steering = Human.steering;
			MenuLayout pageSteeringsLayout = GetPageLayout(MenuSettings.pageSteerings);
			// Steering cards are only localized here once the steering page has been built; before
			// that, OnFocus sets their texts when it builds them.
			if (pageSteeringsLayout.childCount > 0)
			{
				foreach (RectTransform card in pageSteeringsLayout)
				{
					string cardName = card.name;
					string title = Localization.Get("steering_" + cardName + "_title");
					string movingHint = Localization.Get("steering_" + cardName + "_moving");
					string drillingHint = Localization.Get("steering_" + cardName + "_drilling");
					string buildingHint = Localization.Get("steering_" + cardName + "_building");
					MenuSteeringCard steeringCard = card.GetComponent<MenuSteeringCard>();
					steeringCard.SetTitle(title);
					steeringCard.SetHints(movingHint, drillingHint, buildingHint);
					// Card names are steering keys, so only the card matching the stored steering
					// is marked as selected.
					steeringCard.SetButton(cardName == steering);
				}
			}

			RectTransform pageWikiContent = GetPageContent(MenuSettings.pageWiki);
			// workaround to update wiki sections and lists
			Slider sections = pageWikiContent.Find("Dictionary").GetComponent<Slider>();
			if (sections.childCount > 0)
			{
				sections.EmptyContent();
				sections.Reset();

				// The lists are only filled from the sections' slide event, so they are emptied
				// together with the sections.
				Slider lists = pageWikiContent.Find("Papers").GetComponent<Slider>();
				if (lists.childCount > 0)
				{
					lists.EmptyContent();
					lists.Reset();
				}
			}
		}

		public override void OnFocus(string page)
		{
			MenuLayout layout = GetPageLayout(page);
			switch (page)
			{
			case MenuSection.pagePanel:
				RectTransform panel = layout.content;
				panel.Find("Sounds").GetComponent<MenuCheckbox>().SetText(Localization.Get("settings_mute_title"), Localization.Get("settings_mute_description"));
				panel.Find("Invert-Axis").GetComponent<MenuCheckbox>().SetText(Localization.Get("settings_invert_title"), Localization.Get("settings_invert_description"));
				layout.Calculate();
				break;
			case MenuSettings.pageLanguages:
				VBox vbox = layout as VBox;
				// The buttons are created once; a non-empty VBox means the page was already built.
				if (vbox.childCount > 0)
					break;

				foreach (var pair in Localization.languages)
				{
					string key = pair.Key;
					Localization.Language lang = pair.Value;
					// Each button is named by its language key, which OnLanguageSelect compares
					// and GetElement looks up.
					MenuLanguageButton button = Utils.Instantiate<RectTransform>(languageButtonPrefab, key, this.transform).GetComponent<MenuLanguageButton>();
					button.SetText(lang.name, lang.greeting);
					button.SetButton(key == Localization.language);
					button.AddButtonListener(OnLanguageSelect);
					vbox.Insert(button.rectTransform, -1, false);
				}

				GridLayoutGroup group = vbox.content.GetComponent<GridLayoutGroup>();
				// Two columns, each half the window width minus a 24 margin. A 400 window gives
				// 176-wide cells; a 600 window gives 276, so the cell is capped at 240 and the
				// horizontal spacing becomes 52. Five languages give ceil(2.5) = 3 rows, so the
				// height is 3 * 80 + 16 = 256.
				float cellWidth = Window.width / 2f - 24f;
				if (cellWidth > 240)
				{
					group.spacing = new Vector2(cellWidth - 224, group.spacing.y);
					cellWidth = 240;
				}
				group.cellSize = new Vector2(cellWidth, 64);
				vbox.SetContentHeight(Mathf.Ceil(Localization.languages.Count / 2f) * 80 + 16);
				// The prefab reference is cleared after this one-time build, and the childCount
				// guard above keeps this case from reaching it again.
				this.languageButtonPrefab = null;
				break;
			case MenuSettings.pageSteerings:
				string steering = Human.steering;
				Slider slider = layout as Slider;
				if (layout.childCount > 0)
					break;

				// The steering cards already sit in the page, where they are found by model key.
				// This pass localizes them, wires their listeners and inserts them into the
				// slider.
				RectTransform pageSteeringsContent = GetPage(page);
				foreach (string key in Steering.models)
				{
					string title = Localization.Get("steering_" + key + "_title");
					string movingHint = Localization.Get("steering_" + key + "_moving");
					string drillingHint = Localization.Get("steering_" + key + "_drilling");
					string buildingHint = Localization.Get("steering_" + key + "_building");
					bool buttonOn = key == steering;
					MenuSteeringCard card = pageSteeringsContent.Find(key).GetComponent<MenuSteeringCard>();
					card.SetTitle(title);
					card.SetHints(movingHint, drillingHint, buildingHint);
					card.SetButton(buttonOn);
					card.AddButtonListener(OnSteeringSelect);
					slider.Insert(card.rectTransform, -1, false);
				}
				layout.Calculate();
				// The slider jumps to the active steering only after Calculate has laid out the
				// card positions.
				slider.ForceSlideTo(steering);
				break;
			case MenuSettings.pageWiki:
				RectTransform pageWikiContent = GetPageContent(page);
				Slider sections = pageWikiContent.Find("Dictionary").GetComponent<Slider>();
				if (sections.childCount > 0)
					break;

				for (int i = 0; i < wikiSections; i++)
				{
					// Section headers are named "Section-0", "Section-1" and so on, and take their
					// text from "settings_wiki_" plus the index.
					RectTransform cell = Utils.Instantiate<RectTransform>(wikiSectionPrefab, "Section-" + i, this.transform);
					cell.GetComponent<Text>().text = Localization.Get("settings_wiki_" + i);
					sections.Insert(cell, -1, false);
				}
				if (!wikiSectionsAddedEvents)
				{
					sections.OnSlide += OnWikiSectionsSlide;
					wikiSectionsAddedEvents = true;
				}
				sections.Calculate();
				break;
			}
			// The toolbar title key is "settings_" plus the page name, for example
			// "settings_wiki".
			UserInterface.instance.menu.SetToolbar(Localization.Get("settings_" + page), true);
		}

		public void OnSoundsClick()
		{
			// Human.sounds true means sound is on. Brain.muted takes the old value, so turning
			// sound off from true sets muted to true.
			bool sounds = Human.sounds;
			Human.sounds = ! sounds;
			Brain.muted = sounds;
			// On the seventh click the equipped machine is reset only while the "cheat_reset" flag
			// is unset. The flag is set first, so later rounds of seven skip the reset while it
			// stays set.
			if (++ clicksToReset >= 7)
			{
				if (! KeyValues.GetAsBool("cheat_reset"))
				{
					KeyValues.Set("cheat_reset", true);
					Machine.equipped.Reset();
				}
				clicksToReset = 0;
			}
		}

		public void OnInvertAxisClick()
		{
			Human.invertAxis = ! Human.invertAxis;
		}

		public void OnTutorialClick()
		{
			// A negative tutorialStep starts the tutorial from step 0; otherwise the current step
			// is shown again. The menu is hidden in both cases.
			if (UserInterface.instance.tutorialStep < 0)
				UserInterface.instance.ShowTutorial(0);
			else
				UserInterface.instance.ShowTutorialStep();
			UserInterface.instance.menu.Hide();
		}

		public void OnLanguageClick()
		{
			GoToPage(MenuSettings.pageLanguages, "right");
		}

		public void OnSteeringClick()
		{
			GoToPage(MenuSettings.pageSteerings, "right");
		}

		public void OnWikiClick()
		{
			GoToPage(MenuSettings.pageWiki, "right");
		}

		public void OnRateClick()
		{
			Application.OpenURL("market://details?id=com.quarario.bradalix");
		}

		public void OnPrivacyPolicyClick()
		{
			Application.OpenURL("http://quarario.example/bradalix/uploads/Privacy-Policy.pdf");
		}

		public void OnFacebookLoginClick()
		{
			FacebookPlatform.Login();
		}

		public void OnFacebookLogoutClick()
		{
			FacebookPlatform.Logout();
		}

		public void ToggleFacebookLogin(bool active)
		{
			// Exactly one of the two login buttons is shown. Start passes the negated logged-in
			// state, so a logged-in user sees the logout button. The panel is recalculated because
			// its set of visible children changed.
			VBox panel = GetPageLayout(MenuSection.pagePanel) as VBox;
			RectTransform content = panel.content;
			content.Find("Facebook-Login").gameObject.SetActive(active);
			content.Find("Facebook-Logout").gameObject.SetActive(! active);
			panel.Calculate();
		}

		private void Start()
		{
			Transform content = GetPageContent(MenuSection.pagePanel);
			content.Find("Sounds").GetComponent<MenuCheckbox>().isChecked = Human.sounds;
			content.Find("Invert-Axis").GetComponent<MenuCheckbox>().isChecked = Human.invertAxis;
			ToggleFacebookLogin(! FacebookPlatform.isLogged);
		}

		private void OnLanguageSelect(MenuLanguageButton button)
		{
			var current = Localization.language;
			// Picking the language already in use only closes the page.
			if ( button.name == current )
			{
				this.menu.Escape();
				return;
			}

			button.SetButton(true);

			VBox pageLanguages = GetPageLayout(MenuSettings.pageLanguages) as VBox;
			// The old button is looked up by the current language key and unchecked before the
			// language switches, since buttons are named by their keys.
			RectTransform card = pageLanguages.GetElement(current);
			card.GetComponent<MenuLanguageButton>().SetButton(false);

			Localization.language = button.name;

			this.menu.Escape();
		}

		private void OnSteeringSelect(MenuSteeringCard card)
		{
			string current = Human.steering;
			if (card.name == current)
			{
				this.menu.Escape();
				return;
			}

			card.SetButton(true);

			Slider pageSteerings = GetPageLayout(MenuSettings.pageSteerings) as Slider;
			// The previously active card is found by the stored steering key, which is also its
			// name, and unchecked.
			RectTransform oldCard = pageSteerings.GetElement(current);
			oldCard.GetComponent<MenuSteeringCard>().SetButton(false);

			Human.steering = card.name;

			this.menu.Escape();
		}

		private void OnWikiSectionsSlide(int section, string name)
		{
			// The list is emptied first, so each slide shows only the cards of the newly chosen
			// section.
			Slider pageWikiLists = GetPageContent(MenuSettings.pageWiki).Find("Papers").GetComponent<Slider>();
			pageWikiLists.EmptyContent();

			// The cards come from the tile model for the nature of the currently equipped
			// environment.
			string nature = Environment.equipped.model.nature;
			int[] sorts = null;
			// The section index picks the key set: 0 is minerals, 1 is artifacts, 2 is dangers.
			// The chosen dictionary's integer keys are copied into an array.
			switch (section)
			{
			case 0:
				sorts = new int[Tiles.models[nature].minerals.Keys.Count];
				Tiles.models[nature].minerals.Keys.CopyTo(sorts, 0);
				break;
			case 1:
				sorts = new int[Tiles.models[nature].artifacts.Keys.Count];
				Tiles.models[nature].artifacts.Keys.CopyTo(sorts, 0);
				break;
			case 2:
				sorts = new int[Tiles.models[nature].dangers.Keys.Count];
				Tiles.models[nature].dangers.Keys.CopyTo(sorts, 0);
				break;
			}

			foreach (int sort in sorts)
			{
				// The kind prefix follows the same section index as the key set above.
				string resKey = string.Empty;
				switch (section)
				{
				case 0:
					resKey = "mineral";
					break;
				case 1:
					resKey = "artifact";
					break;
				case 2:
					resKey = "danger";
					break;
				}
				// Keys combine the kind, the nature and the sort, for example
				// "mineral_earth_16_title".
				string title = Localization.Get(resKey + "_" + nature + "_" + sort + "_title");
				string description = Localization.Get(resKey + "_" + nature + "_" + sort + "_description");
				Sprite icon = Tiles.GetSprite(nature, sort);

				// Each card is named by its sort.
				MenuWikiCard card = Utils.Instantiate<RectTransform>(wikiCardPrefab, sort + string.Empty, this.transform).GetComponent<MenuWikiCard>();
				card.SetIcon(icon);
				card.SetText(title, description);
				pageWikiLists.Insert(card.rectTransform, -1, false);
			}
			// The list is laid out and slid back to its first card after every rebuild.
			pageWikiLists.Calculate();
			pageWikiLists.ForceSlideTo(0);
		}
	}
}
