/*
 * Activity asset type, made from the asset menu, naming one transport type.
 */
using Types;
using UnityEngine;

namespace Activities.Types
{
    [CreateAssetMenu(menuName = "Indiana/Activities/TransportActivity")]
    public class TransportActivity : Activity
    {
        public TransportationType TransportType;
    }
}
