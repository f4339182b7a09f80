using System;
using System.Collections.Generic;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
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
        public const int MaxHitPoints = 20;
        public int hp = MaxHitPoints;
        public int distanceToOcean;
        public bool isAttacked;
        /// <summary>
        /// True once something was bought in this city this turn.
        /// </summary>
        public bool alreadyBought;
        public ConstructTypeEnum constructType;
        public BuildingType buildingInConstruction;
        public UnitType unitInConstruction;

        /// <summary>
        /// The buildings built in the city.
        /// </summary>
        public List<BuildingType> buildings = new List<BuildingType>();
        /// <summary>
        /// Yields per turn, from UpdateNumbers, and the food and production stored so far.
        /// </summary>
        public int food;
        public int production;
        public int gold;
        public int search;
        public int foodStock;
        public int productionStock;

        /// <summary>
        /// Grows (or starves) with the food left once each citizen has eaten two, and adds the
        /// production to the construction, which is placed once paid.
        /// </summary>
        public void DoEndOfTurn()
        {
            UpdateNumbers();
            alreadyBought = false;
            hp = Math.Min(MaxHitPoints, hp + 2);
            foodStock += food - 2 * size;
            if (foodStock >= 10 + 5 * size)
            {
                size++;
                foodStock = 0;
            }
            else if (foodStock < 0)
            {
                size--;
                foodStock = 0;
            }
            if (constructType == ConstructTypeEnum.Unit)
            {
                productionStock += production;
                if (productionStock >= unitInConstruction.cost)
                {
                    productionStock -= unitInConstruction.cost;
                    HexWorld.instance.PlaceUnit(unitInConstruction.type, position, owner, this);
                    constructType = ConstructTypeEnum.Nothing;
                    unitInConstruction = null;
                }
            }
            else if (constructType == ConstructTypeEnum.Building && !IsScienceOrWealth())
            {
                productionStock += production;
                if (productionStock >= buildingInConstruction.constructionCost)
                {
                    productionStock -= buildingInConstruction.constructionCost;
                    buildings.Add(buildingInConstruction);
                    if (buildingInConstruction.isUniqueInCivilization)
                        owner.uniqueBuildings.Add(buildingInConstruction);
                    if (buildingInConstruction.isUniqueInWorld)
                        Global.uniqueBuildings.Add(buildingInConstruction);
                    constructType = ConstructTypeEnum.Nothing;
                    buildingInConstruction = null;
                }
            }
            UpdateNumbers();
        }

        /// <summary>
        /// The units the city can build: naval ones only by the ocean.
        /// </summary>
        public List<UnitType> GetAvailableUnits()
        {
            return GameData.instance.unitTypes.FindAll(u => u.isAvailableForCity && (u.dimension != UnitDimensionEnum.Naval || distanceToOcean == 1));
        }

        /// <summary>
        /// The production still missing, times Global.constructionCostRatio.
        /// </summary>
        public int GetPriceToBuyBuilding(BuildingType building)
        {
            return Math.Max(0, building.constructionCost - productionStock) * Global.constructionCostRatio;
        }

        public int GetPriceToBuyUnit(UnitType unit)
        {
            return Math.Max(0, unit.cost - productionStock) * Global.constructionCostRatio;
        }

        /// <summary>
        /// Recomputes the city's yields from its hex and its best terrains (by Worth), as many as
        /// it has citizens, its buildings (flat, then percent) and, for Science and Wealth, its
        /// production turned into search or gold; then the owner's totals per turn.
        /// </summary>
        public void UpdateNumbers()
        {
            food = 1;
            production = 1;
            gold = 0;
            search = 1 + size;
            List<HexData> worked = ownedTerrains.FindAll(h => h != cityHexData);
            worked.Sort((a, b) => Worth(b).CompareTo(Worth(a)));
            worked = worked.GetRange(0, Math.Min(size, worked.Count));
            worked.Add(cityHexData);
            foreach (HexData hex in worked)
                AddYields(hex, ref food, ref production, ref gold);
            foreach (BuildingType b in buildings)
            {
                food += b.foodIsPercent ? 0 : b.food;
                production += b.productionIsPercent ? 0 : b.production;
                gold += (b.goldIsPercent ? 0 : b.gold) - b.maintenanceCost;
                search += b.searchIsPercent ? 0 : b.search;
            }
            foreach (BuildingType b in buildings)
            {
                food += b.foodIsPercent ? food * b.food / 100 : 0;
                production += b.productionIsPercent ? production * b.production / 100 : 0;
                gold += b.goldIsPercent ? Math.Max(gold, 0) * b.gold / 100 : 0;
                search += b.searchIsPercent ? search * b.search / 100 : 0;
            }
            if (IsScienceOrWealth())
            {
                if (buildingInConstruction.type == BuildingTypeEnum.Science)
                    search += production;
                else
                    gold += production;
            }
            owner.goldPerTurn = 0;
            owner.searchPointPerTurn = 0;
            owner.population = 0;
            foreach (City city in owner.cities)
            {
                owner.goldPerTurn += city.gold;
                owner.searchPointPerTurn += city.search;
                owner.population += city.size;
            }

            // What the hex yields to the city: by its biome, and its improvement's.
            void AddYields(HexData hex, ref int food, ref int production, ref int gold)
            {
                switch (hex.biome)
                {
                    case BiomeEnum.Grassland: food += 2; break;
                    case BiomeEnum.Plain: case BiomeEnum.Forest: food++; production++; break;
                    case BiomeEnum.Hill: production += 2; break;
                    case BiomeEnum.Jungle: case BiomeEnum.Tundra: case BiomeEnum.Marsh: food++; break;
                    case BiomeEnum.Mountain: production++; break;
                    case BiomeEnum.Desert: case BiomeEnum.Ice: break;
                    default: food++; gold++; break;
                }
                if (hex.terrainImprovement != null)
                {
                    food += hex.terrainImprovement.food;
                    production += hex.terrainImprovement.production;
                    gold += hex.terrainImprovement.gold;
                }
            }

            // How good a hex is to work: the most yield in all, then the most production, then the
            // most food.
            (int, int, int) Worth(HexData hex)
            {
                int f = 0, p = 0, g = 0;
                AddYields(hex, ref f, ref p, ref g);
                return (f + p + g, p, f);
            }
        }

        private bool IsScienceOrWealth()
        {
            return constructType == ConstructTypeEnum.Building
                && (buildingInConstruction.type == BuildingTypeEnum.Science || buildingInConstruction.type == BuildingTypeEnum.Wealth);
        }
    }
}
