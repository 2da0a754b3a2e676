/*
 * Fills one currency pack entry. SetButton shows the price label and an optional icon on the inner
 * button and enables it only when the purchase can go through, and SetRevenue shows the amount the
 * pack grants. AddButtonListener routes clicks back to the caller together with this entry. All
 * lookups go through the serialized button RectTransform or named children, so these must exist in
 * the prefab.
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
        * MenuCurrencyPackButton.
        *
        * @since 1.0.0
        * @version 1.0.0
        */
        public sealed class MenuCurrencyPackButton : MenuElement
        {
            /** Button RectTransform */
            public RectTransform button = null;

            /* Methods. ******************************************/
            /**
            * SetButton(Payment payment).
            *
            * @this {MenuCurrencyPackButton}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetButton(Payment payment)
            {
                var label = button.Find("Label").GetComponent<Text>();
                var icon = button.Find("Icon").GetComponent<Image>();

                if (payment.icon != null)
                    icon.sprite = payment.icon;

                // The icon object is hidden when the payment has no sprite, so a sprite left from
                // an earlier SetButton call is not shown.
                icon.gameObject.SetActive(payment.icon != null);

                label.text = payment.text.ToUpper();

                // Virtual payments are always clickable; any other payment needs billing to allow
                // purchases and the products to be fetched.
                bool canClick = (payment is VirtualPayment) || (PlayerBilling.canMakePayments && PlayerBilling.areProductsFetched);
                button.GetComponent<RaisedButton>().SetEnabled(canClick);
            }

            /**
            * SetRevenue(Revenue revenue).
            *
            * @this {MenuCurrencyPackButton}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void SetRevenue(Revenue revenue)
            {
                var revenuePanel = transform.Find("Revenue");

                var label = revenuePanel.Find("Label").GetComponent<Text>();
                var icon = revenuePanel.Find("Icon").GetComponent<Image>();

                label.text = "+" + revenue.text;
                icon.sprite = revenue.icon;
            }

            /**
            * AddButtonListener(UnityAction<MenuCurrencyPackButton> action, bool reset = false).
            *
            * @this {MenuCurrencyPackButton}
            * @since 1.0.0
            * @version 1.0.0
            */
            public void AddButtonListener(UnityAction<MenuCurrencyPackButton> action, bool reset = false)
            {
                var btn = button.GetComponent<Button>().onClick;

                if (reset)
                    btn.RemoveAllListeners();

                // The wrapper passes this entry, so one handler can serve many packs and tell them
                // apart; with reset, every earlier listener on the button is removed first.
                btn.AddListener(() =>
                {
                    action.Invoke(this);
                });
            }
        }
    }
}
