/*
 * Mutable 2D point with float coordinates. It has static helpers for distance, interpolation and
 * three-point orientation, and instance vector helpers for difference and length.
 */
using UnityEngine;

namespace DalreLor.Shared.Geom
{
    public class Point
    {
		/*****************/
		/*   VARIABLES   */
		/*****************/

		#region VARIABLES
		public float x;
		public float y;

		#endregion


		/******************/
		/* INITIALIZATION */
		/******************/

		#region INITIALIZATION
		/// <summary>
		/// This method instantiate the class
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public Point(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public Point() {}
		#endregion


		/*************/
		/*   LOGIC   */
		/*************/

		#region LOGIC
		public override string ToString()
	    {
	         return "Point X/Y : " + x + " / " + y;
	    }

	    public static float distance(Point pt1, Point pt2)
	    {
	        return Mathf.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.y - pt2.y) * (pt1.y - pt2.y));
	    }

	    public static Point interpolate(Point p1, Point p2, float f)
	    {
	        // f weights p1: f = 1 gives p1 and f = 0 gives p2. For example, f = 0.25 from (0,0) to
	        // (4,0) gives (3,0).
	        float x3 = f * p1.x + (1 - f) * p2.x;
	        float y3 = f * p1.y + (1 - f) * p2.y;
	        return new Point(x3, y3);
	    }
	    public static float ccw(Point p1, Point p2, Point p3)
	    {
	        // Signed doubled area of the triangle: positive when p3 turns counterclockwise from
	        // p1→p2 with y up, and zero if collinear. For example, (0,0),(1,0),(0,1) gives 1.
	        return ((p2.x - p1.x) * (p3.y - p1.y)) - ((p2.y - p1.y) * (p3.x - p1.x));
	    }
	    public Point subtract(Point p2)
	    {
	        return new Point(this.x - p2.x, this.y - p2.y);
	    }

	    public float l2()
	    {
	        // Squared length; it skips the square root.
	        return this.x * this.x + this.y * this.y;
	    }

	    public float length()
	    {
	        return Mathf.Sqrt(this.x * this.x + this.y * this.y);
	    }
		#endregion
    }
}
