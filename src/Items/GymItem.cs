/*
 * The item type that ItemManager expects for Gym-sourced entries, with happiness and health
 * effects grouped in the inspector.
 */
using Activities.Types;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Items {
	[CreateAssetMenu(menuName = "Indiana/Gym Item")]
    public class GymItem : Item {
        
        [BoxGroup("Gym Effects", true, false, 0)]
        [SerializeField]
        public int HappinessEffect;
		
        [BoxGroup("Gym Effects", true, false, 0)]
        [SerializeField]
        public int HealthEffect;
    }
}
