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
            Vector2 previous = start;
            for (int i = 1; i <= segments; i++)
            {
                float t = i / (float)segments;
                float u = 1 - t;
                Vector2 point = u * u * u * start + 3 * u * u * t * control1 + 3 * u * t * t * control2 + t * t * t * end;
                // Each segment is stamped pixel by pixel with a thickness x thickness square.
                int steps = Mathf.CeilToInt(Mathf.Max(Mathf.Abs(point.x - previous.x), Mathf.Abs(point.y - previous.y))) + 1;
                for (int s = 0; s <= steps; s++)
                {
                    Vector2 p = Vector2.Lerp(previous, point, s / (float)steps);
                    for (int dx = 0; dx < thickness; dx++)
                        for (int dy = 0; dy < thickness; dy++)
                            texture.SetPixel(Mathf.RoundToInt(p.x) + dx - thickness / 2, Mathf.RoundToInt(p.y) + dy - thickness / 2, color);
                }
                previous = point;
            }
        }
    }
}
