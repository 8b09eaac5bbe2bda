using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/InvestmentActivity")]
    public class InvestmentActivity : Activity
    {
        /// <summary>
        /// Id of the InvestmentItem this card reports on.
        /// </summary>
        public int ItemId;
    }
}
