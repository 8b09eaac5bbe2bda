/*
 * Holds one player's pet across rounds: its stats, food queue and a well-being level from 0 to 9.
 * SetGameLength sets the stat caps, BoughtPet resets the pet, and BoughtPetFood and PetMe change
 * its state during a round. OnRoundEnd then turns food, owner visits and petting into well-being
 * and stat changes. SawOwner and WasPet cover one round each, because OnRoundEnd clears them.
 * GetCurrentEmotion and ShowSadCard only read this state; ShowSadCard also sets a cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pets
{
    [System.Serializable]
    public class PlayerPet
    {
        /// <summary>
        /// Values stored in FoodQueue; each fancy meal eaten at round end adds 25 health.
        /// </summary>
        private const int FancyFood = 1;
        private const int RegularFood = 0;
        private PetManager.PetInfo _info;
        public PetManager.PetInfo Info => _info;
        
        public bool SawOwner;
        public bool WasPet;
        public bool IsHungry;
        public bool IsAlive;
        public bool JustDied;
        public bool HasKilledPet = false;
        public int WellBeingLevel;
        public int CurrentHappiness;
        public int CurrentHealth;
        public int MaxHappiness;
        public int MaxHealth;
        public readonly Queue<int> FoodQueue;
        /// <summary>
        /// Runs alongside FoodQueue's length. OnRoundEnd dequeues only when this is above 0, so the
        /// two must stay in step.
        /// </summary>
        [HideInInspector] public int FoodCount;
        
        private int _sadCounter;

        /// <summary>
        /// True while there is room for more food, that is, while FoodCount is below the maximum.
        /// </summary>
        public bool HasFoodStorage => FoodCount < PetManager.MaxPetFoodCount;

        public PlayerPet()
        {
            _info = new PetManager.PetInfo {Id = 0, Type = Types.PetType.None};
            FoodQueue = new Queue<int>(PetManager.MaxPetFoodCount);
        }

        public void SetGameLength(Types.DifficultyType difficulty)
        {
            switch (difficulty)
            {
                case Types.DifficultyType.Short:
                    MaxHappiness = 500;
                    MaxHealth = 500;
                    break;
                case Types.DifficultyType.Medium:
                    MaxHappiness = 1000;
                    MaxHealth = 1000;
                    break;
                case Types.DifficultyType.Long:
                    MaxHappiness = 1500;
                    MaxHealth = 1500;
                    break;
                case Types.DifficultyType.Marathon:
                // Marathon and any unlisted difficulty both use 2500.
                default:
                    MaxHappiness = 2500;
                    MaxHealth = 2500;
                    break;
            }
        }

        public void BoughtPetFood(bool isFancy)
        {
            if (isFancy)
            {
                // Fancy food replaces the whole queue, regular meals included.
                FoodQueue.Clear();
                for (var i = 0; i < PetManager.MaxPetFoodCount; i++)
                    FoodQueue.Enqueue(FancyFood);
            }
            else
            {
                // Regular food fills only the empty slots and leaves existing meals in their
                // order.
                var range = PetManager.MaxPetFoodCount - FoodQueue.Count;
                for (var i = 0; i < range; i++)
                    FoodQueue.Enqueue(RegularFood);
            }
            FoodCount = PetManager.MaxPetFoodCount;
        }

        public bool HasPet()
        {
            return IsAlive && Info.Type != Types.PetType.None;
        }

        public void BoughtPet(PetManager.PetInfo petInfo)
        {
            _info = petInfo.Clone();
            IsAlive = true;
            // 5 is just above the threshold of 4 that OnRoundEnd treats as doing well.
            WellBeingLevel = 5;
            CurrentHappiness = 5;
            CurrentHealth = 5;
            IsHungry = false;
            SawOwner = true;
            WasPet = false;
            _sadCounter = 0;
        }

        public void SetPetInfo(PetManager.PetInfo petInfo)
        {
            _info = petInfo.Clone();
        }
        
        public void PetMe(int itemCount)
        {
            // For example, 3 items give 20 + 15 = 35. A second petting in the same round halves
            // this to 17, because the division is on integers.
            var happyBonus = 20 + itemCount * 5;
            var healthBonus = 20 + itemCount * 5;
            if (WasPet)
            {
                happyBonus /= 2;
                healthBonus /= 2;
            }

            CurrentHappiness += happyBonus;
            CurrentHealth += healthBonus;
            WasPet = true;
        }
        
        public void OnRoundEnd()
        {
            if (!IsAlive) return;
            // Net change to WellBeingLevel for this round.
            var currentWellbeing = 0;

            if (FoodCount == 0)
            {
                // Unfed: -1, or -2 if the pet was already hungry last round.
                if (IsHungry) currentWellbeing--;
                IsHungry = true;
                currentWellbeing--;
            }
            else
            {
                // Fed: +1, but only if it was not hungry; a fed, hungry pet just stops being
                // hungry.
                if (!IsHungry) currentWellbeing++;
                IsHungry = false;
                if (FoodQueue.Dequeue() == FancyFood) CurrentHealth += 25;
                FoodCount--;
            }

            if (!SawOwner)
            {
                currentWellbeing--;
                // A well-off pet that was fed and not hungry but went unseen would net 0 (+1 - 1).
                // This extra -1 still lowers it, for example from 6 to 5.
                if (WellBeingLevel > 4 && currentWellbeing == 0) currentWellbeing--;
            }
            
            WellBeingLevel += currentWellbeing;
            WellBeingLevel = Mathf.Clamp(WellBeingLevel, 0, 9);

            // Bands: 9 gives +20, 5 to 8 give +10, 3 to 4 give -5, and 0 to 2 give -50 to both
            // stats.
            if (WellBeingLevel > 4)
            {
                if (WellBeingLevel == 9)
                {
                    CurrentHappiness += 20;
                    CurrentHealth += 20;
                }
                else
                {
                    CurrentHappiness += 10;
                    CurrentHealth += 10;
                }
            }
            else if (WellBeingLevel > 2)
            {
                CurrentHappiness -= 5;
                CurrentHealth -= 5;
            }
            else
            {
                CurrentHappiness -= 50;
                CurrentHealth -= 50;
            }

            if (WasPet)
            {
                CurrentHappiness += 5;
            }

            // Well-being 0 kills the pet and sets its type to None, so HasPet becomes false.
            if (WellBeingLevel == 0)
            {
                IsAlive = false;
                JustDied = true;
                HasKilledPet = true;
                CurrentHappiness = 0;
                CurrentHealth = 0;
                _info.Id = 0;
                _info.Type = Types.PetType.None;
            }

            // A dead pet's stats were already set to 0, so only a live one needs clamping.
            if (IsAlive)
            {
                CurrentHappiness = Mathf.Clamp(CurrentHappiness, 0, MaxHappiness);
                CurrentHealth = Mathf.Clamp(CurrentHealth, 0, MaxHealth);
            }

            SawOwner = false;
            WasPet = false;
            // Counts down each round; ShowSadCard resets it to 4, so the sad card returns true
            // again only after four more round ends.
            _sadCounter--;
        }

        public bool ShowSadCard()
        {
            if (GetCurrentEmotion() == Types.EmotionType.Sad && _sadCounter <= 0)
            {
                _sadCounter = 4;
                return true;
            }

            return false;
        }

        public Types.EmotionType GetCurrentEmotion()
        {
            // Well-being below 3 is always sad, whatever the food.
            if (WellBeingLevel < 3)
            {
                return Types.EmotionType.Sad;
            }

            if (IsHungry)
            {
                // A hungry pet still looks happy only when food is stored and it was petted this
                // round.
                return FoodCount > 0 && WasPet
                    ? Types.EmotionType.Happy
                    : Types.EmotionType.Sad;
            }

            return Types.EmotionType.Happy;
        }
    }
}
