/*
 * Activity asset type for victory, made from the asset menu.
 */
using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/VictoryActivity")]
    public class VictoryActivity : Activity
    {
    }
}
