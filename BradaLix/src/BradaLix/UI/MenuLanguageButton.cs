/*
 * Presents one language choice: SetText fills the language title and greeting, SetButton marks the
 * entry selected or not, and AddButtonListener forwards clicks on the Button on the same object
 * together with this entry. Callers can pass reset to drop earlier listeners before adding the new
 * one, so refilling a list does not stack handlers.
 */
using BradaLix.Transactions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BradaLix.UI
{
    namespace Menu
    {
        /**
        * MenuLanguageButton.
        *
        * @since 1.0.0
        * @version 1.0.0
        */
        public sealed class MenuLanguageButton : MenuElement
        {
            /* Methods. ******************************************/
            /**
            * SetText(string title, string greeting).
            *
            * @this {MenuLanguageButton}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetText(string title, string greeting)
            {
                transform.Find("Title").GetComponent<Text>().text = title;
                transform.Find("Greeting").GetComponent<Text>().text = greeting;
            }

            /**
            * SetButton(bool value).
            *
            * @this {MenuLanguageButton}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetButton(bool value)
            {
                // Selected shows a white "Rect" background and the "Stroke" outline; unselected
                // makes the background fully transparent and hides the outline.
                transform.Find("Rect").GetComponent<RawImage>().color = (value ? Color.white : Color.clear);
                transform.Find("Stroke").gameObject.SetActive(value);
            }

            /**
            * AddButtonListener(UnityAction<MenuLanguageButton> action, bool reset = false).
            *
            * @this {MenuLanguageButton}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void AddButtonListener(UnityAction<MenuLanguageButton> action, bool reset = false)
            {
                var btn = GetComponent<Button>().onClick;

                if (reset)
                    btn.RemoveAllListeners();

                btn.AddListener(() =>
                {
                    // Passing this lets one handler tell which language entry was clicked.
                    action.Invoke(this);
                });
            }
        }
    }
}
