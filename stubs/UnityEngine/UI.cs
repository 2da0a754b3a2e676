// Stands in for the Unity engine's UI (UnityEngine.UI): components that hold state; Button.onClick is a real event.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public sealed class Text : Graphic
	{
		public string text { get; set; } = "";
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; } = 14;

		/// Estimate: lines (explicit and wrapped at about half a font size per character) times the font size.
		public float preferredHeight
		{
			get
			{
				if (string.IsNullOrEmpty(text)) return 0f;
				float width = rectTransform != null ? rectTransform.rect.width : 0f;
				int lines = 0;
				foreach (var line in text.Split('\n'))
					lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(line.Length * fontSize * 0.5f / width)) : 1;
				return lines * fontSize;
			}
		}
	}

	public sealed class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
		/// <summary>
		/// SetNativeSize does nothing in this stub, unlike Unity, which resizes the image's
		/// RectTransform to its sprite's native pixel size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public sealed class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public sealed class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public sealed class ScrollRect : MonoBehaviour
	{
		public RectTransform content { get; set; }
	}

	public sealed class CanvasScaler : MonoBehaviour
	{
		public float scaleFactor { get; set; } = 1f;
	}

	public sealed class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
	}
}
