// Stands in for the Unity engine: Transform (hierarchy, translation-only positions) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent { get => parentTransform; set => SetParent(value, true); }
		public int childCount => children.Count;

		public Vector3 position
		{
			get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform is null ? value : value - parentTransform.position;
		}
		public Vector3 eulerAngles
		{
			// Parent and local angles are added axis by axis here, unlike Unity, which composes
			// rotations as quaternions. The two agree only for turns about a single axis.
			get => parentTransform is null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles;
			set => localEulerAngles = parentTransform is null ? value : value - parentTransform.eulerAngles;
		}
		public void Rotate(Vector3 eulers) => localEulerAngles += eulers;
		/// <summary>
		/// This adds axis times angle to the local Euler angles, unlike Unity, which turns the
		/// transform by angle degrees about the axis.
		/// </summary>
		public void Rotate(Vector3 axis, float angle) => Rotate(axis * angle);

		public void SetParent(Transform parent) => SetParent(parent, true);
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			var world = position;
			var angles = eulerAngles;
			parentTransform?.children.Remove(this);
			parentTransform = parent;
			parent?.children.Add(this);
			if (worldPositionStays)
			{
				position = world;
				eulerAngles = angles;
			}
			Engine.RefreshTree(gameObject);
		}

		public Transform GetChild(int index) => children[index];
		public Transform Find(string path)
		{
			var found = this;
			foreach (var part in path.Split('/'))
			{
				Transform next = null;
				foreach (var child in found.children)
					if (child.name == part) { next = child; break; }
				if (next is null) return null;
				found = next;
			}
			return found;
		}

		List<Transform> siblings => parentTransform?.children;
		/// <summary>
		/// A transform with no parent gives 0 here, and SetSiblingIndex does nothing for it, unlike
		/// Unity, which orders root objects within their scene.
		/// </summary>
		public int GetSiblingIndex() => siblings?.IndexOf(this) ?? 0;
		public void SetSiblingIndex(int index)
		{
			var list = siblings;
			if (list is null) return;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public IEnumerator GetEnumerator()
		{
			// By index, as Unity does.
			for (int i = 0; i < children.Count; i++) yield return children[i];
		}

		internal RectTransform ToRect()
		{
			var rect = new RectTransform { localPosition = localPosition, localScale = localScale, localEulerAngles = localEulerAngles };
			rect.owner = owner;
			rect.parentTransform = parentTransform;
			rect.children = children;
			foreach (var child in children) child.parentTransform = rect;
			if (!(parentTransform is null)) parentTransform.children[parentTransform.children.IndexOf(this)] = rect;
			owner.components[owner.components.IndexOf(this)] = rect;
			Engine.components.Add(rect);
			destroyed = true;
			return rect;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta;

		// Kept on localPosition: anchors are taken as meeting at the parent's pivot.
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		Vector2 parentSize => parentTransform is RectTransform p ? p.rect.size : Vector2.zero;

		public Rect rect
		{
			get
			{
				var size = Vector2.Scale(parentSize, anchorMax - anchorMin) + sizeDelta;
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
			set
			{
				var offset = value - offsetMin;
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
			}
		}
		public Vector2 offsetMax
		{
			get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
			set
			{
				var offset = value - offsetMax;
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, pivot);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			var delta = sizeDelta;
			delta[i] = size - parentSize[i] * (anchorMax[i] - anchorMin[i]);
			sizeDelta = delta;
		}
	}
}
