/*
 * A control-scheme card whose GameObject name selects its variant. It sets a title, three hint
 * texts and a select button, and on Start and OnEnable it splits the available height evenly among
 * the moving, drilling and building hint blocks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BradaLix.UI.Menu
{
    public sealed class MenuSteeringCard : MenuElement
    {
        public void SetTitle(string value)
        {
            var titleText = transform.Find("Title").GetComponent<Text>();
            titleText.text = value;
        }
        
        public void SetHints(string moving, string drilling, string building)
        {
            var hints = transform.Find("Hints");
            
            var movingText = hints.Find("Moving/Text").GetComponent<Text>();
            movingText.text = moving;

            var drillingText = hints.Find("Drilling/Text").GetComponent<Text>();
            drillingText.text = drilling;
            
            var buildingText = hints.Find("Building/Text").GetComponent<Text>();
            buildingText.text = building;

            // Only cards named "touch" or "keyboard" get the recharge text on their building
            // button.
            if (name == "touch" || name == "keyboard")
            {
                var buildingButtonText = hints.Find("Building/Button/Label").GetComponent<Text>();
                buildingButtonText.text = Localization.Get("steering_recharge").ToUpper();
            }
        }
        
        public void SetButton(bool isSelected)
        {
            string label = isSelected ? Localization.Get("controls_selected") : Localization.Get("controls_select");
            var buttonLabel = transform.Find("Button/Label").GetComponent<Text>();
            buttonLabel.text = label.ToUpper();
        }

        /// <summary>
        /// Passes this card to the handler; reset clears listeners added at runtime first.
        /// </summary>
        public void AddButtonListener(UnityAction<MenuSteeringCard> action, bool reset = false)
        {
            var unityButton = transform.Find("Button").GetComponent<Button>();
            Button.ButtonClickedEvent unityEvent = unityButton.onClick;
            if (reset) unityEvent.RemoveAllListeners();
            unityEvent.AddListener(() => action(this));
        }

        /// <summary>
        /// Available height is the window height less 190, and 24 less again when
        /// Utils.isSamsungGalaxyS8 is true, split into three rounded sections stacked downward. A
        /// window height of 1000 gives 810 and sections of 270, with drilling at -270 and building
        /// at -540 while moving keeps its position.
        /// </summary>
        public void Resize()
        {
            var rectHeight = Window.height - 190.0f;
            if (Utils.isSamsungGalaxyS8) rectHeight -= 24.0f;
            
            var sectionHeight = Mathf.Round(rectHeight / 3.0f);
            var hints = transform.Find("Hints");
            var moving = hints.Find("Moving") as RectTransform;
            var drilling = hints.Find("Drilling") as RectTransform;
            var building = hints.Find("Building") as RectTransform;
            
            moving.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sectionHeight);
            drilling.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sectionHeight);
            building.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sectionHeight);

            drilling.anchoredPosition = Vector2.down * sectionHeight;
            building.anchoredPosition = Vector2.down * sectionHeight * 2.0f;
        }

        private void Start()
        {
            Resize();
        }

        /// <summary>
        /// Recomputing on enable picks up any window size change made while the card was hidden.
        /// </summary>
        private void OnEnable()
        {
            Resize();
        }
    }
}
