using System.Collections.Generic;
using DalreLor.Shared.Hex.Generator;

namespace DalreLor.Shared.Hex
{
    /// <summary>
    /// One tile: its position, biome and, once placed in a grid, its vertices and its six
    /// neighbours (slots 0 top-right, 1 right, 2 bottom-right, 3 bottom-left, 4 left, 5 top-left).
    /// </summary>
    public class HexData
    {
        public HexPoint worldPosition;
        public HexTypeEnum type;
        public BiomeEnum biome;
        public List<HexVertex> vertices;
        public List<HexData> neighbors = new List<HexData> { null, null, null, null, null, null };

        public HexData(int x, int y, object map, HexTypeEnum type, BiomeEnum biome)
        {
            worldPosition = new HexPoint(x, y);
            this.type = type;
            this.biome = biome;
            vertices = new List<HexVertex>(new HexVertex[type == HexTypeEnum.SevenVertices ? 7 : 6]);
        }
    }
}
