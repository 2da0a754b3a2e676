using System;
using System.IO;
using BradaLix;
using BradaLix.Collections;
using BradaLix.MachineParts;
using BradaLix.UI;
using Tweens;
using UnityEngine;
using Xunit;
using Environment = BradaLix.Environment;

// The machine: driving, flying, drilling into the cargo, the buildings' services, damage,
// gadgets, its state kept over a restart and the tutorial that follows them; played with the
// keyboard steering.
public class MachineTests
{
	static Machine M => Machine.equipped;

	static long Coins => Currencies.instance.GetBalance("coin");

	static string Boot(string data = null)
	{
		data = data ?? Directory.CreateTempSubdirectory("machine").FullName;
		Start.Scene.Boot(data, Path.Combine(AppContext.BaseDirectory, "Resources"));
		UserInterface.instance.SetSteering("keyboard");
		Start.Scene.Frames(400);
		return data;
	}

	static void Hold(KeyCode key, int frames)
	{
		Input.SetKey(key, true);
		Start.Scene.Frames(frames);
		Input.SetKey(key, false);
		Start.Scene.Frames(1);
	}

	// The tile under the machine becomes the sort, and holding down drills it.
	static void DrillDown(int sort)
	{
		Environment.equipped.GetTile(0, M.absoluteX, M.absoluteY + 1).sort = sort;
		Hold(KeyCode.DownArrow, 2);
		Assert.True(M.drill.hasTile);
		while (M.drill.hasTile) Start.Scene.Frames(1);
	}

	// The machine stands on the surface over a column whose first four rows are solid earth (no
	// earthquake's tunnel, no concrete).
	static void StandOverSolidColumn()
	{
		for (int x = 1; x < 49; x++)
		{
			bool solid = true;
			for (int y = 0; y < 4; y++)
			{
				Tile tile = Environment.equipped.GetTile(0, x, y);
				solid &= !tile.isTunnel && tile.sort != -3;
			}
			if (solid)
			{
				M.transform.position = new Vector3(Collisions.GetX(x), Collisions.GetY(-1), 0f);
				Start.Scene.Frames(2);
				return;
			}
		}
		throw new InvalidOperationException("no solid column");
	}

	// The machine stands at x on the surface and enters the building there.
	static void Enter(float x)
	{
		M.transform.position = new Vector3(x, Collisions.GetY(-1), 0f);
		Start.Scene.Frames(2);
		Hold(KeyCode.Space, 1);
	}

	[Fact]
	public void DrivesAndFliesOnFuelOnly()
	{
		Boot();
		Vector3 start = M.transform.position;
		float fuel = M.fuel;
		Hold(KeyCode.RightArrow, 60);
		Assert.True(M.transform.position.x > start.x + 80f);
		Assert.True(M.fuel < fuel);
		Hold(KeyCode.UpArrow, 60);
		Assert.True(M.transform.position.y > start.y + 80f);
		Start.Scene.Frames(180);
		Assert.Equal(-1, M.absoluteY);
		M.fuel = 0f;
		Hold(KeyCode.UpArrow, 60);
		Assert.InRange(M.transform.position.y, start.y - 1f, start.y + 1f);
	}

	[Fact]
	public void DrilledMineralGoesToTheCargoUntilItIsFull()
	{
		Boot();
		StandOverSolidColumn();
		long score = Human.score;
		DrillDown(16);
		Assert.Equal(1, M.cargo.GetLength("earth_16"));
		Assert.Equal(score + 10, Human.score);
		while (M.cargo.Add("earth_17")) { }
		DrillDown(16);
		Assert.Equal(10, M.cargo.length);
		Assert.NotNull(UserInterface.instance.GetToast("drill_cargo_full"));
		MachineFeatures.instance.Equip("rhinarium_cargo_doubler");
		M.RefreshFeature("cargo_doubler");
		Assert.True(M.cargo.Add("earth_17"));
	}

	[Fact]
	public void StorageBuysTheCargoAndRechargeRefillsForCoins()
	{
		Boot();
		M.cargo.Add("earth_16");
		M.cargo.Add("earth_16");
		long coins = Coins;
		Enter(0f);
		Assert.Equal(0, M.cargo.length);
		Assert.Equal(coins + 50, Coins);
		M.fuel = 20f;
		M.hull = 45f;
		Enter(575f);
		Assert.Equal(50f, M.fuel);
		Assert.Equal(50f, M.hull);
		Assert.Equal(coins + 50 - 35, Coins);
		M.fuel = 20f;
		Currencies.instance.Take("coin", Coins);
		Enter(575f);
		Assert.Equal(20f, M.fuel);
		Assert.NotNull(UserInterface.instance.GetToast("insufficient_cash"));
	}

	[Fact]
	public void DangerHurtsAndAWastedMachineIsHealedForDiamonds()
	{
		Boot();
		DrillDown(29);
		Assert.Equal(40f, M.hull);
		// The pain tint turns back to white and ends there.
		Start.Scene.Frames(300);
		Assert.Null(M.body.gameObject.GetTween("tint"));
		Assert.Equal(Color.white, M.body.GetComponent<SpriteRenderer>().color);
		M.Damage(40f);
		Assert.True(M.isWasted && UserInterface.instance.dialog.isVisible);
		long diamonds = Currencies.instance.GetBalance("diamond");
		Start.Scene.Click("Dialog/Content/Buttons/Pay");
		Start.Scene.Click("Dialog/Content/Buttons/Pay");
		Assert.False(M.isWasted);
		Assert.Equal(50f, M.hull);
		Assert.Equal(diamonds - 5, Currencies.instance.GetBalance("diamond"));
	}

	[Fact]
	public void DynamiteDigsAroundAndTheTeleporterReturnsToTheSurface()
	{
		Boot();
		int column = M.absoluteX;
		StandOverSolidColumn();
		for (int i = 0; i < 3; i++) DrillDown(14);
		int x = M.absoluteX, y = M.absoluteY;
		Gadgets.instance.Give("dynamite", 1);
		Assert.True(Human.UseGadget("dynamite"));
		Start.Scene.Frames(60);
		for (int dx = -1; dx <= 1; dx++)
			for (int dy = -1; dy <= 1; dy++) Assert.True(Environment.equipped.IsTunnel(0, x + dx, y + dy));
		Gadgets.instance.Give("teleporter", 1);
		Assert.True(Human.UseGadget("teleporter"));
		Start.Scene.Frames(60);
		Assert.Equal((column, -1), (M.absoluteX, M.absoluteY));
	}

	// The hidden reset (seven taps on Sounds) and the teleporter each end a drill in progress: the
	// drill's tween no longer carries the machine back, and the tile is dug.
	[Fact]
	public void AResetOrATeleportDuringADrillEndsTheDrillOnTheSurface()
	{
		Boot();
		int column = M.absoluteX;
		foreach (bool teleport in new[] { false, true })
		{
			StandOverSolidColumn();
			int x = M.absoluteX;
			Hold(KeyCode.DownArrow, 2);
			Assert.True(M.drill.hasTile);
			if (teleport)
			{
				Gadgets.instance.Give("teleporter", 1);
				Assert.True(Human.UseGadget("teleporter"));
				Start.Scene.Frames(60);
			}
			else
			{
				Start.Scene.Click("Indicators/Settings");
				for (int i = 0; i < 7; i++) Start.Scene.Click("Sounds");
				Start.Scene.Click("Menu/Toolbar/Back");
				Start.Scene.Frames(2);
			}
			Assert.False(M.drill.hasTile);
			Assert.True(Environment.equipped.IsTunnel(0, x, 0));
			Assert.Equal((column, -1), (M.absoluteX, M.absoluteY));
		}
	}

	// Step 1 at boot, 2 with the first mineral, 3 near the storage, 4 after a sale there, 5 near
	// the recharge, 6 after a recharge; skipping step 1 stores the end, so a new boot shows none.
	[Fact]
	public void TutorialStepsFollowPlayAndSkippingEndsThem()
	{
		Boot();
		var ui = UserInterface.instance;
		Assert.Equal(0, ui.tutorialStep);
		StandOverSolidColumn();
		DrillDown(16);
		Assert.Equal(1, ui.tutorialStep);
		foreach (float building in new[] { 0f, 575f })
		{
			int step = ui.tutorialStep;
			M.transform.position = new Vector3(building, Collisions.GetY(-1), 0f);
			Start.Scene.Frames(2);
			Assert.Equal(step + 1, ui.tutorialStep);
			Hold(KeyCode.Space, 1);
			Assert.Equal(step + 2, ui.tutorialStep);
		}
		Assert.True(ui.transform.Find("Tutorial/Step-5").gameObject.activeSelf);
		Assert.Equal(5, Human.tutorial);

		string data = Boot();
		Start.Scene.Click("Tutorial/Step-0/Button");
		Start.Scene.Frames(60);
		Assert.Equal((-1, -1), (UserInterface.instance.tutorialStep, Human.tutorial));
		Boot(data);
		Assert.Equal(-1, UserInterface.instance.tutorialStep);
	}

	[Fact]
	public void FuelHullAndCargoComeBackAfterARestart()
	{
		string data = Boot();
		Hold(KeyCode.RightArrow, 30);
		M.cargo.Add("earth_17");
		M.hull = 33f;
		float fuel = M.fuel;
		Assert.True(fuel < 50f);
		Boot(data);
		Assert.Equal(fuel, M.fuel);
		Assert.Equal(33f, M.hull);
		Assert.Equal(1, M.cargo.GetLength("earth_17"));
	}
}
