using DalreLor.Shared.Geom;

namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// A point of a triangulation.
	/// </summary>
	public class Site : ICoord
	{
		Point _coord;

		public Site(Point p)
		{
			_coord = p;
		}

		public Point coord {
			get { return _coord; }
		}
	}
}
