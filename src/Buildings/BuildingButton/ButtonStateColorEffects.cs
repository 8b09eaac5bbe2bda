/*
 * Recolors a button by state index. State 0 uses ColorOff as the normal color and any other state
 * uses ColorOn; the highlighted color always comes from States at that index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Buildings.BuildingButton
{
    public class ButtonStateColorEffects : MonoBehaviour
    {
        public Button Button;
        public List<Color> States;
        public Color ColorOn;
        public Color ColorOff;

        public void SetColorState(int state)
        {
            ColorBlock cb = Button.colors;

            if (state == 0)
			{
                cb.normalColor = ColorOff;
            }
             else
			{
                 cb.normalColor = ColorOn;
            }
            // States needs an entry for every index passed in, including 0; an index past its end
            // throws.
            cb.highlightedColor = States[state];

            Button.colors = cb;
        }
    }
}
