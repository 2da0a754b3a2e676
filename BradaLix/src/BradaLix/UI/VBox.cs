/*
 * Stacks the active children of the scroll content top to bottom, adding top padding, any
 * MenuElement top and bottom margins and each height, then bottom padding, and sizes the content
 * to the result. SetContentHeight keeps the content at least as tall as the window height minus
 * topOffset. Unlike Slider, elements are direct children of the content, so enumeration and
 * lookups return them as they are.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BradaLix.UI
{
    namespace Menu
    {
        /**
        * VBox.
        *
        * @since 1.0.0
        * @version 1.0.0
        */
        [RequireComponent(typeof(ScrollRect))]
        public sealed class VBox : MenuLayout
        {
            /// <summary>
            /// Space above the first and below the last element, each added once in DoCalculation.
            /// </summary>
            [SerializeField] private float paddingTop = 0f;
            [SerializeField] private float paddingBottom = 0f;

            /// <summary>
            /// Height subtracted from the window height to get the minimum content height.
            /// </summary>
            [SerializeField] private float topOffset = 0f;

            /* Properties. ****************************************************/
            /**
            * childCount { get; }.
            *
            * @this {VBox}
            * @since 1.0.0
            * @version 1.0.0
            */
            public override int childCount
            {
                get
                {
                    // Counts every content child, including inactive ones that DoCalculation
                    // skips.
                    return content.childCount;
                }
            }

            /* Methods. *******************************************************/
            /**
            * GetEnumerator().
            *
            * @this {VBox}
            * @since 1.0.0
            * @version 1.0.0
            */
            public override IEnumerator<RectTransform> GetEnumerator()
            {
                foreach (RectTransform child in content)
                {
                    yield return child;
                }
            }

            /**
            * EmptyContent(int startIndex = 0).
            *
            * @this {VBox}
            * @since 1.0.0
            * @version 1.0.0
            */
            public override void EmptyContent(int startIndex = 0)
            {
                // Destroy is deferred to the end of the frame, so the loop bounds stay fixed while
                // it runs.
                for (int i = startIndex; i < content.childCount; i++)
                {
                    Transform child = content.GetChild(i);
                    Object.Destroy(child.gameObject);
                }

                content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);
                content.anchoredPosition = Vector2.zero;
            }

            /**
            * SetContentHeight(float value).
            *
            * @this {VBox}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetContentHeight(float value)
            {
                // E.g. a 136 tall stack in an 800 high window with topOffset 100 still gets a 700
                // tall content.
                content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    Mathf.Max(value, Window.height - topOffset));
            }

            /**
            * GetElementAt(int index).
            *
            * @this {VBox}
            * @since 1.0.0
            * @version 1.0.0
            */
            public override RectTransform GetElementAt(int index)
            {
                return base.GetElementAt(index);
            }

            /**
            * DoCalculation().
            *
            * @this {VBox}
            * @since 1.0.0
            * @version 1.0.0
            */
            protected override void DoCalculation()
            {
                float contentY = 0;

                contentY += paddingTop;

                for (int i = 0; i < content.childCount; i++)
                {
                    var element = content.GetChild(i) as RectTransform;

                    if (!element.gameObject.activeSelf) continue;

                    var menuElement = element.GetComponent<MenuElement>();

                    if (menuElement != null)
                        contentY += menuElement.marginTop;

                    // Children go downward at negative y, e.g. top padding 8 and margins of 4
                    // around rows 48 and 56 tall put them at y -12 and -68, and with bottom
                    // padding 8 the total is 136.
                    element.anchoredPosition = Vector2.down * contentY;

                    contentY += element.rect.height;

                    if (menuElement != null)
                        contentY += menuElement.marginBottom;
                }

                contentY += paddingBottom;

                SetContentHeight(contentY);
            }
        }
    }
}
