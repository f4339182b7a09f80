/*
 * Spins its object about axis at angle degrees per second, scaled by frame time.
 */
using UnityEngine;

namespace DalreLor.Shared.Geom{
	public class Rotate : MonoBehaviour {

		public Vector3 axis;
		public float angle; // degrees per second

		void Update () {
			transform.Rotate (axis, angle * Time.deltaTime);
		}
	}
}
