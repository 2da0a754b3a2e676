/*
 * A list row with a title, a description, an optional icon and badge, a label, an action button
 * and a progress bar. Setters move and resize child RectTransforms so the text makes room for the
 * icon and badge, and the row height follows the description. The three SetProgressValue overloads
 * pass a fraction, a count out of a maximum, or a done flag to the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Tweens;
using BradaLix.Transactions;

namespace BradaLix.UI.Menu
{
    public sealed class MenuProgress : MenuElement
    {
        [SerializeField] private RectTransform badgeTransform;
        [SerializeField] private RectTransform titleTransform;
        [SerializeField] private RectTransform descriptionTransform;
        [SerializeField] private RectTransform iconTransform;

        /// <summary>
        /// Public so handlers can shake it or reach its Button; SetButton and AddButtonListener
        /// also work through it.
        /// </summary>
        public RectTransform button;

        [SerializeField] private Progress progress;

        public void SlideOut(UnityAction onComplete = null)
        {
            var previousPosition = rectTransform.anchoredPosition;
            var nextPosition = rectTransform.anchoredPosition;
            nextPosition.x = Window.width;
            // Moves the row's x to the window width over 0.2 seconds, leaving y unchanged.
            TweenManager.AddTween(gameObject, "slideOut", true, false, 0.2f, TweenEasing.EaseInQuad, Tween.CreateStepTranslate(rectTransform, previousPosition, nextPosition), onComplete);
        }
        
        /// <summary>
        /// A null icon hides the icon and leaves the text margins alone. A negative width uses the
        /// sprite's native size; otherwise a negative height makes the icon square, so (40, -1)
        /// gives 40 by 40. The title and description then stop 72 units from the right, and the
        /// icon sits at 30 minus half the row height, which is -45 for a 150-high row.
        /// </summary>
        public void SetIcon(Sprite icon, float width = -1.0f, float height = -1.0f)
        {
            var hasIcon = icon != null;
            iconTransform.gameObject.SetActive(hasIcon);
            if (!hasIcon) return;
            
            var image = iconTransform.GetComponent<Image>();
            image.sprite = icon;
            if (width < 0.0f)
            {
                image.SetNativeSize();
            }
            else
            {
                iconTransform.sizeDelta = new Vector2(width, (height < 0.0f) ? width : height);
            }
            
            titleTransform.offsetMax = new Vector2(-72.0f, titleTransform.offsetMax.y);
            descriptionTransform.offsetMax = new Vector2(-72.0f, descriptionTransform.offsetMax.y);
            
            iconTransform.anchoredPosition = new Vector2(iconTransform.anchoredPosition.x, 30.0f - rectTransform.rect.height / 2.0f);
        }

        /// <summary>
        /// Empty text hides the badge. Otherwise the badge becomes width by 24 and the title's left
        /// edge moves right by width plus 8; each call adds to the current offset.
        /// </summary>
        public void SetBadge(string text, float width)
        {
            var hasText = !string.IsNullOrEmpty(text);
            badgeTransform.gameObject.SetActive(hasText);
            if (!hasText) return;
            
            var badge = badgeTransform.Find("Text").GetComponent<Text>();
            badge.text = text;

            badgeTransform.sizeDelta = new Vector2(width, 24.0f);
            titleTransform.offsetMin = new Vector2(titleTransform.offsetMin.x + width + 8.0f, titleTransform.offsetMin.y);
        }
        
        /// <summary>
        /// The row height becomes the description's preferred height plus 92. SetIcon positions the
        /// icon from the row height, so SetText has to run before SetIcon, as MenuInventory does.
        /// </summary>
        public void SetText(string title, string description = "")
        {
            // Title
            var title_text = titleTransform.GetComponent<Text>();
            title_text.text = title;
            
            // Description
            var description_text = descriptionTransform.GetComponent<Text>();
            description_text.text = description;
            
            // Size considering the title, space and description
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, description_text.preferredHeight + 92.0f);
        }
        
        /// <summary>
        /// A null icon hides the icon image but keeps its previous sprite.
        /// </summary>
        public void SetLabel(string text, Sprite icon = null)
        {
            // Set the label's text with the transaction's value
            var label = transform.Find("Label") as RectTransform;
            var labelText = label.Find("Text").GetComponent<Text>();
            labelText.text = text;

            // Set the icon with the transaction's equivalent icon
            var labelIcon = label.Find("Icon").GetComponent<Image>();
            if (icon != null)
            {
                labelIcon.sprite = icon;
                labelIcon.SetNativeSize();
            }
            labelIcon.gameObject.SetActive(icon != null);
        }
        
        public void SetButton(string label)
        {
            // Set the shop's button label
            var buttonLabel = button.Find("Label").GetComponent<Text>();
            buttonLabel.text = label.ToUpper();
        }
        
        /// <summary>
        /// An empty buyText falls back to the localized "shop_buy" label.
        /// </summary>
        public void SetPayment(Payment value, string buyText = "")
        {
            if (string.IsNullOrEmpty(buyText)) buyText = Localization.Get("shop_buy");
            SetLabel(value.text, value.icon);
            SetButton(buyText);
        }
        
        /// <summary>
        /// The button label changes only when buttonLabel is non-empty.
        /// </summary>
        public void SetRevenue(Revenue value, string buttonLabel = "")
        {
            SetLabel(value.text, value.icon);
            
            if (!string.IsNullOrEmpty(buttonLabel))
                SetButton(buttonLabel);
        }
        
        public void AddButtonListener(UnityAction<MenuProgress> action, bool reset = false)
        {
            var unityButton = button.GetComponent<Button>();
            Button.ButtonClickedEvent unityEvent = unityButton.onClick;
            if (reset) unityEvent.RemoveAllListeners();
            unityEvent.AddListener(() => action(this));
        }
        
        public void SetProgressValue(float percent, bool animate)
        {
            progress.SetFill(percent, animate);
        }
        
        public void SetProgressValue(int current, int max, bool animate)
        {
            progress.SetFill(current, max, animate);
        }
        
        public void SetProgressValue(bool flag, bool animate)
        {
            progress.SetFill(flag, animate);
        }
    }
}
