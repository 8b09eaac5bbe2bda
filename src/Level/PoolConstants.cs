using Network;

namespace Level
{
    /// <summary>
    /// The payload keys NetworkActionReceiver sends under, named onto the shared key table
    /// DataIndex so sender and receivers read the same slots.
    /// </summary>
    public static class PoolConstants
    {
        public const byte ERROR = DataIndex.Success;
        public const byte JOB_ID = DataIndex.JobId;
        public const byte BUILDING_TYPE = DataIndex.OriginBuilding;
        public const byte BUILDING_TARGET_TYPE = DataIndex.TargetBuilding;
        public const byte TIME_COST = DataIndex.TimeCost;
        public const byte ITEM_ID = DataIndex.ItemId;
        public const byte CONDITION = DataIndex.CashCost;
        public const byte EDUCATION_TYPE = DataIndex.Education;
        public const byte LEVEL = DataIndex.EducationLevel;
        public const byte INT_PARAM = DataIndex.Cancelled;
        public const byte PRICE = DataIndex.Interest;
        public const byte ITEM_HEALTH = DataIndex.HealthEffect;
        public const byte ITEM_HAPPINESS = DataIndex.HappinessEffect;
        public const byte TAB_INDEX = DataIndex.Index;
        public const byte CRIME_DURATION = DataIndex.CrimeDuration;
        public const byte EMOJI_TYPE = DataIndex.Type;
        public const byte EMOJI_ID = DataIndex.Number;
        public const byte HEX_AFFECTED_BUILDINGTYPE = DataIndex.AffectedBuilding;
        public const byte PLAYER_WEEK_DATA = DataIndex.WeekData;
    }
}
