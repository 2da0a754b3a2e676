/*
 * Tests for spending and earning coins and diamonds, read back through the shared purse singleton.
 * Each test boots a fresh game in its own temporary data folder, resets the billing stub, and then
 * buys either directly or by clicking through the shop menu. Expected balances are the starting
 * 100 coins and 10 diamonds plus whatever the test adds.
 */
using System;
using System.IO;
using Billing;
using BradaLix;
using BradaLix.Collections;
using BradaLix.UI;
using Storing.Collections;
using Xunit;
using Environment = BradaLix.Environment;

// Paying and earning; the tile and skill catalogues.
public class TradeTests
{
	static Currencies Purse => Currencies.instance;

	// A new player (10 diamonds, 100 coins) with the given extra coins.
	static void Boot(long coins = 0)
	{
		// Runs the first 400 frames so that loading has finished before any purchase is made.
		Start.Scene.Boot(Directory.CreateTempSubdirectory("trade").FullName, Path.Combine(AppContext.BaseDirectory, "Resources"));
		Start.Scene.Frames(400);
		// Clears any product marked as paid by an earlier test, because the billing stub is
		// shared.
		BillingClient.Reset();
		Purse.Give("coin", coins);
	}

	// The shop opened as its building opens it, then its buttons clicked one after another.
	static void Shop(params string[] buttons)
	{
		// The fixed 30-frame waits give each click time to be processed before the next button is
		// looked up.
		UserInterface.instance.menu.Open("shop", 0, string.Empty);
		Start.Scene.Frames(30);
		foreach (var button in buttons)
		{
			Start.Scene.Click("Menu/Sections/shop/" + button + "/Button");
			Start.Scene.Frames(30);
		}
	}

	[Fact]
	public void GadgetCostsItsCoinsAndArrives()
	{
		Boot(2400);
		Gadgets.instance.Purchase("dynamite");
		// The test starts with 100 + 2400 = 2500 coins and must end with 0, so the dynamite price
		// is exactly 2500.
		Assert.Equal((0L, 1), (Purse.GetBalance("coin"), Gadgets.instance.GetBalance("dynamite")));
	}

	[Fact]
	public void BoughtMachineIsOwnedAndEquipsAgainForFree()
	{
		Boot(500000);
		const string cards = "panel/Layout/Content/Machines/Content/Tile-";
		Shop(cards + "nematode/nematode", cards + "rhinarium/rhinarium", cards + "nematode/nematode");
		Assert.True(Machines.instance.IsOwned("nematode"));
		// The balance falls from 500100 to 100, so the two purchases together cost 500000 and the
		// final nematode click is free.
		Assert.Equal(("nematode", "nematode", 100L), (Machines.instance.GetEquipped("."), Machine.equipped.slug, Purse.GetBalance("coin")));
	}

	[Fact]
	public void DiamondPackTurnsTenDiamondsInto7500Coins()
	{
		Boot();
		Packs.Purchase("10_diamonds_7500_coins");
		// Ten diamonds become zero, and 100 + 7500 = 7600 coins.
		Assert.Equal((0L, 7600L), (Purse.GetBalance("diamond"), Purse.GetBalance("coin")));
	}

	[Fact]
	public void MarketPackGivesDiamondsOnlyOncePaid()
	{
		Boot();
		// If billing is not ready, the unchanged balance below would prove nothing.
		Assert.True(PlayerBilling.canMakePayments && PlayerBilling.areProductsFetched);
		Packs.Purchase("1_tier_50_diamonds");
		// Without a paid mark the purchase leaves the balance at 10.
		Assert.Equal(10L, Purse.GetBalance("diamond"));
		BillingClient.MarkPaid("1_tier_50_vouchers");
		Packs.Purchase("1_tier_50_diamonds");
		PlayerBilling.Refresh();
		// The diamonds arrive only on the refresh: 10 + 50 = 60.
		Assert.Equal(60L, Purse.GetBalance("diamond"));
	}

	[Fact]
	public void BarterSkillSellsForMore()
	{
		// The extra 2500 coins pay for the skill that is bought between the two sales.
		Boot(2500);
		var earth = Tiles.models["earth"].revenue;
		// A sale's worth is the change in the coin balance around one Proceed call.
		long Sell() { long before = Purse.GetBalance("coin"); earth.Proceed(true); return Purse.GetBalance("coin") - before; }
		long plain = Sell();
		Shop("panel/Layout/Content/skills", "skills/Layout/Content/barter_skill");
		Assert.True(Sell() > plain);
	}

	[Fact]
	public void FirstGadgetPouchRaisesCapacity()
	{
		Boot(5000);
		Shop("panel/Layout/Content/skills", "skills/Layout/Content/gadgets_capacity");
		Assert.True(Human.gadgetsCapacity > 10);
	}

	[Fact]
	public void GeneratedLevelHoldsOnlyKnownSortsMineralsBelowTheSurface()
	{
		Boot();
		var model = Tiles.models["earth"];
		for (int y = 0; y < 100; y++)
			for (int x = 0; x < Environment.equipped.iterations; x++)
			{
				int sort = Environment.equipped.GetTile(0, x, y).sort;
				bool generated = Tiles.IsMineral("earth", sort) || Tiles.IsArtifact("earth", sort) || Tiles.IsDanger("earth", sort);
				// Row 0 may hold only the plain range -3..13 or whole tiles. Minerals, artifacts
				// and dangers are allowed only from row 1 down. The message reports the failing
				// cell as column-row: sort.
				Assert.True(sort >= -3 && sort <= 13 || Tiles.IsEntire("earth", sort) || generated && y > 0, x + "-" + y + ": " + sort);
			}
	}
}
