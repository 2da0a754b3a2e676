using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using BradaLix;
using BradaLix.Collections;
using BradaLix.UI;

namespace Start
{
	/// <summary>
	/// The console start: device settings from the command line, the scene, then typed commands.
	/// </summary>
	public static class Program
	{
		private const string help = @"Commands:
  key down|up <KeyCode>   hold or release a key (RightArrow, LeftArrow, UpArrow, DownArrow, Space, Return, Escape)
  click <path>            click a button: its path from the interface root, or the end of it (Indicators/Settings, Sounds)
  press <path>            put a finger down on a touch button or the joystick's handle (touch/Right, joystick/Handle)
  release <path>          lift that finger
  move <dx> <dy>          move the finger (pixels)
  drag <path> <dx>        swipe a slider (settings/steerings/Layout)
  tilt <x>                tilt the phone (acceleration x, -1..1)
  frames <n>              run n frames of 1/60 s
  pause | resume          send the app to the background and back
  show                    what is on screen
  buttons                 what can be clicked or pressed
  quit";

		public static int Main(string[] args)
		{
			int width = 1080, height = 1920;
			float density = 3f;
			string data = Path.GetFullPath("data");
			string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				string value = args[i + 1];
				switch (args[i])
				{
					case "--width": width = int.Parse(value); break;
					case "--height": height = int.Parse(value); break;
					case "--density": density = float.Parse(value, CultureInfo.InvariantCulture); break;
					case "--data": data = Path.GetFullPath(value); break;
					case "--resources": resources = Path.GetFullPath(value); break;
					default:
						Console.Error.WriteLine("Usage: Start [--width 1080] [--height 1920] [--density 3] [--data ./data] [--resources <Resources folder>]");
						return 2;
				}
			}

			Directory.CreateDirectory(data);
			Scene.Boot(data, resources, width, height, density);
			Console.WriteLine($"BradaLix: {width}x{height} px, density {density}, data in {data}. Type help.");

			string line;
			while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
			{
				if (Console.IsInputRedirected) Console.WriteLine("> " + line);
				string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				if (words[0] == "quit") break;
				try
				{
					Run(words);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
				}
			}

			// Leaving, the app goes to the background first: that is when the game saves.
			Engine.Pause(true);
			return 0;
		}

		private static void Run(string[] words)
		{
			string argument = words.Length > 1 ? words[1] : null;
			switch (words[0])
			{
				case "key":
					Input.SetKey(Enum.Parse<KeyCode>(words[2], true), argument == "down");
					break;
				case "click":
					Scene.Click(argument);
					break;
				case "press":
					Scene.Press(argument);
					break;
				case "release":
					Scene.Release(argument);
					break;
				case "move":
					Scene.MovePointer(Number(argument), Number(words[2]));
					break;
				case "drag":
					Scene.Drag(argument, Number(words[2]));
					break;
				case "tilt":
					Input.acceleration = new Vector3(Number(argument), 0f, 0f);
					break;
				case "frames":
					Scene.Frames(int.Parse(argument));
					break;
				case "pause":
					Engine.Pause(true);
					break;
				case "resume":
					Engine.Pause(false);
					break;
				case "show":
					Show();
					break;
				case "buttons":
					foreach (var button in Scene.ui.GetComponentsInChildren<Button>())
						if (button.interactable) Console.WriteLine("  click " + Scene.PathOf(button.transform));
					foreach (var trigger in Scene.ui.GetComponentsInChildren<Trigger>())
						Console.WriteLine((trigger.GetComponent<ScrollRect>() != null ? "  drag " : "  press ") + Scene.PathOf(trigger.transform));
					break;
				case "help":
					Console.WriteLine(help);
					break;
				default:
					Console.WriteLine("Unknown command. Type help.");
					break;
			}
			foreach (var url in Engine.openedUrls) Console.WriteLine("opened " + url);
			Engine.openedUrls.Clear();
		}

		private static float Number(string value)
		{
			return float.Parse(value, CultureInfo.InvariantCulture);
		}

		private static void Show()
		{
			var ui = Scene.ui;
			var machine = Machine.equipped;
			Console.WriteLine($"frame {Time.frameCount}, {Time.time:0.00} s; world {BradaLix.Environment.equipped.slug}, steering {Human.steering}");
			Console.WriteLine($"machine {machine.slug} at column {machine.absoluteX}, row {machine.absoluteY}; fuel {machine.fuel:0.0}/{machine.GetProperty("fuel_capacity")}, hull {machine.hull:0.0}/{machine.GetProperty("hull_resistance")}{(machine.isWasted ? ", wasted" : "")}");
			Map(machine);
			Console.WriteLine($"HUD: fuel {Fill("Indicators/Life/Fuel")}, hull {Fill("Indicators/Life/Hull")}, depth {Text(ui.transform, "Indicators/Altimeter/Depth")}, cargo {Text(ui.transform, "Indicators/Cargo/Length")} ({Fill("Indicators/Cargo/Filling")})");
			Console.WriteLine($"score {Human.score}, diamonds {Currencies.instance.GetBalance("diamond")}, coins {Currencies.instance.GetBalance("coin")}");
			var near = ui.steering == null ? null : ui.steering.transform.Find(ui.steering is Joystick ? "Handle/Icons/Enter" : "Button");
			if (near != null && near.localScale.x > 0.5f) Console.WriteLine("near a building: " + (ui.steering is Joystick ? "tap the joystick" : Text(near, "Label")));
			if (ui.loader.isOpened) Console.WriteLine($"loader: open, {Fill("Loader/Progress")}");
			if (ui.tutorialStep >= 0)
			{
				var step = ui.transform.Find("Tutorial/Step-" + ui.tutorialStep);
				if (step != null && step.gameObject.activeInHierarchy)
					Console.WriteLine($"tutorial step {Text(step, "Progress/Index")}: {Text(step, "Title")} - {Text(step, "Description")}");
			}
			Toasts(ui.transform.Find("Toasts"));
			if (ui.dialog.isVisible)
				Console.WriteLine($"dialog: {Text(ui.dialog.transform, "Content/Description")} [{Text(ui.dialog.transform, "Content/Buttons/Watch-Ad/Label")}] [{Text(ui.dialog.transform, "Content/Buttons/Pay/Label")}]");
			var overlay = ui.transform.Find("Overlay");
			if (overlay.gameObject.activeSelf) Console.WriteLine("overlay: " + Text(overlay, "Status"));
			if (!ui.menu.isOpened) return;

			foreach (Transform section in ui.transform.Find("Menu/Sections"))
			{
				if (!section.gameObject.activeSelf) continue;
				foreach (Transform page in section)
				{
					if (!page.gameObject.activeSelf) continue;
					Console.WriteLine($"menu {section.name}/{page.name}: {Text(ui.transform, "Menu/Toolbar/Title")}");
					foreach (var text in page.GetComponentsInChildren<Text>())
						if (text.text != "") Console.WriteLine($"  {Scene.PathOf(text.transform)}: {text.text.Replace("\n", " ")}");
					foreach (var slider in page.GetComponentsInChildren<BradaLix.UI.Menu.Slider>())
					{
						int index = Mathf.Clamp(Mathf.RoundToInt(-slider.content.anchoredPosition.x / Window.width), 0, slider.childCount - 1);
						if (slider.childCount > 0) Console.WriteLine($"  slider {Scene.PathOf(slider.transform)} shows {index + 1} of {slider.childCount}: {slider.GetElementAt(index).name}");
					}
				}
			}
			Toasts(ui.transform.Find("Menu/Toasts"));
		}

		// The tiles around the machine: M machine, # earth, $ mineral, * artifact, ! danger, = concrete, . tunnel, blank sky or not loaded.
		private static void Map(Machine machine)
		{
			var world = BradaLix.Environment.equipped;
			string nature = world.model.nature;
			for (int y = machine.absoluteY - 2; y <= machine.absoluteY + 3; y++)
			{
				var row = new System.Text.StringBuilder("  ");
				for (int x = machine.absoluteX - 6; x <= machine.absoluteX + 6; x++)
				{
					var tile = world.GetTile(0, x, y);
					row.Append(x == machine.absoluteX && y == machine.absoluteY ? 'M' : tile == null ? ' ' : tile.isTunnel ? '.' : tile.sort == -3 ? '='
						: Tiles.IsMineral(nature, tile.sort) ? '$' : Tiles.IsArtifact(nature, tile.sort) ? '*' : Tiles.IsDanger(nature, tile.sort) ? '!' : '#');
				}
				Console.WriteLine(row);
			}
		}

		private static void Toasts(Transform column)
		{
			foreach (Transform toast in column) Console.WriteLine("toast: " + Text(toast, "Message"));
		}

		private static string Text(Transform parent, string path)
		{
			return parent.Find(path).GetComponent<Text>().text;
		}

		private static string Fill(string path)
		{
			return Mathf.RoundToInt(Scene.ui.transform.Find(path).GetComponent<Progress>().fill * 100f) + "%";
		}
	}
}
