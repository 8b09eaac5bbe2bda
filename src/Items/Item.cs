/*
 * The base asset for every item: its id, price, name and description, plus the Source building
 * type that decides which list ItemManager files it in.
 */
using Sirenix.OdinInspector;
using Types;
using UnityEngine;

namespace Items {
    public class Item : SerializedScriptableObject {
        public int Id;

        [SerializeField]
        private int _price;

        public string Name;
        public string Description;

        public BuildingType Source;

        #region Properties

        public int Price {
            get => _price;
            set => _price = value;
        }

        #endregion
    }
}
