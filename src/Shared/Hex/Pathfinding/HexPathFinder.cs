using System;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.Hex.Pathfinding
{
    /// <summary>
    /// Shortest paths over the neighbours of HexData, under the movement rules of a unit. Each
    /// method returns null when no path exists.
    /// </summary>
    public static class HexPathFinder
    {
        public static HexPath<HexData> FindPath(HexData start, HexData destination)
        {
            throw new NotImplementedException("#9");
        }

        public static HexPath<HexData> FindLandPath(HexData start, HexData destination, Unit unit)
        {
            throw new NotImplementedException("#9");
        }

        public static HexPath<HexData> FindLandPathToNearestCoast(HexData start, HexData destination, Unit unit)
        {
            throw new NotImplementedException("#9");
        }

        public static HexPath<HexData> FindWaterPathToNearestCoast(HexData start, HexData destination, Unit unit)
        {
            throw new NotImplementedException("#9");
        }

        public static bool PathTraverseOcean(HexPath<HexData> path)
        {
            throw new NotImplementedException("#9");
        }
    }
}
