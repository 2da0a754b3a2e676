// Stands in for the Unity engine: the host side (frames, lifecycle, pause, reset), not Unity API.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives behaviours the way a host would: each Frame advances Time, runs pending Starts, then
	/// Update, LateUpdate and animators over a snapshot of the components, then applies the
	/// destroys queued by Object.Destroy and clears GetKeyDown. Awake, OnEnable and OnDisable come
	/// from Refresh whenever activity changes, and callbacks are found by reflection and cached per
	/// type and name. There is no FixedUpdate, physics or rendering, unlike Unity.
	/// </summary>
	public static class Engine
	{
		/// Folder that holds the game's Resources.
		public static string resourcesPath;
		/// What the Android bridge answers for getDisplayMetrics().density.
		public static float density = 2f;
		public static List<string> openedUrls = new List<string>();
		public static bool quitRequested;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// Makes an asset loadable by Resources.Load; a prefab leaves the scene (it stays a template).
		public static void Register(string resourcePath, Object asset)
		{
			registered[resourcePath] = asset;
			var gameObject = asset as GameObject ?? (asset as Component)?.gameObject;
			if (gameObject is null) return;
			gameObject.asset = true;
			RefreshTree(gameObject);
		}

		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			var snapshot = components.ToArray();
			StartAll(snapshot);
			foreach (var c in snapshot)
				if (c is MonoBehaviour b && b.live && b.started && !b.destroyed) Call(b, "Update");
			foreach (var c in snapshot)
				if (c is MonoBehaviour b && b.live && b.started && !b.destroyed) Call(b, "LateUpdate");
			foreach (var c in snapshot)
				if (c is Animator a && !a.destroyed && a.isActiveAndEnabled) a.Advance(Time.deltaTime);
			ApplyDestroys();
			Input.EndFrame();
		}

		/// As in Unity, a pause reaches no behaviour whose Start has not run: pending Starts run first.
		public static void Pause(bool paused)
		{
			StartAll(components.ToArray());
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", paused);
		}

		/// Drops every object (no callbacks), registrations, Time, Input and the recorded host state.
		public static void Reset()
		{
			foreach (var o in objects) o.destroyed = true;
			foreach (var c in components) c.destroyed = true;
			objects.Clear();
			components.Clear();
			pendingDestroys.Clear();
			registered.Clear();
			placeholders.Clear();
			openedUrls.Clear();
			quitRequested = false;
			Time.Reset();
			Input.Reset();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			AudioListener.volume = 1f;
		}

		static void StartAll(Component[] snapshot)
		{
			foreach (var c in snapshot)
				if (c is MonoBehaviour b && b.live && !b.started && !b.destroyed)
				{
					b.started = true;
					Call(b, "Start");
				}
		}

		static void ApplyDestroys()
		{
			while (pendingDestroys.Count > 0)
			{
				var due = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (var obj in due)
				{
					if (obj is GameObject g) DestroyGameObject(g);
					else if (obj is Transform t) DestroyGameObject(t.gameObject);
					else if (obj is Component c) DestroyComponent(c);
					else obj.destroyed = true;
				}
			}
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		static void DestroyGameObject(GameObject g)
		{
			if (g.destroyed) return;
			foreach (var child in g.transform.children.ToArray()) DestroyGameObject(child.gameObject);
			foreach (var c in g.components.ToArray())
				if (!(c is Transform)) DestroyComponent(c);
			g.transform.parentTransform?.children.Remove(g.transform);
			g.transform.destroyed = true;
			g.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour b)
			{
				if (b.live)
				{
					b.live = false;
					Call(b, "OnDisable");
				}
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.gameObject.components.Remove(c);
			c.destroyed = true;
		}

		internal static void RefreshTree(GameObject gameObject)
		{
			foreach (var c in gameObject.components.ToArray())
				if (c is MonoBehaviour b) Refresh(b);
			foreach (var child in gameObject.transform.children.ToArray()) RefreshTree(child.gameObject);
		}

		/// Awake once the object is active; OnEnable/OnDisable as it becomes live or not.
		internal static void Refresh(MonoBehaviour b)
		{
			if (b.destroyed) return;
			if (!b.awoken && b.gameObject.activeInHierarchy)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			bool live = !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
			if (live == b.live) return;
			b.live = live;
			Call(b, live ? "OnEnable" : "OnDisable");
		}

		/// Calls a method by name (private too) with no argument or the one given, as SendMessage does.
		/// As in Unity, an exception is logged (standard error) and the frame goes on.
		internal static void Call(MonoBehaviour b, string name, object value = null)
		{
			var type = b.GetType();
			if (!methods.TryGetValue((type, name), out var method))
			{
				// The search stops at MonoBehaviour and takes the first method of that name with
				// at most one parameter.
				for (var t = type; method is null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) { method = m; break; }
				methods[(type, name)] = method;
			}
			if (method is null) return;
			try
			{
				method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine($"{type.Name}.{name}: {e.InnerException}");
			}
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			// Unity's timeScale does not exist here, so time and unscaledTime always advance
			// together.
			deltaTime = dt;
			unscaledTime += dt;
			time += deltaTime;
			frameCount++;
		}
		internal static void Reset()
		{
			time = deltaTime = unscaledTime = 0f;
			frameCount = 0;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; }
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

		/// Host: a key goes down or up; GetKeyDown holds for the next frame.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && held.Add(key)) pressed.Add(key);
			if (!down) held.Remove(key);
		}
		internal static void EndFrame()
		{
			pressed.Clear();
		}
		internal static void Reset()
		{
			held.Clear();
			EndFrame();
			mousePosition = acceleration = Vector3.zero;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values settable by the host, not read from a device.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "Stand-in device";
	}

	public static class Application
	{
		public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UnityEngine-stand-in");
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>
		/// Only records the address; Unity would open it.
		/// </summary>
		public static void OpenURL(string url) => Engine.openedUrls.Add(url);
		/// <summary>
		/// Only sets a flag; Unity would close the application.
		/// </summary>
		public static void Quit() => Engine.quitRequested = true;
	}
}
