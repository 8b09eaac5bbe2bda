/*
 * Activity asset type for education, made from the asset menu.
 */
using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/EducationActivity")]
    public class EducationActivity : Activity
    {
    }
}
