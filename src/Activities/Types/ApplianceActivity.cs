/*
 * Activity asset type, made from the asset menu, naming one ApartmentItem.
 */
using Items;
using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/ApplianceActivity")]
    public class ApplianceActivity : Activity
    {
        public ApartmentItem ApartmentItem;
    }
}
