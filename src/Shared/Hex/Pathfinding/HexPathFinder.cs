using System;
using System.Collections.Generic;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex.Generator;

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
            return Find(start, destination, null, (hex, water) => true);
        }

        public static HexPath<HexData> FindLandPath(HexData start, HexData destination, Unit unit)
        {
            return Find(start, destination, unit, (hex, water) => !IsWater(hex));
        }

        /// <summary>
        /// Land from start, then water up to destination (a transport): the land part ends at the coast.
        /// </summary>
        public static HexPath<HexData> FindLandPathToNearestCoast(HexData start, HexData destination, Unit unit)
        {
            return Find(start, destination, unit, (hex, water) => water == IsWater(hex));
        }

        /// <summary>
        /// Water from start, then land up to destination (a unit to carry): the water part ends at the coast.
        /// </summary>
        public static HexPath<HexData> FindWaterPathToNearestCoast(HexData start, HexData destination, Unit unit)
        {
            return Find(start, destination, unit, (hex, land) => land != IsWater(hex));
        }

        public static bool PathTraverseOcean(HexPath<HexData> path)
        {
            return path != null && path.GetPath().Exists(IsWater);
        }

        public static bool IsWater(HexData hex)
        {
            return hex.biome == BiomeEnum.Ocean || hex.biome == BiomeEnum.Coast || hex.biome == BiomeEnum.Lake
                || hex.biome == BiomeEnum.OceanDeep || hex.biome == BiomeEnum.Sea || hex.biome == BiomeEnum.ThemeLake;
        }

        /// <summary>
        /// Breadth-first search: enter(hex, crossed) says whether a step onto hex is allowed, crossed
        /// being true once the path has left the medium allowed first (it never comes back). A hex
        /// held by another player's unit or city is entered only as the destination.
        /// </summary>
        private static HexPath<HexData> Find(HexData start, HexData destination, Unit unit, Func<HexData, bool, bool> enter)
        {
            Dictionary<(HexData, bool), (HexData, bool)?> from = new Dictionary<(HexData, bool), (HexData, bool)?>();
            Queue<(HexData, bool)> queue = new Queue<(HexData, bool)>();
            from[(start, false)] = null;
            queue.Enqueue((start, false));
            while (queue.Count > 0)
            {
                (HexData hex, bool crossed) current = queue.Dequeue();
                if (current.hex == destination)
                {
                    List<HexData> steps = new List<HexData>();
                    for ((HexData, bool)? step = current; step != null; step = from[step.Value])
                        steps.Insert(0, step.Value.Item1);
                    return new HexPath<HexData>(steps);
                }
                foreach (HexData next in current.hex.neighbors)
                {
                    if (next == null || (next != destination && unit != null && IsHeldByOther(next, unit.owner)))
                        continue;
                    bool crossed = current.crossed;
                    if (!enter(next, crossed))
                    {
                        if (crossed || !enter(next, true))
                            continue;
                        crossed = true;
                    }
                    if (from.ContainsKey((next, crossed)))
                        continue;
                    from[(next, crossed)] = current;
                    queue.Enqueue((next, crossed));
                }
            }
            return null;
        }

        private static bool IsHeldByOther(HexData hex, Player owner)
        {
            return (hex.units.Count > 0 && hex.units[0].owner != owner) || (hex.city != null && hex.city.owner != owner);
        }
    }
}
