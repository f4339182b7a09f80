using System;
using System.Collections.Generic;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex.Generator;
using UnityEngine;

namespace DalreLor.Shared.Hex
{
    /// <summary>
    /// One tile: its position, biome and, once placed in a grid, its vertices and its six
    /// neighbours (slots 0 top-right, 1 right, 2 bottom-right, 3 bottom-left, 4 left, 5 top-left).
    /// In a world it also knows its island and map, what stands on it (units, city, improvements),
    /// the city whose territory it belongs to, and what the user sees of it.
    /// </summary>
    public class HexData
    {
        public HexPoint worldPosition;
        public HexTypeEnum type;
        public BiomeEnum biome;
        public List<HexVertex> vertices;
        public List<HexData> neighbors = new List<HexData> { null, null, null, null, null, null };

        public HexMap map;
        public HexIsland island;
        public bool hasCoast;
        public ResourceTypeEnum resourceType;
        public HexVisibility visibility;

        public List<Unit> units = new List<Unit>();
        public City city;
        public City territory;
        public TerrainImprovementType terrainImprovement;
        public UrbanImprovementType urbanImprovement;

        /// <summary>
        /// The forest or jungle group whose merged mesh holds this tile's trees, and the range of
        /// that mesh's vertices that belong to this tile.
        /// </summary>
        public GameObject forestjungleObject;
        public int forestjungleStartVertex;
        public int forestjungleNbVertices;

        public HexData(int x, int y, HexMap map, HexTypeEnum type, BiomeEnum biome)
        {
            worldPosition = new HexPoint(x, y);
            this.map = map;
            this.type = type;
            this.biome = biome;
            vertices = new List<HexVertex>(new HexVertex[type == HexTypeEnum.SevenVertices ? 7 : 6]);
        }

        /// <summary>
        /// The unit of this tile that defends best against the attacker.
        /// </summary>
        public Unit GetBestDefendingUnit(Unit attacker)
        {
            Unit best = null;
            foreach (Unit unit in units)
                if (best == null || unit.DefenceStrength() > best.DefenceStrength())
                    best = unit;
            return best;
        }
    }
}
