/*
 * Wiki entry card that writes a sprite into its "Icon" child and the title and description into
 * "Title" and "Description"; the description defaults to empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BradaLix.UI.Menu
{
    public sealed class MenuWikiCard : MenuElement
    {
        public void SetIcon(Sprite sprite)
        {
            var icon = transform.Find("Icon").GetComponent<Image>();
            icon.sprite = sprite;
        }
        
        public void SetText(string title, string description = "")
        {
            var titleText = transform.Find("Title").GetComponent<Text>();
            titleText.text = title;
            
            var descriptionText = transform.Find("Description").GetComponent<Text>();
            descriptionText.text = description;
        }
    }
}
