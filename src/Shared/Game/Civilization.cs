using System.Collections.Generic;

namespace DalreLor.Shared.Game
{
    public class Civilization
    {
        public CivilizationEnum race;
        public string name;
        public string leaderName;
        /// <summary>
        /// City names, given in order to the civilisation's new cities.
        /// </summary>
        public List<string> cities = new List<string>();
        public List<CivilizationAbility> abilities = new List<CivilizationAbility>();
        public List<BuildingType> uniqueBuildings = new List<BuildingType>();
        public List<UnitType> uniqueUnits = new List<UnitType>();
    }
}
