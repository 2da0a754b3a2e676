/*
 * Loads assets from Unity Resources, prefixing each path with a folder per asset kind. Resources
 * returns null for a missing asset, and the "as" casts give null for a wrong type.
 */
using UnityEngine;

namespace BradaLix
{
	public static class ResourceLoader
	{
		//Methods:
		public static AudioClip AudioClip(string path)
		{
			return Resources.Load($"Audios/{path}") as AudioClip;
		}
		public static RuntimeAnimatorController Controller(string path)
		{
			return Resources.Load($"Controllers/{path}") as RuntimeAnimatorController;
		}
		public static Material Material(string path)
		{
			return Resources.Load<Material>($"Materials/{path}");
		}
		public static Transform Prefab(string path)
		{
			return Resources.Load<Transform>($"Prefabs/{path}");
		}
		public static Sprite Sprite(string path)
		{
			return Resources.Load<Sprite>($"Sprites/{path}");
		}
		public static Sprite[] Sprites(string path)
		{
			return Resources.LoadAll<Sprite>($"Sprites/{path}");
		}
		public static Texture Texture(string path)
		{
			// Textures are read from the Sprites folder as well.
			return Resources.Load($"Sprites/{path}") as Texture;
		}
	}
}
