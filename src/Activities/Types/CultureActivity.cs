using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/CultureActivity")]
    public class CultureActivity : Activity
    {
        /// <summary>
        /// Id of the CultureItem whose owners draw this card.
        /// </summary>
        public int CultureId;
    }
}
