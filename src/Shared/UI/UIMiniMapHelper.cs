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
            panelBigMap.gameObject.SetActive(!panelBigMap.gameObject.activeSelf);
        }

        /// <summary>
        /// Narrows the bounds to the hexes the user has discovered (the whole world when the
        /// mini map is on error).
        /// </summary>
        public void UpdateBigMap()
        {
            HexWorld world = HexWorld.instance;
            if (isOnError)
                return;
            minX = minY = float.MaxValue;
            maxX = maxY = 0f;
            for (int x = 0; x < world.worldHexWidth; x++)
                for (int y = 0; y < world.worldHexHeight; y++)
                    if (world.GetHexData(x, y).visibility != HexVisibility.Hidden)
                    {
                        minX = Mathf.Min(minX, x);
                        minY = Mathf.Min(minY, y);
                        maxX = Mathf.Max(maxX, x);
                        maxY = Mathf.Max(maxY, y);
                    }
        }
    }
}
