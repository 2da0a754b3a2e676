/*
 * Lays out and fills one environment card: a preview image, title, description, price, an action
 * button and an upgrade button. SetAction combines SetPayment and SetButton to reflect ownership
 * and equipped state, and AddButtonListener reports clicks on the action button together with this
 * card. Resize derives the preview size and child positions from the window width and runs on
 * Start and on each OnEnable, so a card enabled again after a width change picks up the new size.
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
        * MenuEnvironmentCard.
        *
        * @since 1.0.0
        * @version 1.0.0
        */
        public sealed class MenuEnvironmentCard : MenuElement
        {
            /** Card RectTransform */
            public RectTransform button = null;

            /* Methods. ******************************************/
            /**
            * SetPreview(Texture preview).
            *
            * @this {MenuEnvironmentCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetPreview(Texture preview)
            {
                transform.Find("Preview").GetComponent<RawImage>().texture = preview;
            }

            /**
            * SetText(string title, string description = "").
            *
            * @this {MenuEnvironmentCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetText(string title, string description = "")
            {
                var dt = transform.Find("Description") as RectTransform;
                var label = dt.GetComponent<Text>();

                transform.Find("Title").GetComponent<Text>().text = title;
                // The description text is set even when empty; unlike the checkbox row, its object
                // is not hidden and the card is not resized.
                label.text = description;
            }

            /**
            * SetPayment(Payment value).
            *
            * @this {MenuEnvironmentCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetPayment(Payment value)
            {
                var payment = transform.Find("Payment");

                payment.Find("Text").GetComponent<Text>().text = value.text;
                payment.Find("Icon").GetComponent<Image>().sprite = value.icon;
            }

            /**
            * SetButton(bool isOwned, bool isEquipped).
            *
            * @this {MenuEnvironmentCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetButton(bool isOwned, bool isEquipped)
            {
                var preview = transform.Find("Preview") as RectTransform;

                // Unowned cards show the lock overlay; any card that is not equipped is dimmed to
                // alpha 0.26, so only the equipped card shows at full opacity.
                preview.Find("Lock").gameObject.SetActive(!isOwned);
                preview.GetComponent<CanvasGroup>().alpha = isEquipped ? 1f : 0.26f;

                // The title is centered when the price is hidden (owned) and left-aligned when the
                // price is shown (unowned).
                transform.Find("Title").GetComponent<Text>().alignment = (isOwned ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft);
                
                transform.Find("Payment").gameObject.SetActive(!isOwned);

                if (!isEquipped)
                {
                    // For an unequipped card the label reads the equip text when owned and the buy
                    // text otherwise, upper-cased below.
                    string equip_or_buy = (isEquipped ? Localization.Get("environment_equipped") : (isOwned ? Localization.Get("environment_equip") : Localization.Get("environment_buy")));

                    button.Find("Label").GetComponent<Text>().text = equip_or_buy.ToUpper();
                }

                // The equipped card has no action button, so its label is left as it was.
                button.gameObject.SetActive(!isEquipped);

                var upgradeBtn = transform.Find("Upgrade") as RectTransform;

                string upgradeText = Localization.Get("environment_upgrade");

                // The upgrade label is localized on every call, whatever the ownership state.
                upgradeBtn.Find("Label").GetComponent<Text>().text = upgradeText.ToUpper();
            }

            /**
            * SetAction(Payment payment, bool isOwned, bool isEquipped).
            *
            * @this {MenuEnvironmentCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetAction(Payment payment, bool isOwned, bool isEquipped)
            {
                // Payment is filled before the button state, so the price text is updated even
                // when SetButton then hides it for an owned card.
                SetPayment(payment);
                SetButton(isOwned, isEquipped);
            }

            /**
            * AddButtonListener(UnityAction<MenuEnvironmentCard> action, bool reset = false).
            *
            * @this {MenuEnvironmentCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void AddButtonListener(UnityAction<MenuEnvironmentCard> action, bool reset = false)
            {
                var btn = button.GetComponent<Button>().onClick;

                if (reset)
                    btn.RemoveAllListeners();

                btn.AddListener(() =>
                {
                    action.Invoke(this);
                });
            }

            public void OnUpgradeClick()
            {
                // Only shows an info toast with the localized coming soon text; no upgrade logic
                // runs.
                Toast.CreateInMenu("coming_soon", Localization.Get("coming_soon"), 1f, Toast.infoColor);
            }

            /* Methods. ******************************************/
            /**
            * Resize().
            *
            * @this {MenuEnvironmentCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void Resize()
            {
                // The preview spans the window width minus 32 and is half as tall, e.g. a 400 wide
                // window gives 368 by 184.
                float elementWidth = Window.width - 32f;
                float elementHeight = elementWidth / 2f;

                var preview = transform.Find("Preview") as RectTransform;
                var title = transform.Find("Title") as RectTransform;
                var payment = transform.Find("Payment") as RectTransform;
                var desc = transform.Find("Description") as RectTransform;

                preview.sizeDelta = new Vector2(elementWidth, elementHeight);

                // With that 184 height the action button sits at y -92, title and price at -184,
                // and the description's top offset becomes -252, which is 68 below the preview
                // height.
                button.anchoredPosition = Vector2.down * elementHeight / 2f;
                title.anchoredPosition = Vector2.down * elementHeight;
                payment.anchoredPosition = Vector2.down * elementHeight;

                desc.offsetMax = new Vector2(desc.offsetMax.x, -68f - elementHeight);
            }

            /* Events. ******************************************/
            /**
            * Start().
            *
            * @this {MenuEnvironmentCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            private void Start()
            {
                Resize();
            }

            /**
            * OnEnable().
            *
            * @this {MenuEnvironmentCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            private void OnEnable()
            {
                Resize();
            }
        }
    }
}
