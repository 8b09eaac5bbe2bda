/*
 * Fills an appliance menu row: the label is set as a localisation term, the price is shown after a
 * dollar sign, e.g. 250 as "$250", and the extra label is toggled on its own.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Menus.MenuItems
{
    public class ApplianceMenuItem : MonoBehaviour
    {
        [SerializeField] private Localize _nameLabel;
        [SerializeField] private GameObject _extraLabel;
        [SerializeField] private Text _priceLabel;

        public void SetAttributes(string label, int price)
        {
            _nameLabel.Term = label;
            _priceLabel.text = "$" + price;
        }

        public void ToggleExtraVisibility(bool isVisible)
        {
            _extraLabel.SetActive(isVisible);
        }
    }
}
