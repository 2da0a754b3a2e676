using System;
using System.IO;
using System.Reflection;
using Billing;
using BradaLix;
using BradaLix.Collections;
using BradaLix.UI;
using BradaLix.UI.Menu;
using Storing.Collections;
using Xunit;
using Environment = BradaLix.Environment;

// Paying and earning (issue 4); the tile and skill catalogues (issue 5).
public class TradeTests
{
	static Currencies Purse => Currencies.instance;

	// A new player (10 diamonds, 100 coins) with the given extra coins.
	static void Boot(long coins = 0)
	{
		Start.Scene.Boot(Directory.CreateTempSubdirectory("trade").FullName, Path.Combine(AppContext.BaseDirectory, "Resources"));
		Start.Scene.Frames(400);
		BillingClient.Reset();
		Purse.Give("coin", coins);
	}

	[Fact]
	public void GadgetCostsItsCoinsAndArrives()
	{
		Boot(2400);
		Gadgets.instance.Purchase("dynamite");
		Assert.Equal((0L, 1), (Purse.GetBalance("coin"), Gadgets.instance.GetBalance("dynamite")));
	}

	[Fact]
	public void TooFewCoinsThrowAndChangeNothing()
	{
		Boot();
		Assert.Throws<InsufficientBalanceException>(() => Gadgets.instance.Purchase("c4"));
		Assert.Equal((100L, 0), (Purse.GetBalance("coin"), Gadgets.instance.GetBalance("c4")));
	}

	[Fact]
	public void BoughtMachineIsOwnedAndEquipsAgainForFree()
	{
		Boot(500000);
		Machines.instance.Purchase("nematode");
		Assert.True(Machines.instance.IsOwned("nematode"));
		Assert.Equal(100L, Purse.GetBalance("coin"));
		// Back to rhinarium and to nematode again through the shop's own click.
		var shop = UserInterface.instance.menu.GetComponentInChildren<MenuShop>(true);
		shop.OnFocus(MenuSection.pagePanel);
		var click = typeof(MenuShop).GetMethod("OnMachineClick", BindingFlags.NonPublic | BindingFlags.Instance);
		var cards = shop.GetPageContent(MenuSection.pagePanel).Find("Machines").GetComponent<Slider>();
		foreach (var slug in new[] { "rhinarium", "nematode" })
			click.Invoke(shop, new object[] { cards.GetElement(slug).GetComponent<MenuMachineCard>() });
		Assert.Equal(("nematode", 100L), (Machines.instance.GetEquipped("."), Purse.GetBalance("coin")));
	}

	[Fact]
	public void DiamondPackTurnsTenDiamondsInto7500Coins()
	{
		Boot();
		Packs.Purchase("10_diamonds_7500_coins");
		Assert.Equal((0L, 7600L), (Purse.GetBalance("diamond"), Purse.GetBalance("coin")));
	}

	[Fact]
	public void MarketPackGivesDiamondsOnlyOncePaid()
	{
		Boot();
		Assert.True(PlayerBilling.canMakePayments && PlayerBilling.areProductsFetched);
		Packs.Purchase("1_tier_50_diamonds");
		Assert.Equal(10L, Purse.GetBalance("diamond"));
		BillingClient.MarkPaid("1_tier_50_vouchers");
		Packs.Purchase("1_tier_50_diamonds");
		PlayerBilling.Refresh();
		Assert.Equal(60L, Purse.GetBalance("diamond"));
	}

	[Fact]
	public void BarterSkillSellsForMore()
	{
		Boot(2500);
		var earth = Tiles.models["earth"].revenue;
		long Sell() { long before = Purse.GetBalance("coin"); earth.Proceed(true); return Purse.GetBalance("coin") - before; }
		long plain = Sell();
		Skills.instance.Purchase("barter_skill", 1);
		Assert.True(Sell() > plain);
	}

	[Fact]
	public void FirstGadgetPouchRaisesCapacity()
	{
		Boot(5000);
		Skills.instance.Purchase("gadgets_capacity", 1);
		Assert.True(Human.gadgetsCapacity > 10);
	}

	[Fact]
	public void TilesKnowTheirSorts()
	{
		var kinds = new Func<string, int, bool>[] { Tiles.IsMineral, Tiles.IsArtifact, Tiles.IsDanger, Tiles.IsEntire, Tiles.IsReachable };
		var truths = new (int sort, string yes)[] { (16, "M"), (26, "M"), (27, "A"), (28, "A"), (29, "DR"), (30, "D"), (14, "E"), (31, "E"), (-3, ""), (0, ""), (13, ""), (33, "") };
		foreach (var (sort, yes) in truths)
			for (int k = 0; k < kinds.Length; k++)
				Assert.True(kinds[k]("earth", sort) == yes.Contains("MADER"[k]), "sort " + sort + " kind " + k);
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
				Assert.True(sort >= -3 && sort <= 13 || Tiles.IsEntire("earth", sort) || generated && y > 0, x + "-" + y + ": " + sort);
			}
	}
}
