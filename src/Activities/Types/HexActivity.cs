/*
 * Activity asset type for hexes, made from the asset menu.
 */
using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/HexActivity")]
    public class HexActivity : Activity
    {
    }
}
