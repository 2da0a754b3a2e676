/*
 * Shop button wrapper whose SetLabel writes uppercased text into the child "Button/Label".
 */
using UnityEngine;
using UnityEngine.UI;

namespace BradaLix.UI.Menu
{
    public sealed class MenuShopButton : MenuElement
    {
        public void SetLabel(string value)
        {
            var label = transform.Find("Button/Label").GetComponent<Text>();
            label.text = value.ToUpper();
        }

        private void Start()
        {

        }
    }
}
