/*
 * Builds the shop menu's pages the first time each is focused and keeps them in step with
 * purchases. The panel page holds a slider of machine cards, the gadget and skill pages hold
 * progress rows, and the machine-parts page holds the upgrade and feature rows of one section of
 * the machine currently shown in the slider. Two fields are shared: machine follows the slider,
 * and machineParts records which section the parts page was last built for. Clearing machineParts,
 * on slide or language change, forces a rebuild. Each click handler buys through a collection
 * singleton, redraws its row, then updates dependent cards or the equipped machine.
 */
using BradaLix.Collections;
using BradaLix.Transactions;
using Storing.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BradaLix.UI.Menu {
	public sealed class MenuShop : MenuSection {

		public const string pageGadgets = "gadgets";
		public const string pageSkills = "skills";
		public const string pageMachineParts = "machine-parts";

		[SerializeField]
		private Transform machineCardPrefab;

		private string machine;
		private string machineParts;

		/// <summary>
		/// Every panel child except the divider and the machine slider gets half the width, so a
		/// width of 1080 makes each section 540 wide.
		/// </summary>
		public override void OnResize(float width, float height) {
			var panel = GetPageLayout(pagePanel);
			float sectionWidth = width / 2f;
			foreach (RectTransform element in panel) {
				if (element.name == "Divider" || element.name == "Machines") continue;
				element.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sectionWidth);
			}
		}

		/// <summary>
		/// Buttons are relabelled from the key "shop_button_" plus the element name. The generated
		/// pages are emptied because OnFocus only builds them when they have no children, so the
		/// next focus rebuilds them with the new language's text.
		/// </summary>
		public override void OnLanguageChange(string value) {
			var panel = GetPageLayout(pagePanel);
			foreach (RectTransform element in panel) {
				var button = element.GetComponent<MenuShopButton>();
				if (button != null) {
					string label = Localization.Get("shop_button_" + element.name);
					button.SetLabel(label);
				}
			}

			var machines = panel.GetElement("Machines").GetComponent<Slider>();
			if (machines.childCount > 0)
				machines.EmptyContent(0);

			var gadgets = GetPageLayout(pageGadgets);
			if (gadgets.childCount > 0)
				gadgets.EmptyContent(0);

			var skills = GetPageLayout(pageSkills);
			if (skills.childCount > 0)
				skills.EmptyContent(0);

			// OnMachinePartsClick only rebuilds when the requested section differs from this
			// value, so null guarantees a rebuild.
			machineParts = null;
		}

		public override void OnFocus(string page) {
			var layout = GetPageLayout(page);

			switch (page) {
				case pagePanel:
					var machines = layout.GetElement("Machines").GetComponent<Slider>();
					// Cards already exist; stats and buttons are kept current by the click
					// handlers instead.
					if (machines.childCount > 0)
						break;

					foreach (var machineEntry in Machines.models) {
						var slug = machineEntry.Key;
						var model = machineEntry.Value;
						var preview = ResourceLoader.Texture("Machines/" + slug + "-Preview");
						string title = Machines.GetTitle(slug);
						float power = GetMachinePower(slug);
						float drilling = GetMachineDrilling(slug);
						float utility = GetMachineUtility(slug);
						var owned = Machines.instance.IsOwned(slug);
						var equipped = Machines.instance.IsEquipped(slug);

						// The card is named by the machine slug, which later lets OnMachineClick
						// and GetElement identify it.
						var machineCard = Utils.Instantiate<Transform>(machineCardPrefab, slug, transform)
							.GetComponent<MenuMachineCard>();
						machineCard.SetPreview(preview);
						machineCard.SetTitle(title);
						machineCard.SetPowerDetail(power);
						machineCard.SetDrillingDetail(drilling);
						machineCard.SetUtilityDetail(utility);
						machineCard.SetAction(model.payment, owned, equipped);
						machineCard.AddButtonListener(OnMachineClick, false);
						machines.Insert(machineCard.rectTransform);
					}

					// Layout is calculated once, after every card is inserted, and only then can
					// the slider jump to the equipped machine's card.
					machines.Calculate();
					machines.ForceSlideTo(Machine.equipped.slug);

					break;
				case pageGadgets:
					if (layout.childCount > 0) {
						// Update the progress values without animating when the
						// content has already been created.
						foreach (RectTransform element in layout) {
							var slug = element.name;
							int balance = Collections.Gadgets.instance.GetBalance(slug);
							var progress = element.GetComponent<MenuProgress>();
							UpdateGadget(progress, balance, false);
						}
						break;
					}

					// Each row is named by its gadget slug, which OnGadgetClick and
					// OnSkillIncrease use to find the gadget again.
					foreach (var gadgetEntry in Gadgets.models) {
						var gadget = gadgetEntry.Key;
						var model = gadgetEntry.Value;
						int balance = Collections.Gadgets.instance.GetBalance(gadget);
						var icon = ResourceLoader.Sprite("Gadgets/" + gadget);
						string title = Gadgets.GetTitle(gadget);
						string description = Gadgets.GetDescription(gadget);

						var progress = menu.CreateProgress(gadget);
						progress.SetMargins(0, 0, 21f);
						if (gadget == "mine")
							progress.SetBadge("new", 56f);
						progress.SetText(title, description);
						progress.SetIcon(icon, 40f, -1f);
						progress.SetPayment(model.payment, string.Empty);
						progress.AddButtonListener(OnGadgetClick, false);

						UpdateGadget(progress, balance, false);
						layout.Insert(progress.rectTransform);
					}

					layout.Calculate();

					break;
				case pageSkills:
					// Skill rows are built once; later level changes are drawn by OnSkillClick.
					if (layout.childCount > 0) {
						break;
					}

					foreach (var skillEntry in Skills.models) {
						var skill = skillEntry.Key;
						int level = Collections.Skills.instance.GetLevelOfGroup(skill);
						var progress = menu.CreateProgress(skill);
						progress.SetMargins(0, 0, 21f);
						progress.AddButtonListener(OnSkillClick, false);

						UpdateSkill(progress, level, false);
						layout.Insert(progress.rectTransform);
					}

					layout.Calculate();

					break;
			}

			// On the parts page the title comes from the section being shown rather than the page
			// name, so section "engine" gives the key "shop_engine".
			string titleKey = page == pageMachineParts ? machineParts : page;
			UserInterface.instance.menu.SetToolbar(Localization.Get("shop_" + titleKey), true);
		}

		// Menu

		public void OnGadgetsClick() {
			GoToPage(pageGadgets, "right");
		}

		public void OnSkillsClick() {
			GoToPage(pageSkills, "right");
		}

		public void OnMachinePartsClick(string section) {
			// Parts can only be browsed for an owned machine; otherwise a toast names the machine
			// and nothing opens.
			if (!Machines.instance.IsOwned(machine)) {
				string machineName = Machines.GetTitle(machine);
				string message = string.Format(Localization.Get("machine_before_upgrade"), machineName);
				Toast.CreateInMenu("machine_before_upgrade", message, 1f);
				return;
			} else if (section == "boosts") {
				Toast.CreateInMenu("coming_soon", Localization.Get("coming_soon"), 1f,
					Toast.infoColor);
				return;
			}

			// A repeated click on the same section reuses the rows already built and only
			// navigates.
			if (section != machineParts) {
				var layout = GetPageLayout(pageMachineParts);
				if (layout.childCount > 0)
					layout.EmptyContent(0);

				foreach (var upgradeEntry in Machines.models[machine].upgrades) {
					string upgradeSlug = upgradeEntry.Key;
					// Keeps only slugs starting with the section and an underscore, so section
					// "engine" keeps "engine_fly" and "engine_tracks" but drops "drill_speed".
					if (upgradeSlug.IndexOf(section + "_") != 0)
						continue;
					// The row name joins machine and upgrade with an underscore; Machines.Parse
					// splits it back apart in the click and update handlers.
					var progress = menu.CreateProgress(machine + "_" + upgradeSlug);
					int level = MachineUpgrades.instance.GetLevelOfGroup(machine + "_" + upgradeSlug);
					progress.SetMargins(0, 0, 21f);
					progress.AddButtonListener(OnMachineUpgradeClick, false);
					UpdateMachineUpgrade(progress, level, false);
					layout.Insert(progress.rectTransform);
				}

				foreach (var featureEntry in Machines.models[machine].features) {
					string featureSlug = featureEntry.Key;
					if (featureSlug.IndexOf(section + "_") != 0)
						continue;
					var feature = featureEntry.Value;
					var progress = menu.CreateProgress(machine + "_" + featureSlug);
					string title = Machines.GetFeatureTitle(machine, featureSlug);
					string description = Machines.GetFeatureDescription(machine, featureSlug);
					bool equipped = MachineFeatures.instance.IsEquipped(machine + "_" + featureSlug);
					progress.SetMargins(0, 0, 21f);
					progress.SetText(title, description);
					progress.SetPayment(feature.payment, string.Empty);
					progress.AddButtonListener(OnMachineFeatureClick, false);
					UpdateMachineFeature(progress, equipped, false);
					layout.Insert(progress.rectTransform);
				}

				layout.Calculate();
				// Recorded only after the rows are built, so the next click on the same section
				// skips the rebuild.
				machineParts = section;
			}

			GoToPage(pageMachineParts, "right");
		}

		// Unity Events

		private void Start() {
			// machine starts as the equipped machine. Each slide then changes it and clears
			// machineParts, so the parts page is rebuilt for the newly shown machine.
			var machineCards = GetPageLayout(pagePanel);
			var machines = machineCards.GetElement("Machines").GetComponent<Slider>();
			machine = Machine.equipped.slug;
			machines.OnSlide += (int index, string slug) => {
				machine = slug;
				machineParts = null;
			};
		}

		// Collections

		private void OnGadgetClick(MenuProgress element) {
			// The pre-increment tests whether one more fits. With capacity 3, a balance of 2
			// becomes 3 and buys, while a balance of 3 becomes 4 and the click does nothing.
			string gadget = element.name;
			int capacity = Human.gadgetsCapacity;
			int balance = Collections.Gadgets.instance.GetBalance(gadget);
			if (++balance <= capacity) {
				try {
					Collections.Gadgets.instance.Purchase(gadget);
					// Runs only if Purchase did not throw, so the bar never shows a gadget that
					// was not bought.
					UpdateGadget(element, balance, true);
				} catch (InsufficientBalanceException) {
					Toast.CreateInMenu("insufficient_cash", Localization.Get("insufficient_cash"), 1f,
						Toast.dangerColor);
					element.button.GetComponent<RaisedButton>().Shake();
				}
			}
		}

		private void OnSkillClick(MenuProgress element) {
			string skill = element.name;
			// The level array's length is the top level. The stored level is the count already
			// bought, so the pre-incremented value is the level being bought.
			var levels = Skills.models[skill];
			int level = Collections.Skills.instance.GetLevelOfGroup(skill);
			if (++level <= levels.Length) {
				try {
					Collections.Skills.instance.Purchase(skill, level);
					// The new level is stored only after Purchase succeeds; a thrown
					// InsufficientBalanceException skips it and the redraw.
					Collections.Skills.instance.SetLevelOfGroup(skill, level);
					UpdateSkill(element, level, true);
					OnSkillIncrease(skill);
				} catch (InsufficientBalanceException) {
					Toast.CreateInMenu("insufficient_cash", Localization.Get("insufficient_cash"), 1f,
						Toast.dangerColor);
					element.button.GetComponent<RaisedButton>().Shake();
				}
			}
		}

		private void OnSkillIncrease(string slug) {
			switch (slug) {
				// When gadget capacity rises, any gadget rows already built are redrawn so their
				// bars and maximum labels use the new capacity.
				case "gadgets_capacity":
					var gadgetElements = GetPageLayout(pageGadgets);
					if (gadgetElements.childCount > 0) {
						foreach (var gadgetEntry in Gadgets.models) {
							string gadget = gadgetEntry.Key;
							int balance = Collections.Gadgets.instance.GetBalance(gadget);
							var progress = gadgetElements.GetElement(gadget).GetComponent<MenuProgress>();
							UpdateGadget(progress, balance, true);
						}
					}
					break;
			}
		}

		private void OnMachineClick(MenuMachineCard element) {
			string machine = element.name;
			string previous = Machines.instance.GetEquipped(".");
			// Clicking the card of the already equipped machine does nothing.
			if (machine != previous) {
				if (!Machines.instance.IsOwned(machine)) {
					try {
						Machines.instance.Purchase(machine);
					} catch (InsufficientBalanceException) {
						Toast.CreateInMenu("insufficient_cash", Localization.Get("insufficient_cash"), 1f,
							Toast.dangerColor);
						element.button.GetComponent<RaisedButton>().Shake();
						// Returning here leaves the previous machine equipped and its card
						// unchanged.
						return;
					}
				}

				Machines.instance.Equip(machine);
				var panel = GetPageContent(pagePanel);
				var machines = panel.Find("Machines").GetComponent<Slider>();
				// The previous card is switched back to its plain owned state before the clicked
				// card is marked as equipped.
				machines.GetElement(previous).GetComponent<MenuMachineCard>().SetButton(true, false);
				element.SetButton(true, true);

				// The machine is created only after equipping, so the new machine picks up the new
				// equipped state.
				Machine.Create(machine);
			}
		}

		private void OnMachineUpgradeClick(MenuProgress element) {
			string machineAndUpgrade = element.name;
			string machine, upgradeSlug;
			Machines.Parse(machineAndUpgrade, out machine, out upgradeSlug);
			var levels = Machines.models[machine].upgrades[upgradeSlug];
			int level = MachineUpgrades.instance.GetLevelOfGroup(machineAndUpgrade);
			// As with skills, the stored level counts bought levels, and the pre-incremented value
			// is the one being bought, up to the array length.
			if (++level <= levels.Length) {
				try {
					MachineUpgrades.instance.Purchase(machine, upgradeSlug, level);
					MachineUpgrades.instance.SetLevelOfGroup(machineAndUpgrade, level);
					UpdateMachineUpgrade(element, level, true);
					OnMachineUpgradeIncrease(machine, upgradeSlug);
				} catch (InsufficientBalanceException) {
					Toast.CreateInMenu("insufficient_cash", Localization.Get("insufficient_cash"), 1f,
						Toast.dangerColor);
					element.button.GetComponent<RaisedButton>().Shake();
				}
			}
		}

		private void OnMachineUpgradeIncrease(string machine, string slug) {
			// The live machine only re-applies the upgrade when the upgraded machine is the one
			// equipped.
			if (machine == Machine.equipped.slug)
				Machine.equipped.RefreshUpgrade(slug);

			// Only the card statistic built from the upgraded parameter is recomputed.
			switch (slug) {
				case "engine_fly":
				case "engine_tracks":
					var slider = GetPageLayout(pagePanel).GetElement("Machines").GetComponent<Slider>();
					var card = slider.GetElement(machine).GetComponent<MenuMachineCard>();
					float power = GetMachinePower(machine);
					card.SetPowerDetail(power);
					break;
				case "drill_speed":
					slider = GetPageLayout(pagePanel).GetElement("Machines").GetComponent<Slider>();
					card = slider.GetElement(machine).GetComponent<MenuMachineCard>();
					float drilling = GetMachineDrilling(machine);
					card.SetDrillingDetail(drilling);
					break;
				case "fuel_capacity":
				case "cargo_capacity":
					slider = GetPageLayout(pagePanel).GetElement("Machines").GetComponent<Slider>();
					card = slider.GetElement(machine).GetComponent<MenuMachineCard>();
					float utility = GetMachineUtility(machine);
					card.SetUtilityDetail(utility);
					break;
			}

			switch (slug) {
				// Capacity upgrades also refill the tank or repair the hull. The equipped machine
				// reads its own property, while another machine stores its base parameter plus the
				// upgrade bonus.
				case "fuel_capacity":
					if (machine == Machine.equipped.slug) {
						Machine.equipped.fuel = Machine.equipped.GetProperty(slug);
					} else {
						float fuel = Machines.models[machine].parameters[slug] +
							MachineUpgrades.instance.GetValue(machine, slug);
						Machines.instance.SetFuel(machine, fuel);
					}
					break;
				case "hull_resistance":
					if (machine == Machine.equipped.slug) {
						Machine.equipped.hull = Machine.equipped.GetProperty(slug);
					} else {
						float hull = Machines.models[machine].parameters[slug] +
							MachineUpgrades.instance.GetValue(machine, slug);
						Machines.instance.SetHull(machine, hull);
					}
					break;
			}
		}

		private void OnMachineFeatureClick(MenuProgress element) {
			string machineAndFeature = element.name;
			string machine, featureSlug;
			Machines.Parse(machineAndFeature, out machine, out featureSlug);
			bool equipped = MachineFeatures.instance.IsEquipped(machineAndFeature);
			// Clicking an installed feature does nothing. An owned but uninstalled feature is
			// equipped without paying again.
			if (!equipped) {
				try {
					if (!MachineFeatures.instance.IsOwned(machineAndFeature))
						MachineFeatures.instance.Purchase(machine, featureSlug);
					MachineFeatures.instance.Equip(machineAndFeature);
					UpdateMachineFeature(element, true, true);
					OnMachineFeatureEquip(machine, featureSlug);
				} catch (InsufficientBalanceException) {
					Toast.CreateInMenu("insufficient_cash", Localization.Get("insufficient_cash"), 1f,
						Toast.dangerColor);
					element.button.GetComponent<RaisedButton>().Shake();
				}
			}
		}

		private void OnMachineFeatureEquip(string machine, string slug) {
			if (machine == Machine.equipped.slug)
				Machine.equipped.RefreshFeature(slug);
		}

		// Component Updates

		private void UpdateGadget(MenuProgress element, int balance, bool animate) {
			int capacity = Human.gadgetsCapacity;
			// The maximum label appears once balance reaches capacity; the bar is filled as
			// balance out of capacity.
			if (balance >= capacity)
				element.SetLabel(Localization.Get("gadget_maximum"));
			element.SetProgressValue(balance, capacity, animate);
		}

		private void UpdateSkill(MenuProgress element, int level, bool animate) {
			string skill = element.name;
			var levels = Skills.models[skill];
			int count = levels.Length;
			// The index is clamped to the last level. With 5 levels, level 2 shows index 2's text
			// and price with progress 0.4, and level 5 shows index 4 with the maximum label and
			// progress 1.
			int offset = level >= count ? count - 1 : level;
			string title = Skills.GetTitle(skill, offset);
			string description = Skills.GetDescription(skill, offset);
			element.SetPayment(levels[offset].payment, string.Empty);
			if (level >= count)
				element.SetLabel(Localization.Get("skill_maximum"));
			float progress = (float) level / count;
			element.SetText(title, description);
			element.SetProgressValue(progress, animate);
		}

		private void UpdateMachineUpgrade(MenuProgress element, int level, bool animate) {
			string machine;
			string upgrade;
			Machines.Parse(element.name, out machine, out upgrade);
			var levels = Machines.models[machine].upgrades[upgrade];
			int count = levels.Length;
			// Uses the same clamping and progress arithmetic as UpdateSkill, applied to the
			// machine's upgrade levels.
			int offset = level >= count ? count - 1 : level;
			string title = Machines.GetUpgradeTitle(machine, upgrade, offset);
			string description = Machines.GetUpgradeDescription(machine, upgrade, offset);
			element.SetPayment(levels[offset].payment, string.Empty);
			if (level >= count)
				element.SetLabel(Localization.Get("machine_upgrade_maximum"));
			float progress = (float) level / count;
			element.SetText(title, description);
			element.SetProgressValue(progress, animate);
		}

		private void UpdateMachineFeature(MenuProgress element, bool equipped, bool animate) {
			if (equipped)
				element.SetLabel(Localization.Get("machine_feature_installed"));
			element.SetProgressValue(equipped, animate);
		}

		// Helpers

		private float GetMachineProperty(string slug, string upgrade) {
			// Returns the model's base parameter plus the bonus from the upgrades bought for that
			// machine.
			return Machines.models[slug].parameters[upgrade] +
				MachineUpgrades.instance.GetValue(slug, upgrade);
		}

		private float GetMachinePower(string slug) {
			return GetMachineProperty(slug, "engine_fly") +
				GetMachineProperty(slug, "engine_tracks");
		}

		private float GetMachineDrilling(string slug) {
			// Uses the inverse, so a drill_speed value of 0.5 gives a drilling score of 2.
			return 1f / GetMachineProperty(slug, "drill_speed");
		}

		private float GetMachineUtility(string slug) {
			// Cargo plus fuel capacity is divided by consumption, so (100 + 50) / 3 gives 50.
			return (
				GetMachineProperty(slug, "cargo_capacity") +
				GetMachineProperty(slug, "fuel_capacity")
			) / Machines.models[slug].consumption;
		}
	}
}
