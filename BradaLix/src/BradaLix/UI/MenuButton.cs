/*
 * Drives one menu button: callers fill its "Title" child text and show or hide its "Navigate"
 * child, while Start hooks a click sound onto the required Button. Both setters look up the
 * children by name on every call, so the prefab must keep those child names.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BradaLix.UI
{
    namespace Menu
    {
        /**
        * MenuButton.
        *
        * @since 1.0.0
        * @version 1.0.0
        */
        [RequireComponent(typeof(Button))]
        public sealed class MenuButton : MenuElement
        {
            /* Methods. ********************************************************/
            /**
            * SetTitle(string value).
            *
            * @this {MenuButton}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetTitle(string value)
            {
                transform.Find("Title").GetComponent<Text>().text = value;
            }

            /**
            * SetNavigation(bool value).
            *
            * @this {MenuButton}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetNavigation(bool value)
            {
                transform.Find("Navigate").gameObject.SetActive(value);
            }

            /* Events. ********************************************************/
            /**
            * Start().
            *
            * @this {MenuButton}
            * @since 1.0.0
            * @version 1.0.0
            */
            private void Start()
            {
                // This listener only plays the click sound; any other click behaviour has to be
                // added to the same Button separately.
                GetComponent<Button>().onClick.AddListener(() => 
                {
                    UserInterface.instance.PlayAudioClick(false);
                });
            }
        }
    }
}
