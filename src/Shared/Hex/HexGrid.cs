/*
 * Builds a width-by-height grid of pointy-topped hexagons on the XZ plane, with odd rows shifted
 * right by half a hex, and answers queries over it. The constructor fills hexes with HexData and
 * their six HexVertex corners in one of two layouts. With a zero offset, touching hexes share
 * corner objects. Otherwise each hex gets its own inset corners, joined by nextInside rings,
 * nextOutside links and neighbor references. GetTerritory walks those links to trace the outline
 * of a set of hexes, GetTerritoryForRageSpline reprojects that outline, and GetHexPointInRadius
 * grows rings outward through neighbors.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace DalreLor.Shared.Hex {

	public class HexGrid  {
		
		#region attributes
		
		private int _width;
		private int _height;
		/// <summary>
		/// Zero selects the shared-corner layout; any other value is the per-hex inset in world
		/// units, converted from a percentage of _tile_s in the constructor when requested.
		/// </summary>
		private float _offset;
		
		private float _tile_s;			// is equal to distance between center and a vertex
		/// <summary>
		/// Half of _tile_s: the z distance from a hex center to its four side corners.
		/// </summary>
		private float _tile_s_med;
		private float _tile_w;			// is equal to distance between two opposite edges
		/// <summary>
		/// Half of _tile_w: the x distance from a center to either flat side, and also the shift
		/// applied to odd rows.
		/// </summary>
		private float _tile_w_med;
		
		/// <summary>
		/// Indexed [x,y], where y is the row and maps to world z.
		/// </summary>
		public HexData[,] hexes;
		
		#endregion
		
		#region constructors
		
		public HexGrid(int width, int height, float offset, bool offsetIsPercent, float tileSize){
					
			_width = width;
			_height = height;
			_offset = offset;
			
			_tile_s = tileSize;
			_tile_s_med = (tileSize*0.5f);
			// sqrt(3) times tileSize; with tileSize 1, _tile_w is about 1.732 and _tile_w_med
			// about 0.866.
			_tile_w = (Mathf.Sqrt(3)/2f)*(_tile_s*2f);
			_tile_w_med = _tile_w*0.5f;
			
			hexes = new HexData[width,height];
				
			// A zero offset means touching hexes share HexVertex objects: a corner is created
			// once, and later hexes append themselves to its parents. This branch fills only
			// vertices and parents, not neighbors or the next links.
			if(offset == 0){
				// create the grid
				
				int verticeIndex = -1;
				
				// topVertices holds the upper zigzag of the last finished row. Index 0 is the
				// first hex's top-left corner, followed by the top and top-right of each hex, so
				// there are 2*width+1 entries. bottomVertices buffers that zigzag while an even
				// row is built.
				HexVertex[] topVertices = new HexVertex[width*2+1];
				HexVertex[] bottomVertices = new HexVertex[width*2+1];
				
				// allVertices keeps creation order, and verticeIndex is its last index; several
				// shared corners are found again by index arithmetic that depends on that order.
				List<HexVertex> allVertices = new List<HexVertex>();
				
				for(int y=0; y<height; y++){
					for(int x=0; x<width; x++){
					
						// With tileSize 1, hex (0,0) centers at x 0.866, z 1, and hex (1,1) at x
						// 1.732+0.866+0.866=3.464, z 1.5+1=2.5.
						float worldX = (x*_tile_w) + ((y % 2) * _tile_w_med + _tile_w_med);
						float worldY = (y*_tile_s*1.5f) + _tile_s;
						
						// Each hex starts as SixVertices and Ocean; its vertices slots are filled
						// in the branches below.
						HexData hex = new HexData(x, y, null, HexTypeEnum.SixVertices, DalreLor.Shared.Hex.Generator.BiomeEnum.Ocean);
						hexes[x,y] = hex;
						
						// first row
						if(y == 0){
							// The very first hex creates all six corners; later first-row hexes
							// create four and reuse the two right-side corners of the hex to their
							// left.
							if(x == 0){
								// top
								Vector3 a = new Vector3(worldX,0,worldY+_tile_s);
								HexVertex va = new HexVertex(a,hex);
								hex.vertices[0] = va;
								allVertices.Add(va);
								verticeIndex++;
								int a_index = verticeIndex;
								// top_right
								Vector3 b = new Vector3(worldX+_tile_w_med,0,worldY+_tile_s_med);
								HexVertex vb = new HexVertex(b,hex);
								hex.vertices[1] = vb;
								allVertices.Add(vb);
								verticeIndex++;
								// bottom_right
								Vector3 c = new Vector3(b.x,0,worldY-_tile_s_med);
								HexVertex vc = new HexVertex(c,hex);
								hex.vertices[2] = vc;
								allVertices.Add(vc);
								verticeIndex++;
								// bottom
								Vector3 d = new Vector3(worldX,0,worldY-_tile_s);
								HexVertex vd = new HexVertex(d,hex);
								hex.vertices[3] = vd;
								allVertices.Add(vd);
								verticeIndex++;
								// bottom_left
								Vector3 e = new Vector3(worldX-_tile_w_med,0,c.z);
								HexVertex ve = new HexVertex(e,hex);
								hex.vertices[4] = ve;
								allVertices.Add(ve);
								verticeIndex++;
								int e_index = verticeIndex;
								// top_left
								Vector3 f = new Vector3(e.x,0,b.z);
								HexVertex vf = new HexVertex(f,hex);
								hex.vertices[5] = vf;
								allVertices.Add(vf);
								verticeIndex++;
								int f_index = verticeIndex;
								
								// update the vertices[] variable for the next row
								topVertices[0] = vf;
								topVertices[1] = va;
								topVertices[2] = vb;
								
							}else{
								// top
								Vector3 a = new Vector3(worldX,0,worldY+_tile_s);
								HexVertex va = new HexVertex(a,hex);
								hex.vertices[0] = va;
								allVertices.Add(va);
								verticeIndex++;
								int a_index = verticeIndex;
								// top_right
								Vector3 b = new Vector3(worldX+_tile_w_med,0,worldY+_tile_s_med);
								HexVertex vb = new HexVertex(b,hex);
								hex.vertices[1] = vb;
								allVertices.Add(vb);
								verticeIndex++;
								// bottom_right
								Vector3 c = new Vector3(b.x,0,worldY-_tile_s_med);
								HexVertex vc = new HexVertex(c,hex);
								hex.vertices[2] = vc;
								allVertices.Add(vc);
								verticeIndex++;
								// bottom
								Vector3 d = new Vector3(worldX,0,worldY-_tile_s);
								HexVertex vd = new HexVertex(d,hex);
								hex.vertices[3] = vd;
								allVertices.Add(vd);
								verticeIndex++;
								// bottom_left
								int e_index;
								// Reuses the left hex's bottom-right corner. Hex 0 added six
								// vertices (0..5) and this hex four, so at x 1 verticeIndex is 9
								// and 9-7 gives 2, hex 0's corner c. From x 2 on, the left hex
								// added only four, so at x 2 verticeIndex is 13 and 13-5 gives 8.
								if(x == 1){
									e_index = verticeIndex-7;
								}else{
									e_index = verticeIndex-5;
								}
								HexVertex ve = allVertices[e_index];
								hex.vertices[4] = ve;
								ve.parents.Add(hex);
								// top_left
								int f_index = e_index-1;
								HexVertex vf = allVertices[f_index];
								hex.vertices[5] = vf;
								vf.parents.Add(hex);
								
								// update the vertices[] variable for the next row
								topVertices[((x+1)*2)-1] = va;
								topVertices[((x+1)*2)] = vb;
							}
						}else{
							// if we are in the left border
							if(x == 0){
								
								// if the hex in pointing to right
								if((y%2) > 0){
									// top
									Vector3 a = new Vector3(worldX,0,worldY+_tile_s);
									HexVertex va = new HexVertex(a,hex);
									hex.vertices[0] = va;
									allVertices.Add(va);
									verticeIndex++;
									// top_right
									Vector3 b = new Vector3(worldX+_tile_w_med,0,worldY+_tile_s_med);
									HexVertex vb = new HexVertex(b,hex);
									hex.vertices[1] = vb;
									allVertices.Add(vb);
									verticeIndex++;
									// bottom_right
									HexVertex vc = topVertices[(x+1)*2+1];
									hex.vertices[2] = vc;
									vc.parents.Add(hex);
									// bottom
									HexVertex vd = topVertices[(x+1)*2];
									hex.vertices[3] = vd;
									vd.parents.Add(hex);
									// bottom_left
									HexVertex ve = topVertices[(x+1)*2-1];
									hex.vertices[4] = ve;
									ve.parents.Add(hex);
									// top_left
									Vector3 f = new Vector3(ve.position.x,0,b.z);
									HexVertex vf = new HexVertex(f,hex);
									hex.vertices[5] = vf;
									allVertices.Add(vf);
									verticeIndex++;
									
									// update the vertices[] variable for the next row
									topVertices[0] = vf;
									topVertices[1] = va;
									topVertices[2] = vb;
								}else{
									// top
									Vector3 a = new Vector3(worldX,0,worldY+_tile_s);
									HexVertex va = new HexVertex(a,hex);
									hex.vertices[0] = va;
									allVertices.Add(va);
									verticeIndex++;
									// top_right
									Vector3 b = new Vector3(worldX+_tile_w_med,0,worldY+_tile_s_med);
									HexVertex vb = new HexVertex(b,hex);
									hex.vertices[1] = vb;
									allVertices.Add(vb);
									verticeIndex++;
									// bottom_right
									HexVertex vc = topVertices[1];
									hex.vertices[2] = vc;
									vc.parents.Add(hex);
									// bottom
									HexVertex vd = topVertices[0];
									hex.vertices[3] = vd;
									vd.parents.Add(hex);
									// bottom_left
									Vector3 e = new Vector3(worldX-_tile_w_med,0,vc.position.z);
									HexVertex ve = new HexVertex(e,hex);
									hex.vertices[4] = ve;
									allVertices.Add(ve);
									verticeIndex++;
									// top_left
									Vector3 f = new Vector3(e.x,0,b.z);
									HexVertex vf = new HexVertex(f,hex);
									hex.vertices[5] = vf;
									allVertices.Add(vf);
									verticeIndex++;
									
									// update the vertices[] variable for the next row
									bottomVertices[0] = vf;
									bottomVertices[1] = va;
									bottomVertices[2] = vb;
								}
								
							}else{
								
								// determine the direction in which is pointing the hex
								int dir = y % 2;
								// if the hex is pointing to right
								if(x == width-1 && dir == 1){
									// top
									Vector3 a = new Vector3(worldX,0,worldY+_tile_s);
									HexVertex va = new HexVertex(a,hex);
									hex.vertices[0] = va;
									allVertices.Add(va);
									verticeIndex++;
									int a_index = verticeIndex;
									// top_right
									Vector3 b = new Vector3(worldX+_tile_w_med,0,worldY+_tile_s_med);
									HexVertex vb = new HexVertex(b,hex);
									hex.vertices[1] = vb;
									allVertices.Add(vb);
									verticeIndex++;
									// bottom_right
									Vector3 c = new Vector3(worldX+_tile_w_med,0,worldY-_tile_s_med);
									HexVertex vc = new HexVertex(c,hex);
									hex.vertices[2] = vc;
									allVertices.Add(vc);
									verticeIndex++;
									// bottom
									HexVertex vd = topVertices[topVertices.Length-1];
									hex.vertices[3] = vd;
									vd.parents.Add(hex);
									// bottom_left
									HexVertex ve = topVertices[topVertices.Length-2];
									hex.vertices[4] = ve;
									ve.parents.Add(hex);
									// top_left
									int f_index = a_index-1;
									HexVertex vf = allVertices[f_index];
									hex.vertices[5] = vf;
									vf.parents.Add(hex);
									
									// update the vertices[] variable for the next row
									topVertices[((x+1)*2)-1] = va;
									topVertices[((x+1)*2)] = vb;
								}else{
									// top
									Vector3 a = new Vector3(worldX,0,worldY+_tile_s);
									HexVertex va = new HexVertex(a,hex);
									hex.vertices[0] = va;
									allVertices.Add(va);
									verticeIndex++;
									int a_index = verticeIndex;
									// top_right
									Vector3 b = new Vector3(worldX+_tile_w_med,0,worldY+_tile_s_med);
									HexVertex vb = new HexVertex(b,hex);
									hex.vertices[1] = vb;
									allVertices.Add(vb);
									verticeIndex++;
									// bottom_right
									int vc_index = (x*2)+1+((y % 2)*2);
									HexVertex vc = topVertices[vc_index];
									hex.vertices[2] = vc;
									vc.parents.Add(hex);
									// bottom
									vc_index--;
									HexVertex vd = topVertices[vc_index];
									hex.vertices[3] = vd;
									vd.parents.Add(hex);
									// bottom_left
									int ve_index = allVertices.IndexOf(vd)-1;
									HexVertex ve = allVertices[ve_index];
									hex.vertices[4] = ve;
									ve.parents.Add(hex);
									// top_left
									int f_index;
									// At x 1 the left hex is hex 0, which made three vertices in
									// odd rows (a, b, f) and four in even rows (a, b, e, f), so
									// a_index-3+(y%2) lands on its top-right either way. Further
									// right, the left hex made only its top and top-right, so
									// a_index-1 is used.
									if(x == 1) {
										f_index = a_index-3+(y % 2);
									}else{
										f_index = a_index-1;
									}
									HexVertex vf = allVertices[f_index];
									hex.vertices[5] = vf;
									vf.parents.Add(hex);
									
									// update the vertices[] variable for the next row
									if(y%2 == 0){
										bottomVertices[((x+1)*2)-1] = va;
										bottomVertices[((x+1)*2)] = vb;
									}else{
										topVertices[((x+1)*2)-1] = va;
										topVertices[((x+1)*2)] = vb;
									}
								}
							}
						}
					}
					
					// After an even row other than row 0, which writes topVertices directly, the
					// buffered zigzag becomes the one the next row reads.
					if(y % 2 == 0 && y > 1){
						Array.Copy(bottomVertices,topVertices,bottomVertices.Length);
					}
				}
				
			}
			else{
				
				// Converts a percentage of the corner radius to world units; for example, tileSize
				// 2 and offset 10 give 0.2. The offset property then returns this converted value.
				if(offsetIsPercent){
					_offset = (_tile_s/100f)*offset;
				}
				
				// For each x of the last finished row, these three lists hold its top, top-right
				// and top-left corners (vertices[0], [1] and [5]), which the next row links to.
				List<HexVertex> previousTopVertices = new List<HexVertex>();
				List<HexVertex> previousMiddleVertices = new List<HexVertex>();
				List<HexVertex> previousBottomVertices = new List<HexVertex>();				
				
				// The top-right and bottom-right corners of the hex just built to the left, used
				// for linking within a row.
				HexVertex previousMiddleVertex = null;
				HexVertex previousBottomVertex = null;
				
				// first row
				for(int x=0; x<width; x++){
					
					int y=0;
					
					float worldX = (x*_tile_w) + ((y % 2) * _tile_w_med + _tile_w_med);
					float worldY = (y*_tile_s*1.5f) + _tile_s;
					
					HexData hex = new HexData(x, y, null, HexTypeEnum.SixVertices, DalreLor.Shared.Hex.Generator.BiomeEnum.Ocean);
					hexes[x,y] = hex;
					
					// create the 6 new vertices (top, top_right, bottom_right, bottom, bottom_left, top_left) of the current hex
					HexVertex topVertex;
					// Top and bottom move toward the center by _offset in z, and the four side
					// corners by _offset in x only. Hexes side by side therefore end up 2*_offset
					// apart.
					Vector3 topPosition = new Vector3(worldX,0,worldY+_tile_s-_offset);
					topVertex = new HexVertex(topPosition, hex);
					hex.vertices[0] = topVertex;
						
					HexVertex topRightVertex;
					Vector3 topRightPosition = new Vector3(worldX+_tile_w_med-_offset,0,worldY+_tile_s_med);
					topRightVertex = new HexVertex(topRightPosition, hex);
					hex.vertices[1] = topRightVertex;
						
					HexVertex bottomRightVertex;
					Vector3 bottomRightPosition = new Vector3(topRightPosition.x,0,worldY-_tile_s_med);
					bottomRightVertex = new HexVertex(bottomRightPosition, hex);
					hex.vertices[2] = bottomRightVertex;
					
					HexVertex bottomVertex;
					Vector3 bottomPosition = new Vector3(worldX,0,worldY-_tile_s+_offset);
					bottomVertex = new HexVertex(bottomPosition, hex);
					hex.vertices[3] = bottomVertex;
					
					HexVertex bottomLeftVertex;
					Vector3 bottomLeftPosition = new Vector3(worldX-_tile_w_med+_offset,0,bottomRightPosition.z);
					bottomLeftVertex = new HexVertex(bottomLeftPosition, hex);
					hex.vertices[4] = bottomLeftVertex;
						
					HexVertex topLeftVertex;
					Vector3 topLeftPosition = new Vector3(bottomLeftPosition.x,0,topRightPosition.z);
					topLeftVertex = new HexVertex(topLeftPosition,hex);
					hex.vertices[5] = topLeftVertex;
					
					// update the vertices' next		
					topVertex.nextInside = topRightVertex;
					topRightVertex.nextInside = bottomRightVertex;
					bottomRightVertex.nextInside = bottomVertex;
					bottomVertex.nextInside = bottomLeftVertex;
					bottomLeftVertex.nextInside = topLeftVertex;
					topLeftVertex.nextInside = topVertex;
					
					// link the lasts vertices of the previous hex with the new ones
					if(x > 0){
						
						// the previous bottomRight
						bottomLeftVertex.nextOutside = previousBottomVertex;
						// the previous topRight
						previousMiddleVertex.nextOutside = topLeftVertex;
						
						// we also have to link the related hexes
						HexData previousHex = previousMiddleVertex.parents[0];
						// Across the gap, the left hex's bottom-right and top-right are joined by
						// nextOutside to this hex's bottom-left and top-left, so an outline walk
						// can hop between them. neighbors[i] is the hex across the edge from
						// vertex i to vertex i+1: 0 upper-right, 1 right, 2 lower-right, 3
						// lower-left, 4 left, 5 upper-left. This branch never adds parents, so
						// parents[0] is the creating hex.
						previousHex.neighbors[1] = hex;
						hex.neighbors[4] = previousHex;
					}
					
					// update the 'previous' variables
					previousTopVertices.Add(topVertex);
					// Despite their names, the middle and bottom lists receive the top-right and
					// top-left corners.
					previousMiddleVertices.Add(topRightVertex);
					previousBottomVertices.Add(topLeftVertex);

					// update the 'previous' variables
					previousMiddleVertex = topRightVertex;
					previousBottomVertex = bottomRightVertex;
				}
				
				// the rest of the rows
				for(int y=1; y<height; y++){
					
					// to stock the current row vertices and link them with vertices of the next row
					List<HexVertex> currentTopVertices = new List<HexVertex>();
					List<HexVertex> currentMiddleVertices = new List<HexVertex>();
					List<HexVertex> currentBottomVertices = new List<HexVertex>();
					
					// determine the direction in which is oriented the hex
					bool direction = (y % 2) == 1;
					
					// create a line of vertices
					for(int x=0; x<width; x++){
						
						// calcul the new X (and Y) point
						float worldX = (x*_tile_w) + ((y % 2) * _tile_w_med + _tile_w_med);
						float worldY = (y*_tile_s*1.5f) + _tile_s;
						
						// update our 'grid',
						HexData hex = new HexData(x, y, null, HexTypeEnum.SixVertices, DalreLor.Shared.Hex.Generator.BiomeEnum.Ocean);
						hexes[x,y] = hex;
						
						// we create the new vertices //
						// 1. create the 2 top vertices //
						HexVertex topVertex;
						Vector3 topPosition = new Vector3(worldX,0,worldY+_tile_s-_offset);
						topVertex = new HexVertex(topPosition, hex);
						hex.vertices[0] = topVertex;

						HexVertex topRightVertex;
						Vector3 topRightPosition = new Vector3(worldX+_tile_w_med-_offset,0,worldY+_tile_s_med);
						topRightVertex = new HexVertex(topRightPosition, hex);
						hex.vertices[1] = topRightVertex;
						
						// 2. create the 2 middle vertices //
						HexVertex bottomRightVertex;
						Vector3 bottomRightPosition = new Vector3(topRightPosition.x,0,worldY-_tile_s_med);
						bottomRightVertex = new HexVertex(bottomRightPosition, hex);
						hex.vertices[2] = bottomRightVertex;
						
						// 3. create the 2 bottom vertices //
						HexVertex bottomVertex;
						Vector3 bottomPosition = new Vector3(worldX,0,worldY-_tile_s+_offset);
						bottomVertex = new HexVertex(bottomPosition, hex);
						hex.vertices[3] = bottomVertex;
						
						// 4. create the last 2 vertices //
						HexVertex bottomLeftVertex;
						Vector3 bottomLeftPosition = new Vector3(worldX-_tile_w_med+_offset,0,bottomRightPosition.z);
						bottomLeftVertex = new HexVertex(bottomLeftPosition, hex);
						hex.vertices[4] = bottomLeftVertex;
						
						HexVertex topLeftVertex;
						Vector3 topLeftPosition = new Vector3(bottomLeftPosition.x,0,topRightPosition.z);
						topLeftVertex = new HexVertex(topLeftPosition,hex);
						hex.vertices[5] = topLeftVertex;
						
						// update the vertices' next		
						topVertex.nextInside = topRightVertex;
						topRightVertex.nextInside = bottomRightVertex;
						bottomRightVertex.nextInside = bottomVertex;
						bottomVertex.nextInside = bottomLeftVertex;
						bottomLeftVertex.nextInside = topLeftVertex;
						topLeftVertex.nextInside = topVertex;

						// link the lasts vertices of the previous hex with the new ones
						if(x > 0){
							
							// the previous bottomRight
							bottomLeftVertex.nextOutside = previousBottomVertex;
							// the previous topRight
							previousMiddleVertex.nextOutside = topLeftVertex;
							
							HexData previousHex = previousMiddleVertex.parents[0];
							hex.neighbors[4] = previousHex;
							previousHex.neighbors[1] = hex;
							
							// The last hex of an odd row has no (x+1,y-1) below it, so only the
							// lower-left side is linked.
							if(x == width-1){
								
								if(direction){
									bottomVertex.nextOutside = previousMiddleVertices[x];
									previousTopVertices[x].nextOutside = bottomLeftVertex;
									
									previousHex = previousTopVertices[x].parents[0];
									hex.neighbors[3] = previousHex;
									previousHex.neighbors[0] = hex;
									
								}else{
									bottomRightVertex.nextOutside = previousTopVertices[x];
									bottomVertex.nextOutside = previousMiddleVertices[x-1];
									previousBottomVertices[x].nextOutside = bottomVertex;
									previousTopVertices[x-1].nextOutside = bottomLeftVertex;
									
									previousHex = previousTopVertices[x-1].parents[0];
									hex.neighbors[3] = previousHex;
									previousHex.neighbors[0] = hex;
									
									previousHex = previousTopVertices[x].parents[0];
									hex.neighbors[2] = previousHex;
									previousHex.neighbors[5] = hex;
								}
							}else{
								// The bottom-right hops to the top of (x+1,y-1), and the top of
								// (x,y-1) hops to bottom-left. At the bottom corner, the top-left
								// of (x+1,y-1) leads to bottom, which leads to the top-right of
								// (x,y-1).
								if(direction){
									
									bottomRightVertex.nextOutside = previousTopVertices[x+1];
									bottomVertex.nextOutside = previousMiddleVertices[x];
									previousBottomVertices[x+1].nextOutside = bottomVertex;
									previousTopVertices[x].nextOutside = bottomLeftVertex;
									
									previousHex = previousTopVertices[x].parents[0];
									hex.neighbors[3] = previousHex;
									previousHex.neighbors[0] = hex;
									
									previousHex = previousTopVertices[x+1].parents[0];
									hex.neighbors[2] = previousHex;
									previousHex.neighbors[5] = hex;
									
								}else{
									
									bottomRightVertex.nextOutside = previousTopVertices[x];
									bottomVertex.nextOutside = previousMiddleVertices[x-1];
									previousBottomVertices[x].nextOutside = bottomVertex;
									previousTopVertices[x-1].nextOutside = bottomLeftVertex;
									
									previousHex = previousTopVertices[x-1].parents[0];
									hex.neighbors[3] = previousHex;
									previousHex.neighbors[0] = hex;
									
									previousHex = previousTopVertices[x].parents[0];
									hex.neighbors[2] = previousHex;
									previousHex.neighbors[5] = hex;
								}
							}
							
						}else{
							// In odd rows hex 0 sits over both (0,y-1) and (1,y-1). In even rows
							// it overhangs the left edge, and only (0,y-1) lies below as neighbor
							// 2.
							if(direction){
								
								bottomRightVertex.nextOutside = previousTopVertices[1];
								bottomVertex.nextOutside = previousMiddleVertices[0];
								previousTopVertices[0].nextOutside = bottomLeftVertex;
								previousBottomVertices[1].nextOutside = bottomVertex;
								
								HexData previousHex = previousTopVertices[0].parents[0];
								HexData previousHex2 = previousTopVertices[1].parents[0];
								hex.neighbors[3] = previousHex;
								previousHex.neighbors[0] = hex;
								hex.neighbors[2] = previousHex2;
								previousHex2.neighbors[5] = hex;
								
							}else{
								bottomRightVertex.nextOutside = previousTopVertices[0];
								previousBottomVertices[0].nextOutside = bottomVertex;
							
								HexData previousHex = previousTopVertices[0].parents[0];
								hex.neighbors[2] = previousHex;
								previousHex.neighbors[5] = hex;
							}
						}
						
						// update the 'previous' variables
						previousMiddleVertex = topRightVertex;
						previousBottomVertex = bottomRightVertex;
						
						currentTopVertices.Add(topVertex);
						currentMiddleVertices.Add(topRightVertex);
						currentBottomVertices.Add(topLeftVertex);
					}
					
					// replace the old row by the new one
					previousTopVertices = currentTopVertices;
					previousMiddleVertices = currentMiddleVertices;
					previousBottomVertices = currentBottomVertices;
				}
			}
		}

		#endregion
		
		#region getters & setters
		
		public int width{ get{ return _width; } }
		
        public int height{ get{ return _height; } }
		
		public float offset{ get{ return _offset;} }
		
		#endregion
		
		#region methods
		/// <summary>
		/// Traces the outline of the hexes at pts as an ordered list of corners. It needs a
		/// non-empty pts, because pts[0] is read directly. It also needs the links assigned when
		/// offset is nonzero, since it walks nextInside and nextOutside.
		/// </summary>
		public List<HexVertex> GetTerritory(List<HexPoint> pts){
			
			int minIndex = 0;
			HexPoint minPt = pts[minIndex];
			for(int i=1; i<pts.Count; i++){
				HexPoint point = pts[i];
				if(point.x < minPt.x){
					minPt = point;
				}
			}
			List<HexData> hexes = new List<HexData>();
			hexes.Add(this.hexes[minPt.x,minPt.y]);
			// Removes the smallest-x point (the first one on ties) from the caller's list; its hex
			// was already placed first.
			pts.Remove(minPt);
			for(int i=0; i<pts.Count; i++){
				HexPoint point = pts[i];
				hexes.Add(this.hexes[point.x,point.y]);
			}
			
			List<HexVertex> vertices = new List<HexVertex>();
			for(int i=0; i<hexes.Count; i++){
				HexData hex = hexes[i];
				for(int v=0; v<6; v++){
					HexVertex vertex = hex.vertices[v];
					bool alreadyAdded = false;
					for(int j=0; j<vertices.Count; j++){
						// Corners are kept distinct by IsEqualTo; with six per hex, this check
						// grows quadratically with the number of hexes.
						if(vertices[j].IsEqualTo(vertex)){
							alreadyAdded = true;
							break;
						}
					}
					if(!alreadyAdded){
						vertices.Add(vertex);
					}
				}
				
			}
			
			// Drops each chain of three corners linked by nextOutside that all belong to selected
			// hexes, so the walk below never hops through those junctions.
			for(int i=0; i<vertices.Count; i++){
				HexVertex vertex = vertices[i];
				if(vertex.nextOutside != null){
					HexVertex nextVertex = vertex.nextOutside;
					if(vertices.Contains(nextVertex)){
						if(nextVertex.nextOutside != null){
							HexVertex nextNextVertex = nextVertex.nextOutside;
							if(vertices.Contains(nextNextVertex)){
								vertices.Remove(vertex);
								vertices.Remove(nextVertex);
								vertices.Remove(nextNextVertex);
								i--;
							}
						}
					}
				}
			}
			
			List<HexVertex> territory = new List<HexVertex>();
			// The start hex is the parent of a remaining corner with the largest grid y, taking
			// the larger x on ties; worldPosition is compared as HexPoint coordinates.
			HexData bottomHex = vertices[0].parents[0];
			for(int j=1; j<vertices.Count; j++){
				HexData currentHex = vertices[j].parents[0];
				if(currentHex.worldPosition.y > bottomHex.worldPosition.y){
					bottomHex = currentHex;
				}else if(currentHex.worldPosition.y == bottomHex.worldPosition.y && currentHex.worldPosition.x > bottomHex.worldPosition.x){
					bottomHex = currentHex;
				}
				
			}
			
			for(int i=0; i<vertices.Count; i++){
				HexVertex vertex = vertices[i];
				// The outline starts at that hex's top corner (vertices[0]) if it is still in the
				// set, then its nextInside.
				if(vertex.parents[0] == bottomHex && bottomHex.vertices[0] == vertex){
					territory.Add(vertex);
					territory.Add(vertex.nextInside);
					break;
				}
			}
			
			HexVertex firstVertex = territory[0];
			HexVertex lastVertex = territory[1];
			
			// At each corner the walk crosses to a neighboring hex through nextOutside when the
			// target is a kept corner, and otherwise continues around the current hex through
			// nextInside, until it returns to the first corner.
			while(lastVertex != firstVertex){
				// if this vertex has a next outside
				if(lastVertex.nextOutside != null){
					HexVertex tempVertex = lastVertex.nextOutside;
					// if the next outside is a vertex of this territory we follow it
					if(vertices.Contains(tempVertex)){
						territory.Add(tempVertex);
						lastVertex = tempVertex;
					}else{
						territory.Add(lastVertex.nextInside);
						lastVertex = lastVertex.nextInside;
					}
				}else{
					territory.Add(lastVertex.nextInside);
					lastVertex = lastVertex.nextInside;
				}
			}
			
			// The loop appends the start corner again when it closes; dropping that copy leaves
			// each corner once.
			territory.RemoveAt(territory.Count - 1);

			return territory;
		}
		
		/// <summary>
		/// Same outline as GetTerritory, and it likewise removes a point from pts. Each corner's y
		/// and z are swapped, so ground-plane x/z becomes x/y.
		/// </summary>
		public List<Vector3> GetTerritoryForRageSpline(List<HexPoint> pts){
			List<HexVertex> vertices = GetTerritory(pts);
			List<Vector3> outline = new List<Vector3>();
			for(int i=0; i<vertices.Count; i++){
				Vector3 position = vertices[i].position;
				outline.Add(new Vector3(position.x, position.z, position.y));
			}
			return outline;
		}
		
		public HexData GetHexData(HexPoint pt){
			// Returns null outside 0..width-1 by 0..height-1, for example for x -1 or x equal to
			// width.
			if(pt.x >= 0 && pt.y >= 0 && pt.x < width && pt.y < height){
				return hexes[pt.x,pt.y];
			}else{
				return null;
			}
		}
		
		/// <summary>
		/// Collects hexes in breadth-first rings through neighbors and returns the worldPosition of
		/// each one within radius steps. An unknown center gives an empty list, and radius 0 gives
		/// at most the center. neighbors is assigned by the constructor only when offset is
		/// nonzero.
		/// </summary>
		public List<HexPoint> GetHexPointInRadius( HexPoint ptCenter, int radius, bool centerInclusive ){
			
			// Every hex already reached, center included, so no hex is returned twice.
			List<HexData> list = new List<HexData>();
			List<HexPoint> returnList = new List<HexPoint>();
			
			HexData center = GetHexData( ptCenter );
			
			// if the center exists
			if( center != null ){
				list.Add( center );
				
				if( centerInclusive ){
					returnList.Add(center.worldPosition);
				}
				
				// if we have to cover more than the first ring
				if( radius > 0 ){
					// ring 1
					List<HexData> neighbours = new List<HexData>();
					
					// we are going to browse the 6 ring-1 hexes (neighbors of the center)
					for( int i=0; i<6; i++ ){
						// we get the top
						HexData currentNeighbour = center.neighbors[i];
						// IF it exists
						if( currentNeighbour != null ){
							// we add it to the list for ring 2 algorithm
							neighbours.Add( currentNeighbour );
							// we add it to the ring 1 list
							list.Add( currentNeighbour );
							// we return its positions
							returnList.Add( currentNeighbour.worldPosition );
						}
					}
					
					// ring 2
					for( int i=2; i<=radius; i++ ){
						
						// Each pass expands the previous ring by one step; away from the grid
						// edge, ring 2 adds 12 hexes and ring r adds 6r.
						List<HexData> nextRing = new List<HexData>();
						
						// for each hexes of the ring-1
						for( int j=0; j<neighbours.Count; j++ ){
							// get the related hex
							HexData ringOneHex = neighbours[j];
							
							// get its neighbours
							for( int k=0; k<6; k++ ){
								// we get the top
								HexData currentNeighbour = ringOneHex.neighbors[k];
								// IF it exists
								if( currentNeighbour != null && !list.Contains(currentNeighbour) ){
									// we add it to the list for ring 3 algorithm
									nextRing.Add( currentNeighbour );
									// we add it to the ring 1 list
									list.Add( currentNeighbour );
									// we return its positions
									returnList.Add( currentNeighbour.worldPosition );
								}
							}
						}
						
						// The ring just found becomes the frontier for the next pass.
						neighbours.Clear();
						
						for( int j=0; j<nextRing.Count; j++ ){
							neighbours.Add( nextRing[j] );
						}
					}
				}
			}
			
			return returnList;
		}
		
		#endregion
	}
}
