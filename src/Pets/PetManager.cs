using System.Collections.Generic;
using UnityEngine;
using Level;
using System;
using Random = UnityEngine.Random;
using Types;

namespace Pets
{
    public class PetManager : MonoBehaviour
    {
        public List<PetInfo> Cats = new List<PetInfo>();
        public List<PetInfo> Dogs = new List<PetInfo>();

        [HideInInspector]
        public int PetSeed = -1;

        public Dictionary<int, PetInfo> PetInfos;

        public const float PetMuggerStopChance = 0.33f;
        public const int MaxPetFoodCount = 4;
        
        private LevelManager _levelManager;

        /// <summary>
        /// The seed is chosen once per session (a restored game takes the saved one), so every call
        /// to the no-argument overload draws from the same seed.
        /// </summary>
        private void Awake()
        {
            _levelManager = GetComponent<LevelManager>();

            PetSeed = _levelManager.Game.IsRestoredGame ? _levelManager.StateData.PetSeed : Random.Range(0, int.MaxValue);
            // Cat and dog Ids share one key space. A repeated Id throws on Add.
            PetInfos = new Dictionary<int, PetInfo>(Cats.Count + Dogs.Count);
            
            foreach (var catInfo in Cats)
            {
                PetInfos.Add(catInfo.Id, catInfo);
            }

            foreach (var dogInfo in Dogs)
            {
                PetInfos.Add(dogInfo.Id, dogInfo);
            }
        }

        public List<PetInfo> GetRandomizedAvailablePets()
        {
            return GetRandomizedAvailablePets(PetSeed);
        }

        /// <summary>
        /// Draws 6 cats and 6 dogs without repeats. It draws from copies of Cats and Dogs, so the
        /// lists stay whole and the same seed gives the same result every time. It needs at least
        /// 6 of each, or RemoveAt throws.
        /// </summary>
        public List<PetInfo> GetRandomizedAvailablePets(int seed)
        {
            var rnd = new System.Random(seed);
            
            var availablePets = new List<PetInfo>(12);
            var cats = new List<PetInfo>(Cats);
            var dogs = new List<PetInfo>(Dogs);

            for (var i = 0; i < 6; i++)
            {
                var catIndex = rnd.Next(0, cats.Count);
                availablePets.Add(cats[catIndex]);
                cats.RemoveAt(catIndex);
            }
            
            for (var j = 0; j < 6; j++)
            {
                var dogIndex = rnd.Next(0, dogs.Count);
                availablePets.Add(dogs[dogIndex]);
                dogs.RemoveAt(dogIndex);
            }
            
            return availablePets;
        }

        [Serializable]
        public class PetInfo
        {
            public int Id;
            public PetType Type;
            public Sprite Sprite;
            public string Name;
            public string SkinName;

            /// <summary>
            /// A shallow copy: the Sprite reference is shared.
            /// </summary>
            public PetInfo Clone()
            {
                return new PetInfo
                {
                    Id = Id,
                    Type = Type,
                    Sprite = Sprite,
                    Name = Name,
                    SkinName = SkinName
                };
            }
        }
    }
}
