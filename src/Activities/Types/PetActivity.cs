/*
 * Activity asset type for pets, made from the asset menu.
 */
using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/PetActivity")]
    public class PetActivity : Activity
    {
    }
}
