/*
 * Implements a checkbox row whose checked state lives in a private flag, and every change to it
 * animates the tint of the "Icon/Checked" image. A click on the Button on the same object plays a
 * click sound and flips the state through Toggle, which goes through the isChecked setter so the
 * animation runs on each click. SetText fills the title, hides an empty description and resizes
 * the row to match.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BradaLix.UI
{
    namespace Menu
    {
        /**
        * MenuCheckbox.
        *
        * @since 1.0.0
        * @version 1.0.0
        */
        public sealed class MenuCheckbox : MenuElement
        {
            /* Fields. *********************************************************/
            /** Private accessor */
            private bool checkedValue = false;

            /* Accessors. ******************************************************/
            /**
            * isChecked { get; set; }.
            *
            * @this {MenuCheckbox}
            * @since 1.0.0
            * @version 1.0.0
            */
            public bool isChecked
            {
                get
                {
                    return checkedValue;
                }

                set
                {
                    var icon = transform.Find("Icon/Checked").GetComponent<Image>();

                    // The tint runs from the icon's current color, so a change made mid-animation
                    // starts from where the fade is; a tween is started even when the new value
                    // equals the old one.
                    Tweens.TweenManager.AddTween(gameObject, "check", true, false, 0.3f,
                        Tweens.TweenEasing.EaseOutElastic, Tweens.Tween.CreateStepTint(icon,
                        icon.color, value ? Color.white : Extensions.whiteInvisible));

                    // The flag is stored right after the tween is queued, so the getter reports
                    // the new state at once, not when the animation ends.
                    checkedValue = value;
                }
            }

            /* Methods. ********************************************************/
            /**
            * SetText(string title, string description = "").
            *
            * @this {MenuCheckbox}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetText(string title, string description = "")
            {
                var dt = transform.Find("Description").GetComponent<Text>();

                dt.gameObject.SetActive(!string.IsNullOrEmpty(description));

                transform.Find("Title").GetComponent<Text>().text = title;
                dt.text = description;

                // Rows are 48 units tall without a description and 56 with one.
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    string.IsNullOrEmpty(description) ? 48 : 56);
            }

            /**
            * Toggle().
            *
            * @this {MenuCheckbox}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void Toggle()
            {
                isChecked = !isChecked;
            }

            /* Events. ********************************************************/
            /**
            * Start().
            *
            * @this {MenuCheckbox}
            * @since 1.0.0
            * @version 1.0.0
            */
            private void Start()
            {
                // The sound plays before the flip, e.g. an unchecked box becomes checked and its
                // icon tints toward white.
                GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserInterface.instance.PlayAudioClick(false);
                    Toggle();
                });
            }
        }
    }
}
