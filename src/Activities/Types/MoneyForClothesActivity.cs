/*
 * Activity asset type for clothes money, made from the asset menu.
 */
using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/MoneyForClothesActivity")]
    public class MoneyForClothesActivity : Activity
    {
    }
}
