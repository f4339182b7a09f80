using System;
using System.Collections.Generic;
using DalreLor.Shared.Utils;
using UnityEngine;
using DalreLor.Shared.Hex.Generator;
using Random = DalreLor.Shared.Utils.Random;

namespace DalreLor.Shared.Hex {
    public partial class HexMap {

        /// <summary>
        /// Terrain weights per biome: grass, desert, tundra and marsh each own one color channel,
        /// while hill and mountain use UV x and y instead. Plain is all zero in both.
        /// </summary>
        private Color plainColor = new Color(0f, 0f, 0f, 0f);
        private Vector2 plainUV = new Vector2(0f, 0f);
        private Color grassColor = new Color(1f, 0f, 0f, 0f);
        private Vector2 grassUV = new Vector2(0f, 0f);
        private Color desertColor = new Color(0f, 1f, 0f, 0f);
        private Vector2 desertUV = new Vector2(0f, 0f);
        private Color tundraColor = new Color(0f, 0f, 1f, 0f);
        private Vector2 tundraUV = new Vector2(0f, 0f);
        private Color marshColor = new Color(0f, 0f, 0f, 1f);
        private Vector2 marshUV = new Vector2(0f, 0f);
        private Color hillColor = new Color(0f, 0f, 0f, 0f);
        private Vector2 hillUV = new Vector2(1f, 0f);
        private Color mountainColor = new Color(0f, 0f, 0f, 0f);
        private Vector2 mountainUV = new Vector2(0f, 1f);


        /// <summary>
        /// Same layout as the full set, with each weight at 0.5.
        /// </summary>
        private Color plainHalfColor = new Color(0f, 0f, 0f, 0f);
        private Vector2 plainHalfUV = new Vector2(0f, 0f);
        private Color grassHalfColor = new Color(.5f, 0f, 0f, 0f);
        private Vector2 grassHalfUV = new Vector2(0f, 0f);
        private Color desertHalfColor = new Color(0f, .5f, 0f, 0f);
        private Vector2 desertHalfUV = new Vector2(0f, 0f);
        private Color tundraHalfColor = new Color(0f, 0f, .5f, 0f);
        private Vector2 tundraHalfUV = new Vector2(0f, 0f);
        private Color marshHalfColor = new Color(0f, 0f, 0f, .5f);
        private Vector2 marshHalfUV = new Vector2(0f, 0f);
        private Color hillHalfColor = new Color(0f, 0f, 0f, 0f);
        private Vector2 hillHalfUV = new Vector2(.5f, 0f);
        private Color mountainHalfColor = new Color(0f, 0f, 0f, 0f);
        private Vector2 mountainHalfUV = new Vector2(0f, .5f);

        /// <summary>
        /// Same layout again, with each weight at 0.333.
        /// </summary>
        private Color plainThirdColor = new Color(0f, 0f, 0f, 0f);
        private Vector2 plainThirdUV = new Vector2(0f, 0f);
        private Color grassThirdColor = new Color(.333f, 0f, 0f, 0f);
        private Vector2 grassThirdUV = new Vector2(0f, 0f);
        private Color desertThirdColor = new Color(0f, .333f, 0f, 0f);
        private Vector2 desertThirdUV = new Vector2(0f, 0f);
        private Color tundraThirdColor = new Color(0f, 0f, .333f, 0f);
        private Vector2 tundraThirdUV = new Vector2(0f, 0f);
        private Color marshThirdColor = new Color(0f, 0f, 0f, .333f);
        private Vector2 marshThirdUV = new Vector2(0f, 0f);
        private Color hillThirdColor = new Color(0f, 0f, 0f, 0f);
        private Vector2 hillThirdUV = new Vector2(.333f, 0f);
        private Color mountainThirdColor = new Color(0f, 0f, 0f, 0f);
        private Vector2 mountainThirdUV = new Vector2(0f, .333f);


        public int width;
        public int height;

        public List<HexData> lstHexes;
        public HexData[,] ptHexes;

        public HexWorld world;

        public List<List<HexData>> lstBorders;

        public Center[,] centersCoord;
        public List<Center> centers;

        public List<Corner> corners;
        public List<GraphEdge> edges;

        public HexIsland parent;

        /// <summary>
        /// Hex radius, meaning center to corner. The private fields below are derived from it once
        /// in the constructor.
        /// </summary>
        public float _tile_s;
        private float _tile_s_med;
        private float _tile_w;
        private float _tile_w_med;
        private float _tile_h_75;
        private float _tile_height;
        public Vector2 offset;
        public HexPoint hexOffset;

        private int _bumps;
        private double _startAngle;
        private double _dipAngle;
        private double _dipWidth;

        public uint _seed;
        public uint _islandSeed;
        private Random _random;
        private Random _randomMountain;

        public HexMapShapeEnum _shape;
        public double _islandFactor;

        private double _perlinXOffset;
        private double _perlinYOffset;

        public HexMapSizeEnum _mapSize;

        public bool needsMoreRandomness = true;

        private InsideDelegate IsInside;

        public bool _randomBiome;

        public int id;
        public HexWorldParam localParam;


        private const double _lakeThreshold = 0.3;

        private Guid _debugGuid = Guid.NewGuid();

        /// <summary>
        /// Derives the tile geometry, sets up the two random sources, fixes a square grid size from
        /// mapSize and then calls reset() last so it sees the final width and height.
        /// </summary>
        public HexMap(float tile_size, Vector2 offset, HexPoint hexOffset, HexWorld world,
                      uint seed, uint islandSeed, HexMapShapeEnum shape, double islandFactor, HexMapSizeEnum mapSize,
                      HexIsland parent, bool randomBiome)
        {
            lstHexes = new List<HexData>();
            this.parent = parent;

            _tile_s = tile_size;
            _tile_s_med = _tile_s * 0.5f;
            // Pointy-top hex with s = 1: height 2, width sqrt(3) ≈ 1.732, half width 0.866, and
            // row pitch (three quarters of the height) 1.5.
            _tile_height = _tile_s * 2;
            _tile_w = Mathf.Sqrt(3) / 2 * _tile_height;
            _tile_w_med = _tile_w * .5f;
            _tile_h_75 = _tile_height * .75f;
            this.offset = offset;
            this.hexOffset = hexOffset;
            _islandFactor = islandFactor;
            this.world = world;

            _shape = shape;
            _random = new Random();
            _randomMountain = new Random();
            _seed = seed;
            _islandSeed = islandSeed;
            _randomBiome = randomBiome;
            // GenerateShapePoints runs before the seeds below are assigned to _random and
            // _randomMountain.
            GenerateShapePoints();

            _random.seed = seed;
            _randomMountain.seed = seed;

            _mapSize = mapSize;
            int size = Hex.GetNumPointsFromHexMapSize(mapSize);
            // The grid is always square with side floor(sqrt(size)). For example, 1000 points
            // gives 31 x 31, so 961 cells.
            width = (int)Mathf.Sqrt(size);
            height = width;

            reset();
        }
        public HexMap()
        {}

        /// <summary>
        /// Returns null outside 0..width-1 / 0..height-1. Inside the grid, the first request for a
        /// cell creates an Ocean Center and stores it. Later calls return that same instance, so
        /// repeated lookups never duplicate cells. Requires centersCoord to be allocated at least
        /// width x height.
        /// </summary>
        private Center GetCenter(int x, int y) {
            if (x < 0 || y < 0 || x >= width || y >= height)
                return null;
       
            if (centersCoord[x, y] == null) 
			{
                Center c = new Center() { biome = BiomeEnum.Ocean, x = x, y = y };
				centersCoord[x, y] = c;
				return c;
			} 
			else 
			{
				return centersCoord[x,y];
			}
        }

        

        /// <summary>
        /// Builds one flat mesh of xTile * zTile unconnected hexes in the y = 0 plane. Tiles share
        /// no vertices, so each keeps its own UVs. SixVertices uses 6 corners and 4 triangles per
        /// tile. SevenVertices adds a center vertex and uses 6 triangles. A zero count in either
        /// dimension yields an empty mesh.
        /// </summary>
        public Mesh GenerateMeshSimple(int xTile, int zTile, HexTypeEnum type) {
            int size = xTile * zTile;
            int vertexSize = 0;
            int triangleSize = 0;

            if (type == HexTypeEnum.SixVertices) {
                vertexSize = 6;
                triangleSize = 4;
            } else {
                vertexSize = 7;
                triangleSize = 6;
            }



            // Three indices per triangle. For example, 2 x 2 tiles of SevenVertices give 28
            // vertices and 72 indices.
            int _triangleSize = size * 3 * triangleSize;
            int _vertexSize = size * vertexSize;

            Vector3[] vertices = new Vector3[_vertexSize];
            Vector3[] normals = new Vector3[_vertexSize];
            Vector2[] uvs = new Vector2[_vertexSize];
            int[] triangles = new int[_triangleSize];

            for (int z = 0; z < zTile; z++)
                for (int x = 0; x < xTile; x++) {
                    // Odd rows shift right by half a tile width so the rows interlock. Rows are
                    // 1.5 * s apart, and the extra half width and s move the first hex's corners
                    // onto x >= 0, z >= 0. With s = 1, tile (0,0) is centered at (0.866, 0, 1) and
                    // tile (0,1) at (1.732, 0, 2.5).
                    Vector3 v = new Vector3(x * _tile_w + (z % 2) * _tile_w_med + _tile_w_med, 0, z * _tile_s *1.5f + _tile_s);

                    // index is row-major. _index is the tile's first vertex and _index2 is its
                    // first triangle slot.
                    int index = z * xTile + x;
                    int _index = index * vertexSize;
                    int _index2 = index * 3 * triangleSize;

                    // Corners run clockwise seen from above: top, upper right, lower right,
                    // bottom, lower left, upper left. Unity treats clockwise triangles as
                    // front-facing, so the tiles face +y, matching the up normals. The UVs map the
                    // hex into the unit square.
                    vertices[_index] = new Vector3(v.x, 0, v.z + _tile_s);
                    normals[_index] = Vector3.up;
                    uvs[_index] = new Vector2(.5f, 1);

                    vertices[_index + 1] = new Vector3(v.x + _tile_w_med, 0, v.z + _tile_s_med);
                    normals[_index + 1] = Vector3.up;
                    uvs[_index + 1] = new Vector2(1, .75f);

                    vertices[_index + 2] = new Vector3(v.x + _tile_w_med, 0, v.z - _tile_s_med);
                    normals[_index + 2] = Vector3.up;
                    uvs[_index + 2] = new Vector2(1, .25f);

                    vertices[_index + 3] = new Vector3(v.x, 0, v.z - _tile_s);
                    normals[_index + 3] = Vector3.up;
                    uvs[_index + 3] = new Vector2(.5f, 0);

                    vertices[_index + 4] = new Vector3(v.x - _tile_w_med, 0, v.z - _tile_s_med);
                    normals[_index + 4] = Vector3.up;
                    uvs[_index + 4] = new Vector2(0, .25f);

                    vertices[_index + 5] = new Vector3(v.x - _tile_w_med, 0, v.z + _tile_s_med);
                    normals[_index + 5] = Vector3.up;
                    uvs[_index + 5] = new Vector2(0, .75f);

                    if (type == HexTypeEnum.SevenVertices) {

                        // The center vertex lets the tile be drawn as a fan of six triangles, all
                        // meeting at index 6.
                        vertices[_index + 6] = new Vector3(v.x, 0, v.z);
                        normals[_index + 6] = Vector3.up;
                        uvs[_index + 6] = new Vector2(.5f, .5f);

                        triangles[_index2 + 0] = (index * vertexSize + 0);
                        triangles[_index2 + 1] = (index * vertexSize + 1);
                        triangles[_index2 + 2] = (index * vertexSize + 6);

                        triangles[_index2 + 3] = (index * vertexSize + 1);
                        triangles[_index2 + 4] = (index * vertexSize + 2);
                        triangles[_index2 + 5] = (index * vertexSize + 6);

                        triangles[_index2 + 6] = (index * vertexSize + 2);
                        triangles[_index2 + 7] = (index * vertexSize + 3);
                        triangles[_index2 + 8] = (index * vertexSize + 6);

                        triangles[_index2 + 9] = (index * vertexSize + 3);
                        triangles[_index2 + 10] = (index * vertexSize + 4);
                        triangles[_index2 + 11] = (index * vertexSize + 6);

                        triangles[_index2 + 12] = (index * vertexSize + 4);
                        triangles[_index2 + 13] = (index * vertexSize + 5);
                        triangles[_index2 + 14] = (index * vertexSize + 6);

                        triangles[_index2 + 15] = (index * vertexSize + 5);
                        triangles[_index2 + 16] = (index * vertexSize + 0);
                        triangles[_index2 + 17] = (index * vertexSize + 6);
                    } else {
                        // Four triangles cover the hex with no center vertex: (0,1,2), (2,3,0),
                        // (3,5,0) and (3,4,5). All keep the clockwise winding.
                        triangles[_index2 + 0] = (index * vertexSize + 0);
                        triangles[_index2 + 1] = (index * vertexSize + 1);
                        triangles[_index2 + 2] = (index * vertexSize + 2);

                        triangles[_index2 + 3] = (index * vertexSize + 2);
                        triangles[_index2 + 4] = (index * vertexSize + 3);
                        triangles[_index2 + 5] = (index * vertexSize + 0);

                        triangles[_index2 + 6] = (index * vertexSize + 3);
                        triangles[_index2 + 7] = (index * vertexSize + 5);
                        triangles[_index2 + 8] = (index * vertexSize + 0);

                        triangles[_index2 + 9] = (index * vertexSize + 3);
                        triangles[_index2 + 10] = (index * vertexSize + 4);
                        triangles[_index2 + 11] = (index * vertexSize + 5);
                    }
                }

            Mesh ret = new Mesh();

            // Vertices must be assigned before triangles, because Unity checks each index against
            // the current vertex count.
            ret.vertices = vertices;
            ret.triangles = triangles;
            ret.normals = normals;
            ret.uv = uvs;

            return ret;
        }

        /// <summary>
        /// Makes the island again from the seeds it holds: the centers/corners/edges graph of the
        /// grid, land and water from the island shape, then elevations, downslopes, rivers,
        /// moisture and biomes.
        /// </summary>
        public void Generate()
        {
            throw new NotImplementedException("#6");
        }

        /// <summary>
        /// Same as Generate(), with new seeds for the map and the island shape.
        /// </summary>
        public void Generate(uint seed, uint islandSeed)
        {
            throw new NotImplementedException("#6");
        }

        /// <summary>
        /// Chooses IsInside, the island shape test, by _shape, seeded by _islandSeed.
        /// </summary>
        private void GenerateShapePoints()
        {
            throw new NotImplementedException("#6");
        }

        /// <summary>
        /// Empties the graph and hex lists (centers, corners, edges, hexes) so a new generation
        /// starts from a width x height grid.
        /// </summary>
        private void reset()
        {
            throw new NotImplementedException("#6");
        }

        /// <summary>
        /// Drops what generation needed and the built island does not, once its mesh is made.
        /// </summary>
        public void ClearVariables()
        {
            throw new NotImplementedException("#6");
        }

        /// <summary>
        /// Finds the coast edges of the land tiles and walks them into the border loops of
        /// lstBorders.
        /// </summary>
        private void GetCoasts()
        {
            throw new NotImplementedException("#6");
        }

        /// <summary>
        /// Builds the ground mesh of the island with its beaches.
        /// </summary>
        public Mesh GenerateMapWithBeach(HexIsland island)
        {
            throw new NotImplementedException("#6");
        }

        /// <summary>
        /// Builds the ground mesh of an island whose biomes come from the rows of island.mapTiles.
        /// </summary>
        public Mesh GenerateCustomMap(HexIsland island, float hexSize)
        {
            throw new NotImplementedException("#6");
        }

        /// <summary>
        /// Adds one hill tile, raised from the height texture, to the ground mesh lists.
        /// </summary>
        private void GenerateMountainHill(ref int lastVertex, List<Vector3> vertices, List<Vector2> uvs, List<int> triangles,
                                          List<Vector2> uvs2, List<Color> colors, Vector3 position, int tessellationLevel,
                                          Texture2D heightTexture, Center c, float rotation)
        {
            throw new NotImplementedException("#6");
        }

        /// <summary>
        /// Terrain weights of a biome, from the colour and UV fields at the top of this file: the
        /// full, half and third sets.
        /// </summary>
        private Color GetColorFromBiome(BiomeEnum biome)
        {
            throw new NotImplementedException("#6");
        }

        private Vector2 GetUVFromBiome(BiomeEnum biome)
        {
            throw new NotImplementedException("#6");
        }

        private Color GetHalfColorFromBiome(BiomeEnum biome)
        {
            throw new NotImplementedException("#6");
        }

        private Vector2 GetHalfUVFromBiome(BiomeEnum biome)
        {
            throw new NotImplementedException("#6");
        }

        private Color GetThirdColorFromBiome(BiomeEnum biome)
        {
            throw new NotImplementedException("#6");
        }

        private Vector2 GetThirdUVFromBiome(BiomeEnum biome)
        {
            throw new NotImplementedException("#6");
        }
    }
}
