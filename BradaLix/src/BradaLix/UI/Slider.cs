/*
 * Implements a horizontal, page-by-page carousel on top of a ScrollRect: each inserted element is
 * wrapped in a "Tile-" object that spans one window width, and a row of point indicators matches
 * the tiles one-for-one by sibling index. Drag end, arrow clicks and point clicks all end in
 * SlideTo, which snaps the content to a page, highlights its point, hides the arrow at either end
 * and fires OnSlide when the page changes. DoCalculation lays the tiles out, and a layout pass is
 * requested on every window resize. index holds the current page and is -1 until the first slide
 * or after Reset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BradaLix.UI
{
    namespace Menu
    {
        /**
        * Slider.
        *
        * @since 1.0.0
        * @version 1.0.0
        */
        [RequireComponent(typeof(ScrollRect))]
        public sealed class Slider : MenuLayout
        {
            /* Fields. ********************************************************/
            /** Left button for the carousel. */
            [SerializeField] private RectTransform slideLeftButton = null;

            /** Right button for the carousel. */
            [SerializeField] private RectTransform slideRightButton = null;

            /** Points of the carousel. */
            [SerializeField] private RectTransform points = null;

            /// <summary>
            /// True between OnBeginDrag and OnEndDrag; while it holds, OnUpdate adds each frame's
            /// Time.deltaTime to draggingTime.
            /// </summary>
            private bool isDragging;

            private float pointerPosition;

            /// <summary>
            /// Seconds spent dragging, used as the divisor for the swipe velocity in OnEndDrag.
            /// </summary>
            private float draggingTime;

            /// <summary>
            /// Current page; -1 means none yet, which makes DoCalculation snap to page 0 and makes
            /// the first SlideTo fire OnSlide.
            /// </summary>
            private int index = -1;

            /* Events. ********************************************************/
            /**
            * OnSlide(int index, string name).
            *
            * Event invoked when the slider moves to another element.
            */
            public UnityAction<int, string> OnSlide = (int index, string name) => { return; };

            /* Methods. *******************************************************/
            /**
            * SetEnabled(bool enabled).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetEnabled(bool enabled)
            {
                GetComponent<ScrollRect>().enabled = enabled;
            }

            /**
            * OnBeginDrag.
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void OnBeginDrag()
            {
                // Any running scroll tween is stopped so it does not keep moving the content
                // during the drag.
                Tweens.TweenManager.StopTweens(content.gameObject);

                pointerPosition = Input.mousePosition.x;

                draggingTime = 0;
                isDragging = true;
            }

            /**
            * OnEndDrag.
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void OnEndDrag()
            {
                isDragging = false;

                // Gives the content x under the viewport's horizontal center, clamped to the
                // content width; e.g. with a 400 wide window and content at x -650 this is 200 +
                // 650 = 850, so the page under the center is floor(850 / 400) = 2.
                float contentX = (Window.width / 2) - content.anchoredPosition.x;

                if (contentX < 0) contentX = 0;

                if (contentX > content.rect.width)
                    contentX = content.rect.width;

                int toIndex = Mathf.FloorToInt(contentX / Window.width);

                // Positive when the pointer moved left; dividing by the drag time gives pixels per
                // second, e.g. 120 px in 0.05 s is 2400.
                float deltaPosition = pointerPosition - Input.mousePosition.x;
                float velocity = deltaPosition / draggingTime;

                // A fast flick that did not carry the center onto another page still moves one
                // page in the flick's direction: above 1800 a leftward flick goes to the next page
                // and a rightward one to the previous.
                if (toIndex == index && Mathf.Abs(velocity) > 1800)
                    toIndex += (int)Mathf.Sign(velocity);

                // The flick can step past either end, so the target is clamped to the existing
                // tiles.
                if (toIndex < 0) toIndex = 0;

                if (toIndex >= content.childCount)
                    toIndex = (content.childCount - 1);

                SlideTo(toIndex);
            }

            /**
            * Reset.
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void Reset()
            {
                // Only the tracking state is cleared; tiles and points stay, and the next
                // DoCalculation snaps back to page 0.
                index = -1;

                isDragging = false;

                pointerPosition = 0;
                draggingTime = 0;
            }

            /**
            * SlideTo(int to, float animateDuration = 0.4f).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SlideTo(int to, float animateDuration = 0.4f)
            {
                // Page n sits at x = -n times the window width, e.g. page 2 in a 400 wide window
                // at -800, matching the widths DoCalculation gives each tile.
                to = Mathf.Clamp(to, 0, content.childCount - 1);

                Vector2 fromPosition = content.anchoredPosition;
                Vector2 toPosition = Vector2.left * Window.width * to;

                float scrollX = Mathf.Round(fromPosition.x);

                // The content is only moved when its rounded x lies between 0 and the last page's
                // position, e.g. 0 to -1200 for four pages of 400; outside that span it is left
                // alone, while points, index and arrows below are still updated.
                if (scrollX <= 0f && scrollX >= (1 - content.childCount) * Window.width)
                {
                    // A zero or negative duration jumps straight to the target instead of
                    // tweening.
                    if (animateDuration > 0f)
                    {
                        var tween = Tweens.Tween.CreateStepTranslate(content, fromPosition, toPosition);

                        Tweens.TweenManager.AddTween(content.gameObject, "horizontalScroll", true, false,
                             animateDuration, Tweens.TweenEasing.EaseOutQuad, tween, null);
                    }
                    else
                    {
                        content.anchoredPosition = toPosition;
                    }
                }

                // The target page's point is drawn fully white and every other point at alpha 0.2.
                for (int i = 0; i < points.childCount; i++)
                {
                    var point = points.GetChild(i).GetComponent<RawImage>();
                    var pc = Color.white;

                    if (i != to)
                        pc.a = 0.2f;

                    point.color = pc;
                }

                /* Trigger the OnSlide when the new index is different from the current. */
                if (to != index)
                {
                    // GetElementAt returns the element inside the tile, so OnSlide receives the
                    // element's own name, not the "Tile-" name.
                    var element = GetElementAt(to);

                    OnSlide.Invoke(to, element.name);

                    index = to;
                }

                // Arrows scale to 0 at their end and to 1 elsewhere, e.g. on page 0 the left arrow
                // shrinks away and on the last page the right one does.
                Tweens.TweenManager.AddTween(slideLeftButton.gameObject, "scale", true, false, 0.2f,
                    Tweens.TweenEasing.EaseOutElastic, Tweens.Tween.CreateStepScale2D(slideLeftButton,
                    slideLeftButton.localScale.x, to <= 0 ? 0f : 1f));

                Tweens.TweenManager.AddTween(slideRightButton.gameObject, "scale", true, false, 0.2f,
                    Tweens.TweenEasing.EaseOutElastic, Tweens.Tween.CreateStepScale2D(slideRightButton,
                    slideRightButton.localScale.x, to >= content.childCount - 1 ? 0f : 1f));
            }

            /**
            * SlideTo(string to, float animateDuration = 0.4f).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SlideTo(string to, float animateDuration = 0.4f)
            {
                SlideTo(GetIndexOf("Tile-" + to), animateDuration);
            }

            /**
            * ForceSlideTo(int to).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void ForceSlideTo(int to)
            {
                // Turning the ScrollRect off and back on around the instant jump clears its scroll
                // velocity, so no leftover inertia carries the content away from the new page.
                SetEnabled(false);
                SlideTo(to, 0f);
                SetEnabled(true);
            }

            /**
            * ForceSlideTo(string to).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void ForceSlideTo(string to)
            {
                SetEnabled(false);
                SlideTo(to, 0f);
                SetEnabled(true);
            }

            /**
            * SlideBy(int steps, float animateDuration = 0.4f).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SlideBy(int step, float animateDuration = 0.4f)
            {
                // Returns early when the clamped target equals the current page, e.g. pressing the
                // right arrow on the last page does nothing; otherwise SlideTo clamps the target
                // again itself.
                int to = Mathf.Clamp(index + step, 0, this.childCount - 1);

                if (index == to) return;

                SlideTo(index + step, animateDuration);
            }

            /**
            * OnSlideClick(int steps).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void OnSlideClick(int step)
            {
                SlideBy(step);
            }

            /**
            * GetEnumerator().
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public override IEnumerator<RectTransform> GetEnumerator()
            {
                // Each content child is a tile, so enumeration yields the element inside it rather
                // than the tile.
                foreach (Transform child in content)
                {
                    yield return child.GetChild(0) as RectTransform;
                }
            }

            /**
            * EmptyContent(int startIndex = 0).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public override void EmptyContent(int startIndex = 0)
            {
                // Object.Destroy is deferred to the end of the frame, so childCount does not
                // shrink while the loop runs and the same startIndex applies to tiles and their
                // points.
                for (int i = startIndex; i < content.childCount; i++)
                {
                    Transform child = content.GetChild(i);
                    Object.Destroy(child.gameObject);
                }

                for (int i = startIndex; i < points.childCount; i++)
                {
                    Transform child = points.GetChild(i);
                    Object.Destroy(child.gameObject);
                }

                content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);
                content.anchoredPosition = Vector2.zero;
            }

            /**
            * GetElement(string name).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public override RectTransform GetElement(string name)
            {
                return base.GetElement("Tile-" + name).GetChild(0) as RectTransform;
            }

            /**
            * GetElementAt(int index).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public override RectTransform GetElementAt(int index)
            {
                return base.GetElementAt(index).GetChild(0) as RectTransform;
            }

            /**
            * Insert(RectTransform element, int index = -1, bool recalculate = false).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            public override void Insert(RectTransform element, int index = -1, bool recalculate = false)
            {
                index = index < 0 ? content.childCount : Mathf.Min(content.childCount, index);

                // The element moves into a new tile from the shared prefab, keeping its local
                // layout, and the tile is what the base layout inserts at the clamped index.
                var tile = Utils.Instantiate<RectTransform>(UserInterface.instance.tilePrefab, "Tile-" + element.name, transform);

                element.SetParent(tile, false);

                base.Insert(tile, index, recalculate);
            }

            /**
            * DoCalculation().
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            protected override void DoCalculation()
            {
                float contentX = 0;

                for (int i = 0; i < content.childCount; i++)
                {
                    var element = content.GetChild(i) as RectTransform;

                    if (!element.gameObject.activeSelf) continue;

                    var menuElement = element.GetComponent<MenuElement>();

                    // Every active tile gets one window width minus its margins and the next tile
                    // starts a full window width later, e.g. at width 400 with margins of 16 a
                    // tile sits at x 16 with width 368 and the next starts at 400.
                    float width = Window.width;
                    float ml = 0, mr = 0;

                    if (menuElement != null)
                    {
                        ml = menuElement.marginLeft;
                        mr = menuElement.marginRight;
                    }

                    contentX += ml;
                    width -= ml + mr;

                    element.anchoredPosition = Vector2.right * contentX;
                    element.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

                    contentX += width + mr;
                }

                // Before any page has been chosen the content snaps to page 0 without animation.
                if (index < 0)
                    SlideTo(0, 0f);

                content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentX);

                CalculatePoints();
            }

            /**
            * OnAwake().
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            protected override void OnAwake()
            {
                // Tile widths and page positions depend on Window.width, so every resize triggers
                // a new layout pass.
                Window.OnResize += (float width, float height, float density) =>
                {
                    Calculate(false);
                };
            }

            /**
            * OnUpdate().
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            protected override void OnUpdate()
            {
                if(isDragging)
                    draggingTime += Time.deltaTime;
            }

            /**
            * OnInsert(RectTransform element, int position).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            protected override void OnInsert(RectTransform element, int position)
            {
                position = position < 0 ? points.childCount : Mathf.Min(points.childCount, position);

                var point = Utils.Instantiate<RectTransform>(UserInterface.instance.pointPrefab, "Point-" + position, points);

                point.SetSiblingIndex(position);

                point.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The sibling index is read at click time, not captured, so the point still
                    // targets its page after earlier points are added or removed.
                    var to = point.GetSiblingIndex();

                    if (index != to)
                        SlideTo(to);
                });
            }

            /**
            * OnRemove(RectTransform element).
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            protected override void OnRemove(RectTransform element)
            {
                // Points and tiles share sibling indices, so the point at the removed tile's index
                // is destroyed.
                Object.Destroy(points.GetChild(element.GetSiblingIndex()).gameObject);
            }

            /**
            * CalculatePoints().
            *
            * @this {Slider}
            * @since 1.0.0
            * @version 1.0.0
            */
            private void CalculatePoints()
            {
                int count = points.childCount;

                // Points are 32 wide with gaps of 8 and must fit in the window width minus 32;
                // e.g. 12 points in a 360 window need 472, more than 328, so each shrinks to (328
                // - 88) / 12 = 20.
                float width = 32f;
                float overallWidth = (width * count) + ((count - 1) * 8);

                if (overallWidth > Window.width - 32f)
                {
                    width = ((Window.width - 32f) - (count - 1) * 8) / count;
                }

                float elementWidth = width + 8f;
                // The row is centered on x 0: with 20 wide points the step is 28 and the first
                // sits at (1 - 12) * 28 / 2 = -154.
                float start = ((1 - count) * elementWidth) / 2f;

                bool isFirst = true;

                for (int i = 0; i < count; i++)
                {
                    var point = points.GetChild(i) as RectTransform;

                    if (width < 32f)
                        point.sizeDelta = new Vector2(width, 2f);

                    point.anchoredPosition = Vector2.right * (start + (i * elementWidth));

                    if (point.GetComponent<RawImage>().color.a > 0.5f)
                        isFirst = false;
                }

                // If no point is highlighted yet, e.g. before any SlideTo, the first one is lit.
                if(isFirst && count > 0)
                    points.GetChild(0).GetComponent<RawImage>().color = Color.white;
            }
        }
    }
}
