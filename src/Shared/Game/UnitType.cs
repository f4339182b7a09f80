namespace DalreLor.Shared.Game
{
    public class UnitType
    {
        public UnitTypeEnum type;
        public string name;
        public UnitDimensionEnum dimension;
        public int cost;
        public int attack;
        public int defense;
        public int rangedAttack;
        public int rangedAttackDistance;
        /// <summary>
        /// Move points per turn.
        /// </summary>
        public int mp;
        public int distanceVisibility;
        /// <summary>
        /// How many units a ship carries.
        /// </summary>
        public int transportCapacity;
        public bool isAvailableForCity;
    }
}
