using System;
using UnityEngine;

namespace DalreLor.Shared.Camera
{
    /// <summary>
    /// The world camera: its bounds over the map and its moves to a game object.
    /// </summary>
    public class CameraHelper : MonoBehaviour
    {
        public static CameraHelper instance;

        /// <summary>
        /// The far ends of the map along X and Z, in world units.
        /// </summary>
        public float maxX;
        public float maxZ;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Centres the camera on the object at once.
        /// </summary>
        public void MovePositionToGameObject(GameObject target)
        {
            throw new NotImplementedException("#9");
        }

        /// <summary>
        /// Glides the camera to the object over the given time, in seconds.
        /// </summary>
        public void MovePositionToGameObjectSlowly(GameObject target, float duration)
        {
            throw new NotImplementedException("#9");
        }
    }
}
