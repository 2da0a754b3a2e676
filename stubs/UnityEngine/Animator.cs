// Stands in for the Unity engine: Animator with controllers made of clips, bool parameters and animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; internal set; }
		internal string boolParameter;
		internal (float time, string method)[] events;
	}

	public struct AnimatorClipInfo
	{
		public AnimatorClipInfo(AnimationClip clip) { this.clip = clip; }
		public AnimationClip clip { get; }
	}

	/// The first clip added is the default state; a clip tied to a bool parameter plays while it is true.
	public sealed class RuntimeAnimatorController : Object
	{
		internal readonly List<AnimationClip> clips = new List<AnimationClip>();

		public RuntimeAnimatorController(string name) { objectName = name; }

		/// Stand-in only: a clip of the given length, played by Play(clip) or while boolParameter is true; each event calls its method (SendMessage) when the clip time passes it.
		public void AddClip(string clip, float length, string boolParameter, params (float time, string method)[] events)
		{
			clips.Add(new AnimationClip { objectName = clip, length = length, boolParameter = boolParameter, events = events });
		}
	}

	public sealed class Animator : Behaviour
	{
		RuntimeAnimatorController controller;
		[NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] AnimationClip current;
		[NonSerialized] float time;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get => controller;
			set
			{
				controller = value;
				current = null;
			}
		}

		AnimationClip playing
		{
			get
			{
				if (current is null && controller != null && controller.clips.Count > 0) Enter(Fallback(), 0f);
				return current;
			}
		}

		public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
		public void SetBool(string name, bool value)
		{
			bool was = GetBool(name);
			bools[name] = value;
			if (was == value || controller == null) return;
			var clip = controller.clips.Find(c => c.boolParameter == name);
			if (clip is null) return;
			if (value) Enter(clip, 0f);
			else if (playing == clip) Enter(Fallback(), 0f);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			var clip = controller?.clips.Find(c => c.objectName == stateName);
			if (clip is null) return;
			Enter(clip, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * clip.length);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
			playing is null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(playing) };

		void Enter(AnimationClip clip, float at)
		{
			current = clip;
			time = at;
		}

		AnimationClip Fallback()
		{
			foreach (var clip in controller.clips)
				if (clip.boolParameter != null && GetBool(clip.boolParameter)) return clip;
			return controller.clips.Find(c => c.boolParameter == null) ?? controller.clips[0];
		}

		/// Clips loop; events between the old and the new clip time are sent to the object's behaviours.
		internal void Advance(float dt)
		{
			var clip = playing;
			if (clip is null || dt <= 0f) return;
			float from = time, to = time + dt, length = clip.length;
			while (true)
			{
				float end = length > 0f ? Math.Min(to, length) : to;
				foreach (var e in clip.events)
					if (e.time >= from && (e.time < end || (to >= length && e.time <= length)))
					{
						gameObject.SendMessage(e.method);
						if (current != clip || destroyed) return;
					}
				if (length <= 0f || to < length) break;
				to -= length;
				from = 0f;
			}
			time = to;
		}
	}
}
