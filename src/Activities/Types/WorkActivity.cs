/*
 * Activity asset type for work, made from the asset menu.
 */
using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/WorkActivity")]
    public class WorkActivity : Activity
    {
    }
}
