/*
 * Activity asset type for mugging, made from the asset menu.
 */
using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/MuggedActivity")]
    public class MuggedActivity : Activity
    {
    }
}
