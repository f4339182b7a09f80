namespace DalreLor.Shared.Game
{
    /// <summary>
    /// What a building costs and gives. Each yield is a flat amount, or a percentage when its
    /// IsPercent flag is set.
    /// </summary>
    public class BuildingType
    {
        public BuildingTypeEnum type;
        public string name;
        public int constructionCost;
        public int maintenanceCost;
        public int culture;
        public bool cultureIsPercent;
        public int defense;
        public bool defenseIsPercent;
        public int food;
        public bool foodIsPercent;
        public int gold;
        public bool goldIsPercent;
        public int happy;
        public bool happyIsPercent;
        public int production;
        public bool productionIsPercent;
        public int search;
        public bool searchIsPercent;
        public bool isAvailableForCity;
        public bool isUniqueInCivilization;
        public bool isUniqueInWorld;
    }
}
