using System;
using UnityEngine;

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

        public void InitBigMap()
        {
            throw new NotImplementedException("#7");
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
