using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/BurglarizedActivity")]
    public class BurglarizedActivity : Activity
    {
        /// <summary>
        /// Name of the stolen appliance, set when the card is dealt.
        /// </summary>
        public string Item;
    }
}
