using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BradaLix;
using BradaLix.MachineParts;
using BradaLix.UI;
using UnityEngine;
using Xunit;
using Scene = Start.Scene;
using Environment = BradaLix.Environment;

// The start: the game boots from a data folder, each steering chosen in the settings
// plays it, and the console's second run comes back to where the first left.
public class StartTests
{
	static Machine M => Machine.equipped;

	static void Boot()
	{
		Scene.Boot(Directory.CreateTempSubdirectory("start").FullName, Path.Combine(AppContext.BaseDirectory, "Resources"));
	}

	static void Until(Func<bool> done, int frames = 1200)
	{
		while (!done() && frames-- > 0) Scene.Frames(1);
		Assert.True(done());
	}

	// Picks the steering on the settings steering page, back to the panel, and closes the menu.
	static void Choose(string steering)
	{
		Scene.Click("Indicators/Settings");
		Scene.Click("Steering");
		Scene.Click("Tile-" + steering + "/" + steering + "/Button");
		Scene.Frames(60);
		Scene.Click("Menu/Toolbar/Back");
		Until(() => !Scene.ui.menu.isOpened);
		Assert.Equal(steering, Human.steering);
		Assert.True(Scene.ui.steering.gameObject.activeInHierarchy && Scene.ui.steering.name == steering);
	}

	// The machine stands on the surface over a mineral (earth below it) at the column.
	static void StandOverMineral(int column)
	{
		Environment.equipped.GetTile(0, column, 0).sort = 16;
		Environment.equipped.GetTile(0, column, 1).sort = 14;
		M.transform.position = new Vector3(Collisions.GetX(column), Collisions.GetY(-1), 0f);
		Scene.Frames(2);
	}

	// Does the move for some frames, undoes it; the machine went right (dx) or up (dy).
	static void Moves(Action start, Action stop, float dx, float dy)
	{
		Vector3 before = M.transform.position;
		start();
		Scene.Frames(60);
		stop();
		Scene.Frames(1);
		Vector3 after = M.transform.position;
		Assert.True(dx == 0 ? after.y > before.y + dy : after.x > before.x + dx, before + " -> " + after);
	}

	// Drilling the mineral below brings it into the cargo and the machine a row down.
	static void Drills(int column, Action start, Action stop)
	{
		StandOverMineral(column);
		int cargo = M.cargo.length;
		start();
		Until(() => M.drill.hasTile, 30);
		stop();
		Until(() => !M.drill.hasTile, 300);
		Assert.Equal(cargo + 1, M.cargo.length);
		Assert.Equal((column, 0), (M.absoluteX, M.absoluteY));
	}

	static void Key(KeyCode key, bool down) => Input.SetKey(key, down);

	// The console program on the folder with the typed lines; what it printed.
	static string Run(string data, string lines)
	{
		var (stdin, stdout, output) = (Console.In, Console.Out, new StringWriter());
		Console.SetIn(new StringReader(lines.Replace("; ", "\n")));
		Console.SetOut(output);
		try
		{
			Assert.Equal(0, Start.Program.Main(new[] { "--data", data }));
		}
		finally
		{
			Console.SetIn(stdin);
			Console.SetOut(stdout);
		}
		Assert.DoesNotContain("error", output.ToString());
		return output.ToString();
	}

	static string Line(string output, string pattern) => Regex.Matches(output, pattern).Last().Value;

	[Fact]
	public void NewPlayerSeesTheLoaderFillAndCloseThenTheFirstTutorialStep()
	{
		Boot();
		var bar = Scene.Find<Progress>("Loader/Progress");
		float fill = 0f;
		// Closed by filling up, before its 20 s timeout.
		Until(() => { fill = Mathf.Max(fill, bar.fill); return !Scene.ui.loader.isOpened; }, 1100);
		Assert.True(fill > 0.9f, "fill " + fill);
		Scene.Frames(60);
		Assert.Equal(0, Scene.ui.tutorialStep);
		Assert.Equal(Localization.Get("tutorial_title_0"), Scene.Find<UnityEngine.UI.Text>("Tutorial/Step-0/Title").text);
	}

	[Fact]
	public void EachSteeringChosenInTheSettingsDrivesAndDrills()
	{
		Boot();
		Until(() => !Scene.ui.loader.isOpened);

		Choose("touch");
		Moves(() => Input.acceleration = new Vector3(0.5f, 0f, 0f), () => Input.acceleration = Vector3.zero, 20f, 0f);
		Moves(() => Scene.Press("touch/Fly"), () => Scene.Release("touch/Fly"), 0f, 20f);
		Until(() => M.absoluteY == -1, 300);
		Drills(10, () => Scene.Press("touch/Bottom"), () => Scene.Release("touch/Bottom"));

		Choose("joystick");
		StandOverMineral(20); // back on the surface
		Moves(() => { Scene.Press("joystick/Handle"); Scene.MovePointer(300f, 0f); }, () => { Scene.MovePointer(-300f, 0f); Scene.Release("joystick/Handle"); }, 20f, 0f);
		Drills(14, () => { Scene.Press("joystick/Handle"); Scene.MovePointer(0f, -300f); }, () => { Scene.MovePointer(0f, 300f); Scene.Release("joystick/Handle"); });

		Choose("keyboard");
		StandOverMineral(20);
		Moves(() => Key(KeyCode.RightArrow, true), () => Key(KeyCode.RightArrow, false), 20f, 0f);
		Moves(() => Key(KeyCode.UpArrow, true), () => Key(KeyCode.UpArrow, false), 0f, 20f);
		Until(() => M.absoluteY == -1, 300);
		Drills(18, () => Key(KeyCode.DownArrow, true), () => Key(KeyCode.DownArrow, false));
	}

	// With Invert-Axis on in the settings, the joystick's handle pulled left drills the machine's
	// right side.
	[Fact]
	public void InvertedJoystickDrillsTheMirroredSide()
	{
		Boot();
		Until(() => !Scene.ui.loader.isOpened);
		Scene.Click("Indicators/Settings");
		Scene.Click("Invert-Axis");
		Scene.Click("Menu/Toolbar/Back");
		Until(() => !Scene.ui.menu.isOpened);
		Drills(14, () => { Scene.Press("joystick/Handle"); Scene.MovePointer(0f, -300f); }, () => { Scene.MovePointer(0f, 300f); Scene.Release("joystick/Handle"); });
		Environment.equipped.GetTile(0, 13, 0).sort = 16;
		Environment.equipped.GetTile(0, 15, 0).sort = 16;
		Scene.Frames(2);
		Scene.Press("joystick/Handle");
		Scene.MovePointer(-300f, 0f);
		Until(() => M.drill.hasTile, 60);
		Scene.MovePointer(300f, 0f);
		Scene.Release("joystick/Handle");
		Until(() => !M.drill.hasTile, 300);
		Assert.Equal((15, 0), (M.absoluteX, M.absoluteY));
	}

	[Fact]
	public void ConsoleSecondRunComesBackToTheFirstRunsBalancesAndMachine()
	{
		string data = Directory.CreateTempSubdirectory("start").FullName;
		// Quit before any frame: the levels' Start has made their files when the pause saves them.
		Run(data, "quit");
		Assert.True(File.Exists(Path.Combine(data, "files", "highlands_0")));
		// Mutes, picks the keyboard, drives to the recharge station, pays for fuel, drives back a bit.
		string first = Run(data, "frames 700; click Indicators/Settings; click Sounds; click Steering; click Tile-keyboard/keyboard/Button; frames 30; "
			+ "click Menu/Toolbar/Back; frames 30; key down RightArrow; frames 100; key up RightArrow; frames 60; show; "
			+ "key down Return; frames 2; key up Return; key down LeftArrow; frames 20; key up LeftArrow; frames 60; show; quit");
		string second = Run(data, "frames 700; show");
		string balances = Line(first, "score .*"), machine = Line(first, "fuel [^ ]*, hull .*");
		Assert.Equal("score 0, diamonds 10, coins 99", balances);
		Assert.Equal((balances, machine), (Line(second, "score .*"), Line(second, "fuel [^ ]*, hull .*")));
		Assert.Contains("steering keyboard", second);
		Assert.IsType<KeyboardSteering>(Scene.ui.steering);
		Assert.Equal(0f, AudioListener.volume);
	}
}
