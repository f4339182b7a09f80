using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using UnityEngine;

namespace DalreLor.Shared.Game
{
    /// <summary>
    /// Moves a unit's GameObject along a path on the engine loop; isMoving stays true until it
    /// arrives.
    /// </summary>
    public class UnitController : MonoBehaviour
    {
        public bool isMoving;

        public void MoveUnitToHex(List<HexData> path)
        {
            throw new NotImplementedException("#9");
        }

        /// <summary>
        /// Moves along the path building the road or railroad of the unit's order.
        /// </summary>
        public void RoadToHex(List<HexData> path)
        {
            throw new NotImplementedException("#9");
        }
    }
}
