/*
 * Checks the locale files against the game's code, and language choice through full boots of the
 * scene. Keys come from two sources: the text of every .cs file under BradaLix/src, scanned for
 * Localization.Get calls with a literal key, and the keys the code assembles at runtime from the
 * catalogues of machines, environments, gadgets, rewards, skills and tiles. Boot sets
 * Application.systemLanguage before starting and returns the data folder, so a later boot can
 * reuse the stored language. Because systemLanguage is static, each language test puts it back to
 * English in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BradaLix;
using BradaLix.Collections;
using BradaLix.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Scene = Start.Scene;

// The texts: the four locale files hold every key the code builds; the game starts in
// the stored or the system's language, and a language picked in the settings reaches the screens
// and is kept.
public class TextTests
{
	/// <summary>
	/// Reads one locale's JSON from the build output's Resources folder into a flat map from keys
	/// to strings. A key repeated in the file makes Add throw.
	/// </summary>
	static Dictionary<string, string> Texts(string code)
	{
		var json = JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Texts", "Locale", code + ".json")));
		var texts = new Dictionary<string, string>();
		foreach (string key in json) texts.Add(key, (string) json[key]);
		return texts;
	}

	/// <summary>
	/// With null data a new temporary folder is used. Passing a folder from an earlier boot keeps
	/// what that boot stored, such as the picked language.
	/// </summary>
	static string Boot(string data, SystemLanguage system, int frames = 700)
	{
		Application.systemLanguage = system;
		data = data ?? Directory.CreateTempSubdirectory("text").FullName;
		Scene.Boot(data, Path.Combine(AppContext.BaseDirectory, "Resources"));
		Scene.Frames(frames);
		return data;
	}

	static string Shown(string path) => Scene.Find<Text>(path).text;

	// The game's sources, where it names keys in full.
	static readonly string sources = string.Concat(Directory.GetFiles(Path.Combine(Root(new DirectoryInfo(AppContext.BaseDirectory)), "BradaLix", "src"), "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText));

	/// <summary>
	/// Climbs from the test binaries' folder until it finds one containing BradaLix. Reaching the
	/// file-system root without a match ends in an exception.
	/// </summary>
	static string Root(DirectoryInfo dir) => Directory.Exists(Path.Combine(dir.FullName, "BradaLix")) ? dir.FullName : Root(dir.Parent);

	// The keys the code names in full and the ones it builds from its catalogues.
	static IEnumerable<string> Keys()
	{
		// Only literal keys made of word characters are caught. Keys joined at runtime are added
		// by the loops that follow.
		foreach (Match m in Regex.Matches(sources, @"Localization\.Get\(""(\w+)""\)")) yield return m.Groups[1].Value;
		for (int i = 0; i < 6; i++) yield return "tutorial_title_" + i;
		for (int i = 0; i < 6; i++) yield return "tutorial_description_" + i;
		for (int i = 0; i < 5; i++) yield return "praise_" + i;
		for (int i = 0; i < 3; i++) yield return "settings_wiki_" + i;
		foreach (var page in new[] { "settings_panel", "settings_languages", "settings_steerings", "inventory_panel", "inventory_cargo", "earnings_panel", "travel_panel", "shop_panel" })
			yield return page;
		foreach (var steering in Steering.models)
			foreach (var part in new[] { "title", "moving", "drilling", "building" }) yield return "steering_" + steering + "_" + part;
		var pairs = new List<string>();
		var sections = new HashSet<string> { "gadgets", "skills" };
		foreach (var (slug, model) in Machines.models)
		{
			yield return "machine_" + slug + "_title";
			foreach (var (upgrade, levels) in model.upgrades)
				for (int i = 0; i < levels.Length; i++) pairs.Add("machine_" + slug + "_upgrade_" + upgrade + "_" + i);
			pairs.AddRange(model.features.Keys.Select(f => "machine_" + slug + "_feature_" + f));
			// Each upgrade or feature name adds the part before its first underscore as a shop
			// section; drill_speed, for example, adds drill.
			sections.UnionWith(model.upgrades.Keys.Concat(model.features.Keys).Select(u => u.Split('_')[0]));
		}
		foreach (var section in sections) yield return "shop_" + section;
		// boosts has a button key but no shop_boosts page key.
		foreach (var section in sections.Append("boosts")) yield return "shop_button_" + section;
		foreach (var (slug, model) in Environments.models)
		{
			pairs.Add("environment_" + slug);
			foreach (var building in model.buildings.Keys) yield return "steering_" + building;
		}
		pairs.AddRange(Gadgets.models.Keys.Select(g => "gadget_" + g));
		pairs.AddRange(Rewards.models.Keys.Select(r => "reward_" + r));
		foreach (var (skill, levels) in Skills.models)
			for (int i = 0; i < levels.Length; i++) pairs.Add("skill_" + skill + "_" + i);
		foreach (var (nature, tiles) in Tiles.models)
			foreach (var (kind, sorts) in new (string, IEnumerable<int>)[] { ("mineral", tiles.minerals.Keys), ("artifact", tiles.artifacts.Keys), ("danger", tiles.dangers.Keys) })
				pairs.AddRange(sorts.Select(sort => kind + "_" + nature + "_" + sort));
		// Every collected pair needs both a _title and a _description key.
		foreach (var pair in pairs)
		{
			yield return pair + "_title";
			yield return pair + "_description";
		}
	}

	/// <summary>
	/// Lists a text's distinct single-digit placeholders in sorted order, so "{1} of {0}, {0}"
	/// gives "{0},{1}".
	/// </summary>
	static string Places(string text) => string.Join(",", Regex.Matches(text, @"\{\d\}").Select(m => m.Value).Distinct().OrderBy(p => p));

	[Fact]
	public void EachLocaleHoldsEveryKeyTheCodeBuildsWithTheSamePlaces()
	{
		var en = Texts("en");
		// Distinct, because the code and the catalogues can name the same key more than once.
		var missing = Keys().Distinct().Where(k => !en.ContainsKey(k)).ToList();
		Assert.True(missing.Count == 0, "missing in en: " + string.Join(" ", missing));
		// A format string has a place for each argument the code gives it.
		foreach (Match m in Regex.Matches(sources, @"string\.Format\(Localization\.Get\(""(\w+)""\)((, [^,()]+)*)\)"))
			Assert.Equal(string.Join(",", Enumerable.Range(0, m.Groups[3].Captures.Count).Select(i => "{" + i + "}")), Places(en[m.Groups[1].Value]));
		foreach (var code in new[] { "ru", "fr", "es" })
		{
			var texts = Texts(code);
			// Every other locale must hold exactly English's key set, no more and no fewer.
			Assert.Equal(en.Keys.OrderBy(k => k), texts.Keys.OrderBy(k => k));
			// Each key's placeholders must match English's, so no translation drops or adds an
			// argument.
			foreach (var (key, text) in en) Assert.True(Places(text) == Places(texts[key]), code + " " + key);
		}
	}

	[Fact]
	public void NewPlayerGetsTheSystemLanguageOrEnglish()
	{
		try
		{
			Boot(null, SystemLanguage.Russian);
			Assert.Equal("ru", Localization.language);
			Assert.Equal(Texts("ru")["tutorial_title_0"], Shown("Tutorial/Step-0/Title"));
			// German has no locale file, so the game falls back to en. Zero frames are enough,
			// because the language is settled during Boot.
			Boot(null, SystemLanguage.German, 0);
			Assert.Equal("en", Localization.language);
			// A key the file lacks is not there, and reads as itself.
			Assert.True(Localization.Has("tutorial_title_0"));
			Assert.False(Localization.Has("no_such_key"));
			Assert.Equal("no_such_key", Localization.Get("no_such_key"));
		}
		finally
		{
			Application.systemLanguage = SystemLanguage.English;
		}
	}

	[Fact]
	public void PickedLanguageReachesTheScreensAndIsKeptAfterARestart()
	{
		var es = Texts("es");
		try
		{
			string data = Boot(null, SystemLanguage.English);
			// The shop and earnings pages are opened before the language is picked, so
			// already-built pages must also switch language.
			Scene.ui.menu.Open("shop", 0, string.Empty);
			Scene.Frames(30);
			Scene.Click("Menu/Toolbar/Earnings");
			Scene.Frames(30);
			Scene.Click("Indicators/Settings");
			Scene.Click("Language");
			Scene.Frames(30);
			Scene.Click("languages/Layout/Content/es");
			Scene.Frames(30);
			Assert.Equal("es", Localization.language);
			Assert.Equal(es["settings_mute_title"], Shown("Sounds/Title"));
			Assert.Equal(es["settings_language"], Shown("Language/Title"));
			Assert.Equal(es["settings_panel"], Shown("Menu/Toolbar/Title"));
			Scene.Click("Menu/Toolbar/Earnings");
			Scene.Frames(30);
			Assert.Equal(es["earnings_panel"], Shown("Menu/Toolbar/Title"));
			Assert.Equal(es["reward_easy_diamonds_title"], Shown("Reward-easy_diamonds/Title"));
			Scene.ui.menu.Open("shop", 0, string.Empty);
			Scene.Frames(30);
			Assert.Equal(es["shop_panel"], Shown("Menu/Toolbar/Title"));
			// The button label shows its text in upper case.
			Assert.Equal(es["shop_button_engine"].ToUpper(), Shown("engine/Button/Label"));
			Assert.Equal(es["machine_power"], Shown("rhinarium/Power/Label"));

			// The second boot reuses the same folder with a French system language, and the stored
			// es still wins.
			Boot(data, SystemLanguage.French);
			Assert.Equal("es", Localization.language);
			Scene.Click("Indicators/Settings");
			Assert.Equal(es["settings_mute_title"], Shown("Sounds/Title"));
		}
		finally
		{
			Application.systemLanguage = SystemLanguage.English;
		}
	}
}
