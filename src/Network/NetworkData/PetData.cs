/*
 * A serializable snapshot of a pet's state, filled field by field from player.CurrentPet in
 * PlayerWeekData's constructor.
 */
using Types;

namespace Network.NetworkData
{
    [System.Serializable]
    public class PetData
    {
        public PetType PetType;
        public string SkinName;
        public bool IsAlive;
        public int WellBeingLevel;
        public int CurrentHappiness;
        public int CurrentHealth;
        public bool IsHungry;
        public int FoodCount;
        public bool WasPet;
        public bool HasKilledPet;
    }
}
