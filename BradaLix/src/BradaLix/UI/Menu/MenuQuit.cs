/*
 * Quit confirmation section: it relocalizes the panel's hint text on language change and, on
 * focus, sets the toolbar title with the flag false where other sections pass true.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BradaLix.UI.Menu
{
    public sealed class MenuQuit : MenuSection
    {
        public override void OnLanguageChange(string value)
        {
            var page = GetPage(MenuSection.pagePanel);
            var hintText = page.Find("Hint").GetComponent<Text>();
            hintText.text = Localization.Get("quit_hint");
        }

        public override void OnFocus(string page)
        {
            UserInterface.instance.menu.SetToolbar(Localization.Get("quit_title"), false);
        }
    }
}
