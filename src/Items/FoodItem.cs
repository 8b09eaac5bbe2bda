/*
 * The item type that ItemManager expects for FastFood-sourced entries. It holds a flag for
 * stopping hunger, plus health and happiness effects.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Items {
    [CreateAssetMenu(menuName = "Indiana/Food Item")]
    public class FoodItem : Item {

        [BoxGroup("Food Effects", true, false, 0)]
        [SerializeField]
        public bool StopsHunger;

        [BoxGroup("Food Effects", true, false, 0)]
        [SerializeField]
        public int HealthEffect;

        [BoxGroup("Food Effects", true, false, 0)]
        [SerializeField]
        public int Happiness;
    }
}
