/*
 * Drives the booted game scene through its menus by clicking UI paths, pressing Escape and
 * steering the machine into highland buildings. It then reads back which section and page are
 * active, which elements a layout holds and where a slider has stopped. Every test starts with
 * Boot, which points the game at a new temporary data folder, runs 400 frames and can add coins,
 * so stored purchases from one test do not carry into the next. Step and Escape run 30 frames
 * after each input so that openings, closings and slides have settled before the next assertion.
 * Shown, Names and Showing read the live Transform hierarchy and turn it into strings that can be
 * compared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BradaLix;
using BradaLix.Collections;
using BradaLix.MachineParts;
using BradaLix.UI;
using BradaLix.UI.Menu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Start.Scene;

// The menus: each section from its button, its lists, the wiki slider, a refused purchase.
public class MenuTests
{
	/// <summary>
	/// Prefix of every section path under the UI root. A page path is section/page, such as
	/// settings/wiki.
	/// </summary>
	const string Sections = "Menu/Sections/";

	static void Boot(long coins = 0)
	{
		Start.Scene.Boot(Directory.CreateTempSubdirectory("menu").FullName, Path.Combine(AppContext.BaseDirectory, "Resources"));
		Frames(400);
		// The coins are added to the balance a new player is seeded with. With the default 0, the
		// refused purchase test still sees the 100 coins that StoringTests checks as the seed.
		Currencies.instance.Give("coin", coins);
	}

	static void Step(Action action) { action(); Frames(30); }

	// "section/page" on screen, or null when the menu is closed.
	static string Shown()
	{
		if (!ui.menu.isOpened) return null;
		// Single throws when no section or more than one section is active, so a menu that shows
		// two sections at once also fails the test.
		var section = ui.transform.Find("Menu/Sections").Cast<Transform>().Single(t => t.gameObject.activeSelf);
		return section.name + "/" + section.Cast<Transform>().Single(t => t.gameObject.activeSelf).name;
	}

	/// <summary>
	/// A layout enumerates its elements in display order, so Names keeps that order for comparisons
	/// with the catalogues' key order.
	/// </summary>
	static string[] Names(string layout) => Names(Find<MenuLayout>(Sections + layout));
	static string[] Names(MenuLayout layout) { var names = new List<string>(); foreach (var e in layout) names.Add(e.name); return names.ToArray(); }

	// The element a slider shows.
	static string Showing(string slider)
	{
		var s = Find<Slider>(Sections + slider);
		// The page index is the content's leftward offset divided by the page width, then rounded.
		// For example, content at x = -1280 with Window.width 640 gives page 2. Rounding tolerates
		// a slide that has not fully settled.
		return s.GetElementAt(Mathf.RoundToInt(-s.content.anchoredPosition.x / Window.width)).name;
	}

	// The machine taps the joystick at the building of the highlands.
	static void EnterBuilding(string building)
	{
		// Puts the equipped machine at the building's x, at the height Collisions.GetY returns for
		// -1. Two frames pass before the joystick handle is tapped, so the machine's new position
		// is in effect when the tap arrives.
		Machine.equipped.transform.position = new Vector3(Environments.models["highlands"].buildings[building].position.x, Collisions.GetY(-1), 0f);
		Frames(2);
		Press("Steering/joystick/Handle");
		Release("Steering/joystick/Handle");
		Frames(30);
	}

	/// <summary>
	/// Checks activeSelf only, so a child counts as shown even when one of its parents is inactive.
	/// </summary>
	static bool Active(string path) => ui.transform.Find(path).gameObject.activeSelf;

	/// <summary>
	/// The key is held for exactly one frame, so each call makes a single press.
	/// </summary>
	static void Escape() { Input.SetKey(KeyCode.Escape, true); Frames(1); Input.SetKey(KeyCode.Escape, false); Frames(30); }

	[Fact]
	public void EachSectionOpensOnItsPanelAndEscapeGoesBackThenCloses()
	{
		// 250000 coins leave every price affordable, so no refusal toast interferes with the
		// navigation being checked.
		Boot(250000);
		Step(() => Click("Indicators/Settings"));
		Assert.Equal("settings/panel", Shown());
		Assert.True(Active("Menu/Toolbar/Balances"));
		Step(() => Click(Sections + "settings/panel/Layout/Content/Wiki"));
		Assert.Equal("settings/wiki", Shown());
		Step(() => Click("Menu/Toolbar/Back"));
		Assert.Equal("settings/panel", Shown());
		Step(() => Click("Menu/Toolbar/Back"));
		Assert.Null(Shown());
		Step(() => Click("Indicators/Inventory"));
		Assert.Equal("inventory/panel", Shown());
		Step(() => Click("Menu/Toolbar/Earnings"));
		Assert.Equal("earnings/panel", Shown());
		var packs = Packs.models.Keys.Select(k => "Pack-" + k);
		var rewards = Rewards.models.Keys.Select(k => "Reward-" + k);
		// The earnings page lists every pack, then one Divider, then every reward, each in its
		// catalogue's key order.
		Assert.Equal(packs.Append("Divider").Concat(rewards), Names("earnings/panel/Layout"));
		Escape();
		Assert.Null(Shown());
		// The Store indicator opens the same earnings panel that the toolbar's Earnings button
		// opens.
		Step(() => Click("Indicators/Store"));
		Assert.Equal("earnings/panel", Shown());
		// The first Escape closes the earnings page, as it did above. The second Escape, pressed
		// with the menu closed, opens the quit panel.
		Escape();
		Escape();
		Assert.Equal("quit/panel", Shown());
		// The balances on the toolbar are hidden while the quit panel shows.
		Assert.False(Active("Menu/Toolbar/Balances"));
		Escape();
		Assert.Null(Shown());
		EnterBuilding("shop");
		Assert.Equal("shop/panel", Shown());
		Escape();
		EnterBuilding("zeppelin");
		Assert.Equal("travel/panel", Shown());
		// The travel list holds one element per environment, in the catalogue's key order.
		Assert.Equal(Environments.models.Keys, Names("travel/panel/Layout"));
		// Travelling on, the world left behind shows its button again.
		Step(() => Click(Sections + "travel/panel/Layout/Content/Tile-lowlands/lowlands/Button"));
		Assert.True(Active(Sections + "travel/panel/Layout/Content/Tile-highlands/highlands/Button") && !Active(Sections + "travel/panel/Layout/Content/Tile-lowlands/lowlands/Button"));
		Escape();
		Assert.Null(Shown());
	}

	[Fact]
	public void ShopListsMachinesEquippedFirstGadgetsSkillsAndAPartsUpgradesAndFeatures()
	{
		Boot(500000);
		// Buying, equipping and creating the nematode makes it the equipped machine before the
		// shop is entered, so the slider should open on it.
		Machines.instance.Purchase("nematode");
		Machines.instance.Equip("nematode");
		Machine.Create("nematode");
		Frames(30);
		EnterBuilding("shop");
		// All machines are listed in catalogue order, yet the slider starts on the equipped one
		// rather than on the first.
		Assert.Equal(Machines.models.Keys, Names("shop/panel/Layout/Content/Machines"));
		Assert.Equal("nematode", Showing("shop/panel/Layout/Content/Machines"));
		Step(() => Click(Sections + "shop/panel/Layout/Content/gadgets/Button"));
		Assert.Equal("shop/gadgets", Shown());
		Assert.Equal(Gadgets.models.Keys, Names("shop/gadgets/Layout"));
		foreach (var gadget in Gadgets.models)
			Assert.Equal(gadget.Value.payment.text, Find<Text>(Sections + "shop/gadgets/Layout/Content/" + gadget.Key + "/Label/Text").text);
		Step(() => Click("Menu/Toolbar/Back"));
		Step(() => Click(Sections + "shop/panel/Layout/Content/skills/Button"));
		Assert.Equal(Skills.models.Keys, Names("shop/skills/Layout"));
		Step(() => Click("Menu/Toolbar/Back"));
		Step(() => Click(Sections + "shop/panel/Layout/Content/cargo/Button"));
		Assert.Equal("shop/machine-parts", Shown());
		// The cargo button opens the parts page, listing only the equipped nematode's cargo parts.
		Assert.Equal(new[] { "nematode_cargo_capacity", "nematode_cargo_doubler", "nematode_cargo_sell_earth" }, Names("shop/machine-parts/Layout"));
		// Back on rhinarium, the machine left behind shows its button again.
		const string cards = Sections + "shop/panel/Layout/Content/Machines/Content/";
		Step(() => Click("Menu/Toolbar/Back"));
		Step(() => Click(cards + "Tile-rhinarium/rhinarium/Button"));
		Assert.True(Active(cards + "Tile-nematode/nematode/Button") && !Active(cards + "Tile-rhinarium/rhinarium/Button"));
	}

	[Fact]
	public void PurchaseWithoutCoinsToastsAndShakesTheButton()
	{
		Boot();
		EnterBuilding("shop");
		Step(() => Click(Sections + "shop/panel/Layout/Content/gadgets/Button"));
		var button = (RectTransform) Find<Button>(Sections + "shop/gadgets/Layout/Content/c4/Button").transform;
		Vector2 rest = button.anchoredPosition;
		Click(Sections + "shop/gadgets/Layout/Content/c4/Button");
		// Six frames is shorter than a Step, so the check lands while the button is still shaking.
		Frames(6);
		Assert.NotEqual(rest, button.anchoredPosition);
		Assert.NotNull(ui.menu.toasts.Find("insufficient_cash"));
		// A second refusal mid-shake still comes to rest where the button was.
		Step(() => Click(Sections + "shop/gadgets/Layout/Content/c4/Button"));
		Assert.Equal(rest, button.anchoredPosition);
		// After both refusals the coins stay at the seeded 100 and no c4 has been added.
		Assert.Equal((100L, 0), (Currencies.instance.GetBalance("coin"), Gadgets.instance.GetBalance("c4")));
	}

	[Fact]
	public void InventoryListsOnlyOwnedGadgetsAndItsCargoPageTheCargo()
	{
		Boot();
		Gadgets.instance.Give("c4", 2);
		Gadgets.instance.Give("mine", 1);
		Machine.equipped.cargo.Add("earth_16");
		Machine.equipped.cargo.Add("earth_16");
		Machine.equipped.cargo.Add("earth_17");
		Step(() => Click("Indicators/Inventory"));
		var owned = Gadgets.models.Keys.Where(g => g == "c4" || g == "mine");
		// Owned gadgets appear after MyCargo and the Divider, in the catalogue's order. Gadgets
		// not owned are left out.
		Assert.Equal(new[] { "MyCargo", "Divider" }.Concat(owned), Names("inventory/panel/Layout"));
		Step(() => Click(Sections + "inventory/panel/Layout/Content/MyCargo"));
		Assert.Equal("inventory/cargo", Shown());
		// The two earth_16 additions give one element, so names are sorted before comparing and
		// the count shows in the title instead.
		Assert.Equal(new[] { "earth_16", "earth_17" }, Names("inventory/cargo/Layout").OrderBy(s => s));
		Assert.EndsWith(" x 2", Find<Text>(Sections + "inventory/cargo/Layout/Content/earth_16/Title").text);
	}

	[Fact]
	public void TurnedScreenPlacesTheSliderPagesAgain()
	{
		Boot();
		EnterBuilding("zeppelin");
		(Screen.width, Screen.height) = (1920, 1080);
		Frames(2);
		var pages = Find<Slider>(Sections + "travel/panel/Layout").content;
		// After the screen turns to 1920 by 1080 and two frames pass, the window width reads 640,
		// and the slider must lay page i at i times that width: 0, 640, 1280 and so on.
		Assert.Equal(640f, Window.width);
		for (int i = 0; i < pages.childCount; i++)
			Assert.Equal(i * 640f, ((RectTransform) pages.GetChild(i)).anchoredPosition.x);
	}

	[Fact]
	public void SettingsWikiSlidesBetweenMineralsArtifactsAndDangers()
	{
		Boot();
		Step(() => Click("Indicators/Settings"));
		Step(() => Click(Sections + "settings/panel/Layout/Content/Wiki"));
		const string dictionary = "settings/wiki/Layout/Content/Dictionary", papers = "settings/wiki/Layout/Content/Papers";
		var earth = Tiles.models["earth"];
		// The wiki's three sections are shown in this order, each listing the earth tile's keys of
		// its kind.
		var sections = new IEnumerable<int>[] { earth.minerals.Keys, earth.artifacts.Keys, earth.dangers.Keys };
		for (int i = 0; i < 3; i++)
		{
			// A drag of 0.6 of the window width in screen units (width times density), pointing
			// left, moves the slider on by one section.
			if (i > 0) Step(() => Drag(dictionary, -Window.width * Window.density * 0.6f));
			Assert.Equal("Section-" + i, Showing(dictionary));
			Assert.Equal(sections[i].Select(s => s.ToString()), Names(papers));
		}
	}
}
