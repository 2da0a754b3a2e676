using System.Collections.Generic;
using UnityEngine;
using BradaLix.Collections;
using BradaLix.UI;
using Tweens;

namespace BradaLix
{
	public sealed class Environment: MonoBehaviour
	{
		//Constants:
		private const int levelRows= 100;
		private const float tileSize= 80f;
		private const float machineExtent= tileSize / 2f;
		private const float themeFadeDuration= 1f;
		private const float themeVolume= 0.6f;
		private const float tintSmoothTime= 1f;

		//Singleton:
		public static Environment equipped= null;

		[HideInInspector] public string slug;
		[HideInInspector] public Environments.Model model;
		[HideInInspector] public Sprite[] holesSprites;
		[HideInInspector] public Sprite concreteSprite;
		[HideInInspector] public AudioClip drillIdleAudioClip;
		[HideInInspector] public AudioClip artifactAudioClip;

		private AudioSource themeAudioSource;
		private Dictionary<int, Level> levels= new Dictionary<int, Level>();
		// The first level loads its rows, the others wait for it (Level.autoload false).
		private List<Level> queue= new List<Level>();
		private int machineLevel= -1;
		private Dictionary<string, Transform> buildings= new Dictionary<string, Transform>();
		private string building= null;
		private Color skyColor;
		private Color shellColor;
		private Color skyVelocity;
		private Color shellVelocity;

		//Properties:
		public int iterations
		{
			get
			{
				return 50;
			}
		}

		// Centres the columns on x 0: column 0 sits at -1960, column 49 at 1960.
		public float tileOffsetX
		{
			get
			{
				return (iterations - 1) * tileSize / 2f;
			}
		}

		// The loader share of one row: a whole level fills one milestone.
		public float asyncProgress
		{
			get
			{
				return 1f / levelRows;
			}
		}

		//Public:
		/// <summary>
		/// Replaces the world on screen: the old one is destroyed (its levels save on destroy) and
		/// the named one starts loading the levels around the machine.
		/// </summary>
		public static void Create(string slug)
		{
			if(equipped != null) Destroy(equipped.gameObject);
			Transform child= Utils.Instantiate<Transform>(Brain.instance.environmentPrefab, "Environment-"+ slug);
			equipped= child.GetComponent<Environment>();
			equipped.Prepare(slug);
		}

		public bool HasLevel(int index)
		{
			return levels.ContainsKey(index);
		}

		/// <summary>
		/// Level index sits 100 rows (8000 units) below level index - 1. asyncStep 1 creates its rows
		/// top down, -1 bottom up.
		/// </summary>
		public void CreateLevel(int index, int asyncStep)
		{
			if(levels.ContainsKey(index)) return;
			GameObject child= new GameObject("Level-"+ index);
			child.transform.SetParent(transform, false);
			child.transform.localPosition= new Vector3(0, -index * levelRows * tileSize, 0);
			Level level= child.AddComponent<Level>();
			level.environment= this;
			level.index= index;
			level.asyncStep= asyncStep;
			level.autoload= queue.Count == 0;
			queue.Add(level);
			levels.Add(index, level);
		}

		public void LevelLoaded(int index)
		{
			queue.Remove(levels[index]);
			if(queue.Count > 0) queue[0].Load();

			// A loader opened without milestones (a teleport) waits for the machine's level.
			PrettyLoader loader= UserInterface.instance.loader;
			if(index == machineLevel && loader.isOpened && !loader.isLoading) loader.Hide();
		}

		/// <summary>
		/// Keeps the machine's level and its neighbours: the far ones are let go, the missing ones
		/// queued (the machine's first, then the one below, then the one above).
		/// </summary>
		public void ResetLevelsQueue()
		{
			machineLevel= Machine.equipped != null ? Mathf.Max(Machine.equipped.absoluteY, 0) / levelRows : 0;

			List<Level> far= new List<Level>();
			foreach(Level level in levels.Values)
			{
				if(level.index < machineLevel - 1 || level.index > machineLevel + 1) far.Add(level);
			}
			foreach(Level level in far) LetGo(level);

			CreateLevel(machineLevel, 1);
			CreateLevel(machineLevel + 1, 1);
			if(machineLevel > 0) CreateLevel(machineLevel - 1, -1);
		}

		public Tile GetTile(int index, int x, int y)
		{
			Level level= FindLevel(ref index, ref y);
			return level != null ? level.GetTile(x, y) : null;
		}

		public bool IsTunnel(int index, int x, int y)
		{
			Level level= FindLevel(ref index, ref y);
			return level != null && level.IsTunnel(x, y);
		}

		public void CreateTunnel(int index, int x, int y)
		{
			Level level= FindLevel(ref index, ref y);
			if(level != null) level.CreateTunnel(x, y);
		}

		public void CreateExplosion(int index, int x, int y, float animationOffset)
		{
			Level level= FindLevel(ref index, ref y);
			if(level != null) level.CreateExplosion(x, y, animationOffset);
		}

		public void FadeInThemeAudio(float duration, float volume)
		{
			float initialVolume= themeAudioSource.volume;
			TweenManager.AddTween(gameObject, "fadeThemeAudio", true, false, duration, TweenEasing.Linear, delegate(float delta, float spent)
			{
				themeAudioSource.volume= Mathf.Lerp(initialVolume, volume, delta);
			}, null);

			themeAudioSource.Play();
		}

		public void FadeOutThemeAudio(float duration)
		{
			float initialVolume= themeAudioSource.volume;
			TweenManager.AddTween(gameObject, "fadeThemeAudio", true, false, duration, TweenEasing.Linear, delegate(float delta, float spent)
			{
				themeAudioSource.volume= Mathf.Lerp(initialVolume, 0f, delta);
			}, delegate
			{
				themeAudioSource.Stop();
			});
		}

		//Private:
		private void Prepare(string slug)
		{
			this.slug= slug;
			model= Environments.models[slug];
			concreteSprite= ResourceLoader.Sprite(model.concreteResource);
			holesSprites= ResourceLoader.Sprites("Tiles/"+ model.nature +"/Holes");
			drillIdleAudioClip= ResourceLoader.AudioClip("Tiles/"+ model.nature +"/Drill-Idle");
			artifactAudioClip= ResourceLoader.AudioClip("Tiles/"+ model.nature +"/Artifact");

			themeAudioSource= gameObject.AddComponent<AudioSource>();
			themeAudioSource.clip= ResourceLoader.AudioClip(model.musicResource);
			themeAudioSource.loop= true;
			themeAudioSource.volume= 0f;
			if(!UserInterface.instance.menu.isOpened) FadeInThemeAudio(themeFadeDuration, themeVolume);

			foreach(KeyValuePair<string, Environments.Building> pair in model.buildings) CreateBuilding(pair.Key, pair.Value);

			ResetLevelsQueue();
			// An open loader (the splash) waits for the levels queued here.
			if(UserInterface.instance.loader.isOpened) UserInterface.instance.loader.Reset(false, levels.Count);

			GetTint(out skyColor, out shellColor);
			Brain.instance.TintBackground(skyColor, shellColor);
		}

		private void CreateBuilding(string name, Environments.Building data)
		{
			GameObject child= new GameObject("Building-"+ name);
			child.transform.SetParent(transform, false);
			child.transform.localPosition= new Vector3(data.position.x, data.position.y, 1f);
			SpriteRenderer renderer= child.AddComponent<SpriteRenderer>();
			renderer.sprite= ResourceLoader.Sprite(data.resource);
			if(data.graphic == Environments.Building.Graphic.Animation)
			{
				Animator animator= child.AddComponent<Animator>();
				animator.runtimeAnimatorController= ResourceLoader.Controller(data.resource);
			}
			buildings.Add(name, child.transform);
		}

		// Moves a row outside 0..99 into the neighbouring level (row -1 is row 99 of the level
		// above). Only a level loading or loaded has read its table.
		private Level FindLevel(ref int index, ref int y)
		{
			int shift= Mathf.FloorToInt(y / (float) levelRows);
			index+= shift;
			y-= shift * levelRows;
			if(!levels.ContainsKey(index)) return null;
			Level level= levels[index];
			return level.isLoaded || level.asyncPosition >= 0 ? level : null;
		}

		// A level never started is given its rows first, so Level.Destroy has a range to finish.
		private void LetGo(Level level)
		{
			if(!level.isLoaded && level.asyncPosition < 0) level.Load();
			level.Destroy();
			bool wasLoading= queue.IndexOf(level) == 0;
			queue.Remove(level);
			levels.Remove(level.index);
			if(wasLoading && queue.Count > 0) queue[0].Load();
		}

		// The shell takes the colour of the machine's layer (level 1 earth .. level 7 cave).
		private void GetTint(out Color sky, out Color shell)
		{
			Color32[] shells= model.colors.shell;
			sky= model.colors.sky[1];
			shell= shells[Mathf.Clamp(machineLevel - 1, 0, shells.Length - 1)];
		}

		//Events:
		private void Update()
		{
			if(equipped != this || Machine.equipped == null) return;
			Machine machine= Machine.equipped;

			if(Mathf.Max(machine.absoluteY, 0) / levelRows != machineLevel) ResetLevelsQueue();

			Color skyTarget;
			Color shellTarget;
			GetTint(out skyTarget, out shellTarget);
			skyColor= Extensions.SmoothDamp(skyColor, skyTarget, ref skyVelocity, tintSmoothTime);
			shellColor= Extensions.SmoothDamp(shellColor, shellTarget, ref shellVelocity, tintSmoothTime);
			Brain.instance.TintBackground(skyColor, shellColor);

			// The machine (one tile large) overlapping a building's area is inside it.
			Vector3 position= machine.transform.position - transform.position;
			string inside= null;
			foreach(KeyValuePair<string, Environments.Building> pair in model.buildings)
			{
				Environments.Building b= pair.Value;
				buildings[pair.Key].localPosition= new Vector3(b.position.x, b.position.y + Mathf.Sin(Time.time) * b.floating, 1f);
				if(Mathf.Abs(position.x - b.position.x) < b.size.x / 2f + machineExtent && Mathf.Abs(position.y - b.position.y) < b.size.y / 2f + machineExtent) inside= pair.Key;
			}

			Steering steering= UserInterface.instance.steering;
			if(building != null && building != inside && steering != null) steering.OnBuildingExit(building);
			building= inside;
			if(building != null && steering != null) steering.OnBuildingStay(building);
		}
	}
}
