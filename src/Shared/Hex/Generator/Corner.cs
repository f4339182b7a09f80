using System.Collections.Generic;

namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// A polygon vertex of the map graph, with the terrain values computed on it.
	/// </summary>
	public class Corner
	{
		public bool water;  // lake or ocean
		public bool ocean;  // ocean
		public bool coast;  // touches ocean and land polygons
		public double elevation;  // 0.0-1.0
		public double moisture;  // 0.0-1.0
		public int river;  // 0 if no river, or volume of water in river

		public List<GraphEdge> protrudes = new List<GraphEdge>();
		public List<Corner> adjacent = new List<Corner>();
		public Corner downslope;  // pointer to adjacent corner most downhill
	}
}
