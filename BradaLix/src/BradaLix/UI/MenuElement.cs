using UnityEngine;

namespace BradaLix.UI
{
    namespace Menu
    {
        /**
        * MenuElement.
        *
        * @since 1.0.0
        * @version 1.0.0
        */
        [DisallowMultipleComponent]
        public class MenuElement : MonoBehaviour
        {
            /* Fields. ********************************************************/
            /** Top margin of the element. */
            public float marginTop = 0f;

            /** Right margin of the element. */
            public float marginRight = 0f;

            /** Bottom margin of the element. */
            public float marginBottom = 0f;

            /** Left margin of the element. */
            public float marginLeft = 0f;

            /* Properties. *****************************************/
            /**
            * rectTransform { get; }.
            *
            * @this {MenuElement}
            * @since 1.0.0
            * @version 1.0.0
            */
            public RectTransform rectTransform
            {
                get
                {
                    // This is null when the object has no RectTransform.
                    return transform as RectTransform;
                }
            }

            /* Methods. ********************************************/
            /**
            * SetMargins(float top, float right, float bottom, float left).
            *
            * @this {MenuElement}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetMargins(float top, float right, float bottom, float left)
            {
                marginTop = top;
                marginRight = right;
                marginBottom = bottom;
                marginLeft = left;
            }

            /**
            * SetMargins(float vertical, float horizontal).
            *
            * @this {MenuElement}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetMargins(float vertical, float horizontal)
            {
                // The vertical value sets top and bottom, and the horizontal value sets left and
                // right.
                SetMargins(vertical, horizontal, vertical, horizontal);
            }

            /**
            * SetMargins(float top, float horizontal, float bottom).
            *
            * @this {MenuElement}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetMargins(float top, float horizontal, float bottom)
            {
                SetMargins(top, horizontal, bottom, horizontal);
            }

            /**
            * SetMargins(float value).
            *
            * @this {MenuElement}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetMargins(float value)
            {
                SetMargins(value, value, value, value);
            }
        }
    }
}
