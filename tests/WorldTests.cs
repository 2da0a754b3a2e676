/*
 * Tests for the tile world: levels generated at boot and saved to disk, reloaded from the same
 * data folder, changed by digging and explosions, and loaded or dropped as the machine moves. Boot
 * returns the data folder so that a test can pause the engine and boot again over the same files.
 * Tile coordinates are level, column and row, and World always refers to the currently equipped
 * environment.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using BradaLix;
using BradaLix.Collections;
using BradaLix.UI;
using UnityEngine;
using Xunit;
using Environment = BradaLix.Environment;

// The world: levels generated, saved and reloaded; tunnels, explosions, travel, buildings.
public class WorldTests
{
	static string Boot(string data = null)
	{
		// Without a folder, a new temporary one is used. Passing the returned folder back reopens
		// the same save.
		data = data ?? Directory.CreateTempSubdirectory("world").FullName;
		Start.Scene.Boot(data, Path.Combine(AppContext.BaseDirectory, "Resources"));
		Start.Scene.Frames(400);
		return data;
	}

	static Environment World => Environment.equipped;

	// Columns 1..48, rows 1..97 of level 0 with no tunnel around (x, y) and (x, y + 1).
	static (int, int) SolidSpot()
	{
		// The search keeps the block one column either side, one row above and two rows below
		// within level 0. It throws when every candidate touches a tunnel.
		for (int y = 2; y < 97; y++)
			for (int x = 2; x < 48; x++)
			{
				bool solid = true;
				for (int dx = -1; dx <= 1; dx++)
					for (int dy = -1; dy <= 2; dy++) solid &= !World.IsTunnel(0, x + dx, y + dy);
				if (solid) return (x, y);
			}
		throw new InvalidOperationException("no solid spot");
	}

	static void Dig(int level, int x, int y)
	{
		Tile tile = World.GetTile(level, x, y);
		// Drill starts the dig and OnDrillComplete finishes it. Both calls are needed before the
		// tile turns into a tunnel.
		tile.Drill();
		tile.OnDrillComplete();
	}

	[Fact]
	public void NewWorldSavesLevelZeroWithSurfaceAndConcretes()
	{
		string data = Boot();
		Assert.True(File.Exists(Path.Combine(data, "files", "highlands_0")));
		var overheads = Tiles.models["earth"].overheads;
		for (int x = 0; x < World.iterations; x++)
		{
			// Column x is compared with the concrete offset x - 25, so column 25 matches offset 0.
			bool concrete = Array.IndexOf(World.model.concretes, x - 25) >= 0;
			int sort = World.GetTile(0, x, 0).sort;
			Assert.True(concrete ? sort == -3 : Array.IndexOf(overheads, sort) >= 0, "column " + x);
		}
		// Level 1, column 25, row 3 sits at y = -8040 - 240 = -8280.
		Assert.Equal(new Vector3(40f, -8040f - 80f * 3, 0f), World.GetTile(1, 25, 3).transform.position);
	}

	[Fact]
	public void ReopenedWorldReloadsTheSameTiles()
	{
		string data = Boot();
		var sorts = new int[World.iterations * 100];
		// Index i maps to column i % 50 and row i / 50; for example, i = 123 is column 23, row 2.
		for (int i = 0; i < sorts.Length; i++) sorts[i] = World.GetTile(0, i % 50, i / 50).sort;
		// The engine is paused before each reboot so the old scene stops running over the same
		// files.
		Engine.Pause(true);
		Boot(data);
		for (int i = 0; i < sorts.Length; i++) Assert.Equal(sorts[i], World.GetTile(0, i % 50, i / 50).sort);
		// A level file that holds another type is made anew.
		Engine.Pause(true);
		using (var file = File.Create(Path.Combine(data, "files", "highlands_0")))
			new BinaryFormatter().Serialize(file, new Hashtable());
		Boot(data);
		Assert.NotNull(World.GetTile(0, 25, 1));
	}

	[Fact]
	public void DugTunnelsJoinAndSurviveAReload()
	{
		string data = Boot();
		var (x, y) = SolidSpot();
		Dig(0, x, y);
		// A single dug tile with no tunnel neighbours takes tunnel sort 13.
		Assert.Equal(Tiles.models["earth"].tunnels[13], World.GetTile(0, x, y).sort);
		Dig(0, x, y + 1);
		// "11101111": the tunnel opens downwards above and upwards below.
		int sort = Tiles.models["earth"].tunnels[12];
		Engine.Pause(true);
		Boot(data);
		// Both tiles are read after a reload, so the joined shape must come from the saved file.
		Assert.Equal((sort, -3), (World.GetTile(0, x, y).sort, World.GetTile(0, x, y).rotate));
		Assert.Equal((sort, -1), (World.GetTile(0, x, y + 1).sort, World.GetTile(0, x, y + 1).rotate));
		Assert.True(World.IsTunnel(0, x, y) && World.IsTunnel(0, x, y + 1));
	}

	[Fact]
	public void ExplosionBelowRow99ReachesTheNextLevel()
	{
		Boot();
		Assert.False(World.IsTunnel(1, 3, 0));
		// Row 100 lies below level 0's last row, 99, so the blast lands in row 0 of level 1.
		World.CreateExplosion(0, 3, 100, 0f);
		Start.Scene.Frames(60);
		Assert.True(World.IsTunnel(1, 3, 0));
		Assert.False(World.IsTunnel(0, 3, 99));
	}

	[Fact]
	public void LevelsFollowTheMachineDown()
	{
		Boot();
		Assert.False(World.HasLevel(2));
		Machine.equipped.Freeze();
		// Freeze keeps the machine where it is placed, 24040 units down. After two frames only
		// levels 2 to 4 are loaded.
		Machine.equipped.transform.position = new Vector3(200f, -8000f * 3 - 40f, 0f);
		Start.Scene.Frames(2);
		Assert.True(World.HasLevel(2) && World.HasLevel(3) && World.HasLevel(4));
		Assert.False(World.HasLevel(0) || World.HasLevel(1));
	}

	[Fact]
	public void TravelRebuildsTheWorldAndKeepsSavedLevels()
	{
		string data = Boot();
		var (x, y) = SolidSpot();
		Dig(0, x, y);
		Environment.Create("lowlands");
		Start.Scene.Frames(400);
		Assert.Equal(Environments.models["lowlands"], World.model);
		// Travelling saves the new environment's level 0 under its own name.
		Assert.True(File.Exists(Path.Combine(data, "files", "lowlands_0")));
		Environment.Create("highlands");
		Start.Scene.Frames(400);
		// The tunnel dug before leaving comes back from the saved highlands file.
		Assert.True(World.IsTunnel(0, x, y));
	}

	[Fact]
	public void MachineAtTheStorageStaysThenExits()
	{
		Boot();
		// The private "building" field of the steering UI is read through reflection to see which
		// building the machine is at.
		var building = typeof(Steering).GetField("building", BindingFlags.NonPublic | BindingFlags.Instance);
		Machine.equipped.transform.position = new Vector3(0f, 30.1f, 0f);
		Start.Scene.Frames(2);
		Assert.Equal("storage", building.GetValue(UserInterface.instance.steering));
		Machine.equipped.transform.position = new Vector3(-300f, 30.1f, 0f);
		Start.Scene.Frames(2);
		// Moving the machine 300 units left clears the field back to null.
		Assert.Null(building.GetValue(UserInterface.instance.steering));
	}
}
