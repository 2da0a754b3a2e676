/*
 * Fills one machine card: preview, title, three stat bars, price and an action button whose state
 * follows ownership and equipped status. Each stat setter maps a raw value onto a 0 to 1 fill
 * between fixed bounds held in the constants, and SetAction combines SetPayment with SetButton.
 * Resize spaces the step markers under each stat bar and runs on Start and every OnEnable, and
 * AddButtonListener reports action-button clicks with this card.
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
        * MenuMachineCard.
        *
        * @since 1.0.0
        * @version 1.0.0
        */
        public sealed class MenuMachineCard : MenuElement
        {
            /* Fields. ********************************************************/
            /** Minimum value for the drill power amount */
            private const float powerMin = 20000f;

            /** Maximum value for the drill power amount */
            private const float powerMax = 200000f;

            /** Minimum value for the drilling amount */
            private const float drillingMin = .3f;

            /** Maximum value for the drilling amount */
            private const float drillingMax = 2.2f;

            /** Minimum value for the utility percentage */
            private const float utilityMin = 50f;

            /** Maximum value for the utility percentage */
            private const float utilityMax = 1200f;

            /** Card RectTransform */
            public RectTransform button = null;

            /* Methods. ******************************************/
            /**
            * SetPreview(Texture preview).
            *
            * @this {MenuMachineCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetPreview(Texture preview)
            {
                transform.Find("Preview").GetComponent<RawImage>().texture = preview;
            }

            /**
            * SetTitle(string value).
            *
            * @this {MenuMachineCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetTitle(string value)
            {
                transform.Find("Title").GetComponent<Text>().text = value;
            }

            /**
            * SetPowerDetail(float value).
            *
            * @this {MenuMachineCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetPowerDetail(float value)
            {
                var powerDetail = transform.Find("Power");

                // The label text is fetched from Localization on every call rather than set once.
                powerDetail.Find("Label").GetComponent<Text>().text = Localization.Get("machine_power");
                // InverseLerp clamps to 0..1, so e.g. 110000 fills half the bar ((110000 - 20000)
                // / 180000 = 0.5), anything at or below 20000 shows empty and anything at or above
                // 200000 shows full.
                powerDetail.Find("Progress").GetComponent<Progress>().SetFill(Mathf.InverseLerp(powerMin, powerMax, value), false);
            }

            /**
            * SetDrillingDetail(float value).
            *
            * @this {MenuMachineCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetDrillingDetail(float value)
            {
                var drillingDetail = transform.Find("Drilling");

                drillingDetail.Find("Label").GetComponent<Text>().text = Localization.Get("machine_drilling");
                // Drilling uses the 0.3 to 2.2 range, e.g. 1.25 gives (1.25 - 0.3) / 1.9 = 0.5.
                drillingDetail.Find("Progress").GetComponent<Progress>().SetFill(Mathf.InverseLerp(drillingMin, drillingMax, value), false);
            }

            /**
            * SetUtilityDetail(float value).
            *
            * @this {MenuMachineCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetUtilityDetail(float value)
            {
                var utilityDetail = transform.Find("Utility");

                utilityDetail.Find("Label").GetComponent<Text>().text = Localization.Get("machine_utility");
                // Utility uses the 50 to 1200 range, e.g. 625 gives 575 / 1150 = 0.5.
                utilityDetail.Find("Progress").GetComponent<Progress>().SetFill(Mathf.InverseLerp(utilityMin, utilityMax, value), false);
            }

            /**
            * SetPayment(Payment value).
            *
            * @this {MenuMachineCard}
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
            * @this {MenuMachineCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetButton(bool isOwned, bool isEquipped)
            {
                var preview = transform.Find("Preview") as RectTransform;

                // Unowned machines show the lock overlay and the price; every machine that is not
                // equipped is dimmed to alpha 0.26.
                preview.Find("Lock").gameObject.SetActive(!isOwned);
                preview.GetComponent<CanvasGroup>().alpha = isEquipped ? 1f : 0.26f;

                // The title is centered when owned (price hidden) and left-aligned when unowned
                // (price shown).
                transform.Find("Title").GetComponent<Text>().alignment = (isOwned ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft);

                transform.Find("Payment").gameObject.SetActive(!isOwned);

                if (!isEquipped)
                {
                    // Reached only when not equipped: owned machines get the equip label, unowned
                    // ones the buy label.
                    string equip_or_buy = (isOwned ? Localization.Get("machine_equip") : Localization.Get("machine_buy"));

                    button.Find("Label").GetComponent<Text>().text = equip_or_buy.ToUpper();
                }

                // The equipped machine shows no action button at all.
                button.gameObject.SetActive(!isEquipped);
            }

            /**
            * SetAction(Payment payment, bool isOwned, bool isEquipped).
            *
            * @this {MenuMachineCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetAction(Payment payment, bool isOwned, bool isEquipped)
            {
                // The price is written before SetButton decides whether the Payment object stays
                // visible.
                SetPayment(payment);
                SetButton(isOwned, isEquipped);
            }

            /**
            * AddButtonListener(UnityAction<MenuMachineCard> action, bool reset = false).
            *
            * @this {MenuMachineCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void AddButtonListener(UnityAction<MenuMachineCard> action, bool reset = false)
            {
                // Only clicks on the serialized button are reported, not clicks elsewhere on the
                // card; reset first removes every listener on that button.
                var btn = button.GetComponent<Button>().onClick;

                if (reset)
                    btn.RemoveAllListeners();

                btn.AddListener(() =>
                {
                    action.Invoke(this);
                });
            }

            /**
            * Resize().
            *
            * @this {MenuMachineCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void Resize()
            {
                // Spacing between step markers is a fixed 18 units for all three bars.
                float w = 18;

                ResizeDetail("Power", w);
                ResizeDetail("Drilling", w);
                ResizeDetail("Utility", w);
            }

            /// <summary>
            /// Places each child of "&lt;type&gt;/Wireframe" one width apart starting one step in,
            /// e.g. with width 18 the first three sit at x 18, 36 and 54; children are visited in
            /// sibling order.
            /// </summary>
            private void ResizeDetail(string type, float width)
            {
                // The path joins the stat name with "/Wireframe", so the card needs children named
                // Power, Drilling and Utility, each holding a Wireframe child.
                var progress = transform.Find(type + "/Wireframe");

                int i = 1;

                foreach(RectTransform step in progress)
                {
                    step.anchoredPosition = Vector2.right * width * (i++);
                }
            }

            /* Events. ******************************************/
            /**
            * Start().
            *
            * @this {MenuMachineCard}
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
            * @this {MenuMachineCard}
            * @since 1.0.0
            * @version 1.0.0
            */
            private void OnEnable()
            {
                // OnEnable runs before Start on first activation and again each time the card is
                // enabled again, so the markers are laid out on every reappearance.
                Resize();
            }
        }
    }
}
