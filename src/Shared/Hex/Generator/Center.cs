using System.Collections.Generic;
using DalreLor.Shared.Geom;
using UnityEngine;

namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// A map cell holding terrain flags and values plus its grid position (x, y) on an offset hex
	/// layout, where the neighbour offsets depend on isOdd.
	/// </summary>
	public class Center
	{
		/*****************/
		/*   VARIABLES   */
		/*****************/

		#region VARIABLES
		public int index;
		public Point point;  // location
		public bool water;  // lake or ocean
		public bool ocean;  // ocean
		public bool coast;  // land polygon touching an ocean
		public bool border;  // at the edge of the map
		public BiomeEnum biome;  // biome type (see article)
		public double elevation;  // 0.0-1.0
		public double moisture;  // 0.0-1.0

		public List<Center> neighbors;
		public List<GraphEdge> borders;
		public List<Corner> corners;  // Polygon vertices
		public bool isOdd;

		/// <summary>
		/// To avoid creatinig the same hexagons multiple times and save performance
		/// </summary>
		public int hexIndex;
		public int x,y;

		/// <summary>
		/// Used to store the index of a vertex between boundaridesCornersArray
		/// Required when mapgen adds new corners at the sea's border
		/// </summary>
		public int vertexIndex;


		public bool isWeld;	//is a water edge next

		public bool[] isCoast = {false,false,false,false,false,false};

		public int[] coastVertex = new int[6];

		public Center[] hexNeighbors= {null,null,null,null,null,null}; //0:UR(TopRight);1:MR(MidRight);2:DR(DownRight);3:DL;4:ML;5:UL(UpLeft)
		public Vector2[] uvs = new Vector2[7];

		public Color[] colors = {new Color(),new Color(),new Color(),new Color(),new Color(),new Color(),new Color()};

		public bool[] coastIsDrawn = {false,false,false,false,false,false};

		#endregion


		/*************/
		/*   LOGIC   */
		/*************/

		#region LOGIC
		public List<HexPoint> GetNeighborsHex()
		{
			// Always six entries in the fixed order. Nothing is checked against map bounds, so
			// border cells yield coordinates off the grid.
			List<HexPoint> neighbors = new List<HexPoint>();
			// The order matches hexNeighbors indices 0-5. Diagonal neighbours shift by one in x
			// between odd and even cells: up-right is x+1 on odd cells and x on even cells.
			if(isOdd){  //	/	/
				neighbors.Add(new HexPoint(this.x+1, this.y+1));	//TopRight
				neighbors.Add(new HexPoint(this.x+1, this.y));	//MidRight
				neighbors.Add(new HexPoint(this.x+1, this.y-1));	//DownRight
				neighbors.Add(new HexPoint(this.x, this.y-1));		//DownLeft
				neighbors.Add(new HexPoint(this.x-1, this.y));	//MidLeft
				neighbors.Add(new HexPoint(this.x, this.y+1));	//TopLeft
			}else{ //  \  \
				neighbors.Add(new HexPoint(this.x, this.y+1));		//TopRight
				neighbors.Add(new HexPoint(this.x+1, this.y));		//MidRight
				neighbors.Add(new HexPoint(this.x, this.y-1));		//DownRight
				neighbors.Add(new HexPoint(this.x-1, this.y-1));	//DownLeft
				neighbors.Add(new HexPoint(this.x-1, this.y));		//MidLeft
				neighbors.Add(new HexPoint(this.x-1, this.y+1));	//TopLeft
			}

			return neighbors;

		}
		/// <summary>
		/// Uses the same offsets as GetNeighborsHex for one direction n in 0-5, so both must change
		/// together.
		/// </summary>
		public HexPoint GetNeighbor (int n)
		{
			if(isOdd){  //	/	/
				switch (n)
				{
				case 0:
					return new HexPoint(this.x+1, this.y+1);
				case 1:
					return new HexPoint(this.x+1, this.y);
				case 2:
					return new HexPoint(this.x+1, this.y-1);
				case 3:
					return new HexPoint(this.x, this.y-1);
				case 4:
					return new HexPoint(this.x-1, this.y);
				case 5:
					return new HexPoint(this.x, this.y+1);
				}
			}else{ //  \  \
				switch (n)
				{
				case 0:
					return new HexPoint(this.x, this.y+1);
				case 1:
					return new HexPoint(this.x+1, this.y);
				case 2:
					return new HexPoint(this.x, this.y-1);
				case 3:
					return new HexPoint(this.x-1, this.y-1);
				case 4:
					return new HexPoint(this.x-1, this.y);
				case 5:
					return new HexPoint(this.x-1, this.y+1);
				}
			}
			// Any n outside 0-5 ends here, returning (0,0), which is also a valid cell coordinate.
			return new HexPoint(0,0);
		}
		#endregion
	}
}
