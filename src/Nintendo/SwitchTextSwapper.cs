/*
 * Holds four Localize references for tutorial texts that are set in the Inspector; the class
 * itself has no logic.
 */
using I2.Loc;
using UnityEngine;

namespace Nintendo
{
    public class SwitchTextSwapper : MonoBehaviour
    {
        public Localize ApplianceTabTutorial;
        public Localize HousingExitTutorial;
        public Localize InvestmentTabTutorial;
        public Localize BankTabTutorial;
    }
}
