/*
 * Shows the travel menu as a slider of environment cards, built on first focus and afterwards only
 * slid to the equipped environment. A language change empties the slider so the next focus
 * rebuilds it with new text. Clicking a card buys the environment if needed, equips it, swaps the
 * highlighted card and creates the environment.
 */
using BradaLix.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace BradaLix.UI.Menu {
	public sealed class MenuTravel : MenuSection {

		[SerializeField]
		private RectTransform environmentCardPrefab;

		public override void OnLanguageChange(string value) {
			var panel = GetPageLayout(pagePanel);
			if (panel.childCount > 0)
				panel.EmptyContent(0);
		}

		public override void OnFocus(string page) {
			var layout = GetPageLayout(page);

			switch (page) {
				case pagePanel:
					string equipped = Environments.instance.GetEquipped(".");
					var environments = layout as Slider;
					// Existing cards are kept; the slider just moves, with zero duration, to the
					// equipped card.
					if (environments.childCount > 0) {
						environments.SlideTo(equipped, 0f);
					} else {
						foreach (var environmentEntry in Environments.models) {
							var environment = environmentEntry.Key;
							var model = environmentEntry.Value;
							string title = Environments.GetTitle(environment);
							string description = Environments.GetDescription(environment);
							bool owned = Environments.instance.IsOwned(environment);
							bool selected = environment == equipped;
							var preview = ResourceLoader.Texture("Environments/" + environment + "-Preview");

							// Each card is named by its environment slug, which OnEnvironmentClick
							// reads and GetElement finds.
							var environmentCard = Utils.Instantiate<RectTransform>(environmentCardPrefab,
								environment, transform).GetComponent<MenuEnvironmentCard>();
							environmentCard.SetPreview(preview);
							environmentCard.SetText(title, description);
							environmentCard.SetAction(model.payment, owned, selected);
							environmentCard.AddButtonListener(OnEnvironmentClick, false);
							environments.Insert(environmentCard.rectTransform);
						}

						environments.Calculate();
						environments.ForceSlideTo(equipped);
					}
					break;
			}

			UserInterface.instance.menu.SetToolbar(Localization.Get("travel_" + page), true);
		}

		private void OnEnvironmentClick(MenuEnvironmentCard element) {
			string environment = element.name;
			string previous = Environments.instance.GetEquipped(".");
			// Clicking the equipped environment does nothing. A failed purchase returns before
			// equipping, leaving everything as it was.
			if (environment != previous) {
				if (!Environments.instance.IsOwned(environment)) {
					try {
						Environments.instance.Purchase(environment);
					} catch (Storing.Collections.InsufficientBalanceException) {
						Toast.CreateInMenu("insufficient_cash", Localization.Get("insufficient_cash"), 1f,
							Toast.dangerColor);
						element.button.GetComponent<RaisedButton>().Shake();
						return;
					}
				}
				Environments.instance.Equip(environment);
				var environments = GetPageLayout(pagePanel) as Slider;
				// The previous card returns to its plain owned state and the clicked one is marked
				// as selected.
				environments.GetElement(previous).GetComponent<MenuEnvironmentCard>().SetButton(true, false);
				element.SetButton(true, true);

				Environment.Create(environment);
			}
		}
	}
}
