/*
 * Holds inspector-set data for one apartment appliance: the item it stands for, an alternative
 * item and position, and flags for when to hide it. It has no behavior of its own.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Buildings
{
    public class PlayerApartmentAppliance : MonoBehaviour
    {
        [SerializeField] global::Items.ApartmentItem _type;
        public global::Items.ApartmentItem Type => _type;

        [SerializeField] Vector2 _alternativePosition;
        public Vector2 AlternativePosition => _alternativePosition;
        
        [SerializeField] global::Items.ApartmentItem _alternativeItem;
        public global::Items.ApartmentItem AlternativeItem => _alternativeItem;
        
        [SerializeField] bool _hiddenIfAlternative;
        public bool HiddenIfAlternative => _hiddenIfAlternative;

        [SerializeField] bool _hideIfShitty;
        public bool HideIfShitty => _hideIfShitty;

        [SerializeField] bool _hideIfFancy;
        public bool HideIfFancy => _hideIfFancy;

        /// <summary>
        /// The Odin ShowIf attribute shows SecondPetItemImage in the inspector only while IsPetItem
        /// is checked.
        /// </summary>
        public bool IsPetItem;
        [ShowIf("IsPetItem")]
        public Image SecondPetItemImage;

        /// <summary>
        /// Hidden from the inspector, so it holds only what code assigns at runtime.
        /// </summary>
        [HideInInspector]
        public Vector2 OriginalPosition;
    }
}
