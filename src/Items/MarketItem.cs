using Sirenix.OdinInspector;
using UnityEngine;

namespace Items {
    /// <summary>
    /// Marker type for ordinary market goods.
    /// </summary>
    [CreateAssetMenu(menuName = "Indiana/Market Item")]
    public class MarketItem : Item {
        
    }
}
