using System;
using System.Collections;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Pathfinding;
using UnityEngine;

namespace DalreLor.Shared.Game
{
    /// <summary>
    /// Moves a unit's GameObject along a path on the engine loop; isMoving stays true until it
    /// arrives.
    /// </summary>
    public class UnitController : MonoBehaviour
    {
        /// <summary>
        /// Turns a unit spends building a road on one hex.
        /// </summary>
        public const int RoadTurns = 2;

        public bool isMoving;
        public Unit unit;
        /// <summary>
        /// The animation playing, until the time animationEnd.
        /// </summary>
        public UnitActionEnum animation = UnitActionEnum.None;
        public float animationEnd;

        public void MoveUnitToHex(List<HexData> path)
        {
            isMoving = true;
            StartCoroutine(Walk(path, false));
        }

        /// <summary>
        /// Moves along the path building the road or railroad of the unit's order.
        /// </summary>
        public void RoadToHex(List<HexData> path)
        {
            isMoving = true;
            StartCoroutine(Walk(path, true));
        }

        /// <summary>
        /// One hex after the other while move points last, stopping before a hex the unit cannot
        /// stand on (the other medium, another player's unit or city) and, building a road, on
        /// the first hex without it.
        /// </summary>
        private IEnumerator Walk(List<HexData> path, bool road)
        {
            foreach (HexData hex in path)
            {
                bool held = (hex.units.Count > 0 && hex.units[0].owner != unit.owner) || (hex.city != null && hex.city.owner != unit.owner);
                bool otherMedium = unit.type.dimension != UnitDimensionEnum.Air && hex.city == null
                    && HexPathFinder.IsWater(hex) != (unit.type.dimension == UnitDimensionEnum.Naval);
                if (unit.currentMovePoints <= 0 || held || otherMedium)
                    break;
                HexWorld.instance.MoveUnitToHex(unit, hex, false);
                do
                {
                    yield return null;
                } while (HexWorld.instance.unitIsMoving);
                if (road && (hex.urbanImprovement == null || hex.urbanImprovement.type != unit.urbanImprovement))
                {
                    unit.turnsForEndingAction = RoadTurns;
                    break;
                }
            }
            isMoving = false;
        }
    }
}
