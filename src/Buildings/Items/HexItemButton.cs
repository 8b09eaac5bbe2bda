/*
 * Shows a hex item's price on its label, scaled up every ten weeks, with a heart for a health
 * price or a smiley for a happiness price. OnEnable is emptied, so the base OnEnable runs only
 * from UpdatePriceLabel, for an item with neither price.
 */
using UnityEngine;

namespace Buildings.Items
{
    public class HexItemButton : ItemButton
    {
        public GameObject Heart;
        public GameObject Smiley;
        
        protected override void OnEnable()
        {
        }

        public void UpdatePriceLabel(int weekCount)
        {
            if (_item != null)
            {
                var item = (global::Items.HexItem) _item;
                if (item.HealthPrice != 0)
                {
                    Heart.SetActive(true);
                    Smiley.SetActive(false);
                    // Integer division: weekCount 25 gives 25/10+1 = 3, so a HealthPrice of -4
                    // shows 12.
                    _priceLabel.text = ((((weekCount / 10) + 1) * -item.HealthPrice)).ToString();
                }
                else if (item.HappinessPrice != 0)
                {
                    Heart.SetActive(false);
                    Smiley.SetActive(true);
                    _priceLabel.text = ((((weekCount / 10) + 1) * -item.HappinessPrice)).ToString();
                }
                else
                {
                    base.OnEnable();
                }
            }
        }
    }
}
