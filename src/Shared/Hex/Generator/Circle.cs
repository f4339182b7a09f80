/*
 * Holder of a center point and a radius, built from float coordinates.
 */
using System;
using DalreLor.Shared.Geom;

namespace DalreLor.Shared.Hex.Generator
{
    public class Circle
    {
        public Circle(float centerX, float centerY, float radius)
        {
            this.center = new Point(centerX, centerY);
            this.radius = radius;
        }
        public Point center;
        /// <summary>
        /// Stored as double while the constructor takes a float, so the value widens without loss.
        /// </summary>
        public double radius;


        public override String ToString()
        {
            return "Circle (center: " + this.center + "; radius: " + this.radius + ")";
        }
    }
}
