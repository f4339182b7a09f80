using System.Collections.Generic;
using UnityEngine;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// Draws a city's territory outline with the LineRenderer of its GameObject.
    /// </summary>
    [RequireComponent(typeof(LineRenderer))]
    public class CityTerritoryHelper : MonoBehaviour
    {
        public void SetPoints(List<Vector3> points)
        {
            LineRenderer lineRenderer = GetComponent<LineRenderer>();
            lineRenderer.loop = true;
            lineRenderer.positionCount = points.Count;
            lineRenderer.SetPositions(points.ToArray());
        }
    }
}
