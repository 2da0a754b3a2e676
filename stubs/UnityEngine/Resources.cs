// Stands in for the Unity engine: Resources (text files from Engine.resourcesPath, registered objects, blank art) and the asset types.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Returns registered objects first; otherwise only TextAssets come from .json or .txt files
	/// under Engine.resourcesPath, while Sprite, Texture2D, AudioClip and Material come back blank
	/// and cached per type and path, unlike Unity's built assets.
	/// </summary>
	public static class Resources
	{
		public static Object Load(string path) => Load(path, null);
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var found = new List<T>();
			foreach (var pair in Engine.registered)
				if ((pair.Key == path || pair.Key.StartsWith(path + "/")) && Convert(pair.Value, typeof(T)) is T item) found.Add(item);
			if (found.Count == 0 && Load<T>(path) is T single) found.Add(single);
			return found.ToArray();
		}

		static Object Load(string path, Type type)
		{
			if (Engine.registered.TryGetValue(path, out var registered)) return Convert(registered, type);
			var folder = path.Split('/')[0];
			type ??= folder switch
			{
				"Audios" => typeof(AudioClip),
				"Sprites" => typeof(Texture2D),
				"Materials" => typeof(Material),
				"Texts" => typeof(TextAsset),
				_ => null
			};
			if (type == typeof(Texture)) type = typeof(Texture2D);
			// Any other type gives null.
			if (type != typeof(TextAsset) && type != typeof(Sprite) && type != typeof(Texture2D) && type != typeof(AudioClip) && type != typeof(Material)) return null;
			var key = type.Name + ":" + path;
			if (Engine.placeholders.TryGetValue(key, out var cached)) return cached;
			Object asset;
			if (type == typeof(TextAsset))
			{
				var file = Engine.resourcesPath == null ? null : Array.Find(new[] { ".json", ".txt" }, e => File.Exists(Path.Combine(Engine.resourcesPath, path + e)));
				if (file == null) return null;
				asset = new TextAsset(File.ReadAllText(Path.Combine(Engine.resourcesPath, path + file)));
			}
			else asset = (Object)Activator.CreateInstance(type, true);
			asset.name = Path.GetFileName(path);
			Engine.placeholders[key] = asset;
			return asset;
		}

		static Object Convert(Object asset, Type type)
		{
			if (type == null || type.IsInstanceOfType(asset)) return asset;
			var gameObject = asset as GameObject ?? (asset as Component)?.gameObject;
			if (gameObject is null) return null;
			return type == typeof(GameObject) ? gameObject : gameObject.GetComponent(type);
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public sealed class Sprite : Object { }

	public class Material : Object { }

	public sealed class AudioClip : Object
	{
		/// Seconds a play lasts; a blank placeholder lasts one second.
		public float length { get; set; } = 1f;
	}
}
