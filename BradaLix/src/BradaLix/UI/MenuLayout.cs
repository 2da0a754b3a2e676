using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BradaLix.UI.Menu
{
	/// <summary>
	/// Base of the menu layouts: the elements are the children of its ScrollRect's content, and
	/// DoCalculation places them.
	/// </summary>
	public abstract class MenuLayout : MonoBehaviour
	{
		/// <summary>
		/// The content's child count when the elements were last placed; -1 before the first time.
		/// </summary>
		private int calculatedCount = -1;
		private bool isCalculationPending = false;
		//Properties:
		public RectTransform content => GetComponent<ScrollRect>().content;
		public virtual int childCount => content.childCount;
		//Public:
		public virtual IEnumerator<RectTransform> GetEnumerator()
		{
			foreach (RectTransform child in content)
			{
				yield return child;
			}
		}
		public abstract void EmptyContent(int startIndex = 0);
		public virtual RectTransform GetElement(string name)
		{
			return content.Find(name) as RectTransform;
		}
		public virtual RectTransform GetElementAt(int index)
		{
			return content.GetChild(index) as RectTransform;
		}
		/// <summary>
		/// Index of the content's child with that name; -1 when there is none.
		/// </summary>
		public int GetIndexOf(string name)
		{
			Transform element = content.Find(name);
			return element == null ? -1 : element.GetSiblingIndex();
		}
		/// <summary>
		/// A negative index appends; anything past the end appends too.
		/// </summary>
		public virtual void Insert(RectTransform element, int index = -1, bool recalculate = false)
		{
			index = index < 0 ? content.childCount : Mathf.Min(content.childCount, index);
			element.SetParent(content, false);
			element.SetSiblingIndex(index);
			OnInsert(element, index);
			if (recalculate)
				Calculate();
		}
		/// <summary>
		/// Places the elements now, or (false) in the next frame, after this frame's destroys.
		/// </summary>
		public void Calculate(bool immediately = true)
		{
			if (immediately)
				Place();
			else
				isCalculationPending = true;
		}
		//Private:
		private void Place()
		{
			DoCalculation();
			calculatedCount = content.childCount;
		}
		//Hooks:
		protected abstract void DoCalculation();
		protected virtual void OnAwake() { }
		protected virtual void OnUpdate() { }
		protected virtual void OnInsert(RectTransform element, int position) { }
		protected virtual void OnRemove(RectTransform element) { }
		//Events:
		private void Awake()
		{
			OnAwake();
		}
		private void Update()
		{
			OnUpdate();
			// Elements destroyed in a frame stay children until it ends, so a layout placed while
			// they were there is placed again once they are gone (an emptied one has nothing to place).
			int count = content.childCount;
			if (isCalculationPending || (calculatedCount >= 0 && count > 0 && count != calculatedCount))
			{
				isCalculationPending = false;
				Place();
			}
		}
	}
}
