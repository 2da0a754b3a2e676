/*
 * Wraps a mineral button prefab. Setters and a getter reach child objects by path ("Title",
 * "Icon", "Button", "Button/Label"), and a fade tween lets the owner remove the button once it has
 * disappeared.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Tweens;

namespace BradaLix.UI.Menu
{
    public sealed class MenuMineralButton : MenuElement
    {
        public void FadeOut(UnityAction onComplete = null)
        {
            var group = GetComponent<CanvasGroup>();
            // Fades the CanvasGroup to zero over 0.2 seconds; MenuInventory destroys the object in
            // onComplete.
            TweenManager.AddTween(gameObject, "fadeOut", true, false, 0.2f, TweenEasing.EaseInQuad, Tween.CreateStepAlpha(group, group.alpha, 0.0f), onComplete);
        }

        public void SetTitle(string value)
        {
            var titleText = transform.Find("Title").GetComponent<Text>();
            titleText.text = value;
        }
        
        public string GetTitle()
        {
            var titleText = transform.Find("Title").GetComponent<Text>();
            return titleText.text;
        }

        public void SetIcon(Sprite icon)
        {      
            var iconImage = transform.Find("Icon").GetComponent<Image>();
            iconImage.sprite = icon;
        }

        public void SetButtonLabel(string value)
        {
            var label = transform.Find("Button/Label").GetComponent<Text>();
            label.text = value.ToUpper();
        }
        
        /// <summary>
        /// The listener captures this button, so the handler learns which mineral was clicked. With
        /// reset, listeners added at runtime are cleared first.
        /// </summary>
        public void AddButtonListener(UnityAction<MenuMineralButton> action, bool reset = false)
        {
            var unityButton = transform.Find("Button").GetComponent<Button>();
            Button.ButtonClickedEvent unityEvent = unityButton.onClick;
            if (reset) unityEvent.RemoveAllListeners();
            unityEvent.AddListener(() => action(this));
        }
    }
}
