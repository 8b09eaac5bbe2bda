/*
 * The item type that ItemManager expects for Culture-sourced entries. It holds happiness and
 * health values and an attached Activity, all shown in one inspector box group.
 */
using Activities.Types;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Items {
    [CreateAssetMenu(menuName = "Indiana/Culture Item")]
    public class CultureItem : Item {

        [BoxGroup("Item Effects", true, false, 0)]
        [SerializeField]
        public int Happiness;
		
        [BoxGroup("Item Effects", true, false, 0)]
        [SerializeField]
        public int Health;

        [BoxGroup("Item Effects", true, false, 0)]
        [SerializeField]
        public Activity AttachedActivity;
    }
}
