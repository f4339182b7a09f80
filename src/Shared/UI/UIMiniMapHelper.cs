using System;
using UnityEngine;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The small and the big map of the world screen. The bounds are in hexes.
    /// </summary>
    public class UIMiniMapHelper : MonoBehaviour
    {
        public bool isOnError;
        public float minX;
        public float minY;
        public float maxX;
        public float maxY;
        public RectTransform panelBigMap;

        /// <summary>
        /// The big map spans the whole world.
        /// </summary>
        public void InitBigMap()
        {
            minX = 0f;
            minY = 0f;
            maxX = HexWorld.instance.worldHexWidth - 1;
            maxY = HexWorld.instance.worldHexHeight - 1;
        }

        /// <summary>
        /// Switches between the small and the big map.
        /// </summary>
        public void SwitchMap()
        {
            throw new NotImplementedException("#9");
        }

        public void UpdateBigMap()
        {
            throw new NotImplementedException("#9");
        }
    }
}
