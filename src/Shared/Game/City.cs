using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using UnityEngine;

namespace DalreLor.Shared.Game
{
    /// <summary>
    /// A city and the territory it owns. Only one building or unit is in construction at a time,
    /// as constructType says.
    /// </summary>
    public class City
    {
        public Player owner;
        public string name;
        public HexPoint position;
        public HexData cityHexData;
        public GameObject unityCityObject;
        public List<HexData> ownedTerrains = new List<HexData>();
        public int size;
        public int hp;
        public int distanceToOcean;
        public bool isAttacked;
        /// <summary>
        /// True once something was bought in this city this turn.
        /// </summary>
        public bool alreadyBought;
        public ConstructTypeEnum constructType;
        public BuildingType buildingInConstruction;
        public UnitType unitInConstruction;

        public void DoEndOfTurn()
        {
            throw new NotImplementedException("#9");
        }

        public List<UnitType> GetAvailableUnits()
        {
            throw new NotImplementedException("#9");
        }

        public int GetPriceToBuyBuilding(BuildingType building)
        {
            throw new NotImplementedException("#9");
        }

        public int GetPriceToBuyUnit(UnitType unit)
        {
            throw new NotImplementedException("#9");
        }

        /// <summary>
        /// Recomputes the city's yields from its territory.
        /// </summary>
        public void UpdateNumbers()
        {
            throw new NotImplementedException("#9");
        }
    }
}
