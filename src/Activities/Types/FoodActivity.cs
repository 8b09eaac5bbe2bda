/*
 * Activity asset type for food, made from the asset menu.
 */
using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/FoodActivity")]
    public class FoodActivity : Activity
    {
    }
}
