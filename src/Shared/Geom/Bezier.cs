using System;
using UnityEngine;

namespace DalreLor.Shared.Geom
{
    /// <summary>
    /// Cubic Bezier curves drawn into textures.
    /// </summary>
    public static class Bezier
    {
        /// <summary>
        /// Strokes the cubic curve from start to end, pulled by the two control points, into the
        /// texture: the curve is cut into the given number of segments, each drawn with the given
        /// thickness in pixels.
        /// </summary>
        public static void DrawBezier(int thickness, Texture2D texture, Vector2 start, Vector2 control1, Vector2 control2, Vector2 end, Color color, int segments)
        {
            throw new NotImplementedException("#7");
        }
    }
}
