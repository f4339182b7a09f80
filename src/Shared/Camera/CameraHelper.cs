using System;
using System.Collections;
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
            transform.position = Above(target);
        }

        /// <summary>
        /// Glides the camera to the object over the given time, in seconds.
        /// </summary>
        public void MovePositionToGameObjectSlowly(GameObject target, float duration)
        {
            StartCoroutine(Glide(Above(target), duration));
        }

        /// <summary>
        /// Where the camera looks at the object: over it, at the camera's height.
        /// </summary>
        private Vector3 Above(GameObject target)
        {
            return new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z);
        }

        private IEnumerator Glide(Vector3 goal, float duration)
        {
            Vector3 start = transform.position;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                transform.position = Vector3.Lerp(start, goal, t / duration);
                yield return null;
            }
            transform.position = goal;
        }
    }
}
