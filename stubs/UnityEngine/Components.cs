// Stands in for the Unity engine: components that only hold state (renderers, collider, audio, particles, camera, canvas group).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Components here only hold state: nothing is drawn, heard or simulated, and AudioSource
	/// timing follows Time.unscaledTime rather than real playback.
	/// </summary>
	public class Renderer : Component
	{
		public Material material { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class BoxCollider2D : Behaviour { }

	public sealed class AudioSource : Behaviour
	{
		float startedAt = float.NegativeInfinity, oneShotUntil = float.NegativeInfinity;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		/// A clip plays for its length (unscaled time) unless looped.
		public bool isPlaying => (clip != null && (loop ? startedAt > float.NegativeInfinity : Time.unscaledTime < startedAt + clip.length)) || Time.unscaledTime < oneShotUntil;

		public void Play() => startedAt = Time.unscaledTime;
		public void Stop()
		{
			startedAt = oneShotUntil = float.NegativeInfinity;
		}
		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) oneShotUntil = Math.Max(oneShotUntil, Time.unscaledTime + clip.length);
		}
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}

	public sealed class ParticleSystem : Component
	{
		float gravityModifierMultiplier, rateOverTimeMultiplier = 1f;

		public bool isPlaying { get; private set; }
		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;

		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }
			public float gravityModifierMultiplier { get => system.gravityModifierMultiplier; set => system.gravityModifierMultiplier = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public float rateOverTimeMultiplier { get => system.rateOverTimeMultiplier; set => system.rateOverTimeMultiplier = value; }
		}
	}

	public sealed class ParticleSystemRenderer : Renderer { }

	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		/// The first live enabled camera.
		public static Camera main
		{
			get
			{
				// Unity returns the first enabled camera tagged MainCamera; with no tags here,
				// this takes the first live enabled camera in creation order.
				foreach (var c in Engine.components)
					if (c is Camera camera && !camera.destroyed && camera.isActiveAndEnabled) return camera;
				return null;
			}
		}
	}

	public sealed class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
	}
}
