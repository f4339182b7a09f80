using System;
using System.Collections.Generic;
using DalreLor.Shared.Game;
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
            int indexCount = size * 3 * triangleSize;
            int vertexCount = size * vertexSize;

            Vector3[] vertices = new Vector3[vertexCount];
            Vector3[] normals = new Vector3[vertexCount];
            Vector2[] uvs = new Vector2[vertexCount];
            int[] triangles = new int[indexCount];

            for (int z = 0; z < zTile; z++)
                for (int x = 0; x < xTile; x++) {
                    // Odd rows shift right by half a tile width so the rows interlock. Rows are
                    // 1.5 * s apart, and the extra half width and s move the first hex's corners
                    // onto x >= 0, z >= 0. With s = 1, tile (0,0) is centered at (0.866, 0, 1) and
                    // tile (0,1) at (1.732, 0, 2.5).
                    Vector3 v = new Vector3(x * _tile_w + (z % 2) * _tile_w_med + _tile_w_med, 0, z * _tile_s *1.5f + _tile_s);

                    // index is row-major. firstVertex is the tile's first vertex and firstIndex is
                    // its first triangle slot.
                    int index = z * xTile + x;
                    int firstVertex = index * vertexSize;
                    int firstIndex = index * 3 * triangleSize;

                    // Corners run clockwise seen from above: top, upper right, lower right,
                    // bottom, lower left, upper left. Unity treats clockwise triangles as
                    // front-facing, so the tiles face +y, matching the up normals. The UVs map the
                    // hex into the unit square.
                    vertices[firstVertex] = new Vector3(v.x, 0, v.z + _tile_s);
                    normals[firstVertex] = Vector3.up;
                    uvs[firstVertex] = new Vector2(.5f, 1);

                    vertices[firstVertex + 1] = new Vector3(v.x + _tile_w_med, 0, v.z + _tile_s_med);
                    normals[firstVertex + 1] = Vector3.up;
                    uvs[firstVertex + 1] = new Vector2(1, .75f);

                    vertices[firstVertex + 2] = new Vector3(v.x + _tile_w_med, 0, v.z - _tile_s_med);
                    normals[firstVertex + 2] = Vector3.up;
                    uvs[firstVertex + 2] = new Vector2(1, .25f);

                    vertices[firstVertex + 3] = new Vector3(v.x, 0, v.z - _tile_s);
                    normals[firstVertex + 3] = Vector3.up;
                    uvs[firstVertex + 3] = new Vector2(.5f, 0);

                    vertices[firstVertex + 4] = new Vector3(v.x - _tile_w_med, 0, v.z - _tile_s_med);
                    normals[firstVertex + 4] = Vector3.up;
                    uvs[firstVertex + 4] = new Vector2(0, .25f);

                    vertices[firstVertex + 5] = new Vector3(v.x - _tile_w_med, 0, v.z + _tile_s_med);
                    normals[firstVertex + 5] = Vector3.up;
                    uvs[firstVertex + 5] = new Vector2(0, .75f);

                    if (type == HexTypeEnum.SevenVertices) {

                        // The center vertex lets the tile be drawn as a fan of six triangles, all
                        // meeting at index 6.
                        vertices[firstVertex + 6] = new Vector3(v.x, 0, v.z);
                        normals[firstVertex + 6] = Vector3.up;
                        uvs[firstVertex + 6] = new Vector2(.5f, .5f);

                        triangles[firstIndex + 0] = (index * vertexSize + 0);
                        triangles[firstIndex + 1] = (index * vertexSize + 1);
                        triangles[firstIndex + 2] = (index * vertexSize + 6);

                        triangles[firstIndex + 3] = (index * vertexSize + 1);
                        triangles[firstIndex + 4] = (index * vertexSize + 2);
                        triangles[firstIndex + 5] = (index * vertexSize + 6);

                        triangles[firstIndex + 6] = (index * vertexSize + 2);
                        triangles[firstIndex + 7] = (index * vertexSize + 3);
                        triangles[firstIndex + 8] = (index * vertexSize + 6);

                        triangles[firstIndex + 9] = (index * vertexSize + 3);
                        triangles[firstIndex + 10] = (index * vertexSize + 4);
                        triangles[firstIndex + 11] = (index * vertexSize + 6);

                        triangles[firstIndex + 12] = (index * vertexSize + 4);
                        triangles[firstIndex + 13] = (index * vertexSize + 5);
                        triangles[firstIndex + 14] = (index * vertexSize + 6);

                        triangles[firstIndex + 15] = (index * vertexSize + 5);
                        triangles[firstIndex + 16] = (index * vertexSize + 0);
                        triangles[firstIndex + 17] = (index * vertexSize + 6);
                    } else {
                        // Four triangles cover the hex with no center vertex: (0,1,2), (2,3,0),
                        // (3,5,0) and (3,4,5). All keep the clockwise winding.
                        triangles[firstIndex + 0] = (index * vertexSize + 0);
                        triangles[firstIndex + 1] = (index * vertexSize + 1);
                        triangles[firstIndex + 2] = (index * vertexSize + 2);

                        triangles[firstIndex + 3] = (index * vertexSize + 2);
                        triangles[firstIndex + 4] = (index * vertexSize + 3);
                        triangles[firstIndex + 5] = (index * vertexSize + 0);

                        triangles[firstIndex + 6] = (index * vertexSize + 3);
                        triangles[firstIndex + 7] = (index * vertexSize + 5);
                        triangles[firstIndex + 8] = (index * vertexSize + 0);

                        triangles[firstIndex + 9] = (index * vertexSize + 3);
                        triangles[firstIndex + 10] = (index * vertexSize + 4);
                        triangles[firstIndex + 11] = (index * vertexSize + 5);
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
            GenerateShapePoints();
            _random.seed = _seed;
            _randomMountain.seed = _seed;
            reset();

            // One center a tile, row by row (the order the biome steps read), with its six corners
            // (0 top, then clockwise) and sides, shared with the tiles around it. A corner is found
            // by its place in half tile widths (x) and half tile sizes (z).
            Dictionary<long, Corner> cornerAt = new Dictionary<long, Corner>();
            int[] cornerX = { 0, 1, 1, 0, -1, -1 };
            int[] cornerZ = { 2, 1, -1, -2, -1, 1 };
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    Center c = GetCenter(x, y);
                    c.index = centers.Count;
                    c.isOdd = y % 2 == 1;
                    c.border = x == 0 || y == 0 || x == width - 1 || y == height - 1;
                    c.corners = new List<Corner>();
                    centers.Add(c);
                    for (int k = 0; k < 6; k++) {
                        long key = (2L * x + y % 2 + 1 + cornerX[k]) * 100000 + 3L * y + 2 + cornerZ[k];
                        Corner q;
                        if (!cornerAt.TryGetValue(key, out q)) {
                            q = new Corner();
                            cornerAt[key] = q;
                            corners.Add(q);
                        }
                        c.corners.Add(q);
                    }
                    for (int k = 0; k < 6; k++) {
                        Corner q0 = c.corners[k];
                        Corner q1 = c.corners[(k + 1) % 6];
                        if (!q0.adjacent.Contains(q1)) {
                            GraphEdge e = new GraphEdge() { v0 = q0, v1 = q1 };
                            edges.Add(e);
                            q0.protrudes.Add(e);
                            q1.protrudes.Add(e);
                            q0.adjacent.Add(q1);
                            q1.adjacent.Add(q0);
                        }
                        HexPoint n = c.GetNeighbor(k);
                        c.hexNeighbors[k] = GetCenter(n.x, n.y);
                    }
                }
            }

            // Water where the shape says so, and all round the map's edge; the ocean is the water
            // joined to the edge, other water is lakes.
            Queue<Center> oceans = new Queue<Center>();
            foreach (Center c in centers) {
                c.water = c.border || !IsInside(2.0 * c.x / (width - 1) - 1, 2.0 * c.y / (height - 1) - 1);
                c.ocean = c.border;
                if (c.border)
                    oceans.Enqueue(c);
            }
            while (oceans.Count > 0) {
                foreach (Center n in oceans.Dequeue().hexNeighbors) {
                    if (n != null && n.water && !n.ocean) {
                        n.ocean = true;
                        oceans.Enqueue(n);
                    }
                }
            }
            // A corner is ocean when all its tiles are, coast when it touches the ocean and land (a
            // lake never touches the ocean, which would have taken it), water when it touches water
            // and is not coast.
            foreach (Corner q in corners)
                q.ocean = true;
            foreach (Center c in centers) {
                foreach (Corner q in c.corners) {
                    q.ocean &= c.ocean;
                    q.coast |= c.ocean;
                    q.water |= c.water;
                }
            }
            foreach (Corner q in corners) {
                q.coast &= !q.ocean;
                q.water &= !q.coast;
            }

            // Elevation grows with the distance from the ocean: a little a step over water, one
            // (and a random part) a step over land.
            Queue<Corner> next = new Queue<Corner>();
            foreach (Corner q in corners) {
                q.elevation = q.ocean ? 0.0 : double.MaxValue;
                if (q.ocean)
                    next.Enqueue(q);
            }
            while (next.Count > 0) {
                Corner q = next.Dequeue();
                foreach (Corner s in q.adjacent) {
                    double elevation = q.elevation + 0.01;
                    if (!q.water && !s.water) {
                        elevation += 1;
                        if (needsMoreRandomness)
                            elevation += _random.NextFloatRange(0f, 1f);
                    }
                    if (elevation < s.elevation) {
                        s.elevation = elevation;
                        next.Enqueue(s);
                    }
                }
            }
            RedistributeElevations(LandCorners(corners));
            foreach (Corner q in corners) {
                if (q.ocean || q.coast)
                    q.elevation = 0.0;
            }
            AssignPolygonElevations();
            CalculateDownslopes();
            CreateRivers(width * height / 4);
            AssignCornerMoisture();
            RedistributeMoisture(LandCorners(corners));
            AssignPolygonMoisture();

            if (_randomBiome) {
                if (localParam != null)
                    AssignRandomBiomesFromParams();
                else
                    AssignRandomBiomes();
            } else if (localParam != null) {
                AssignBiomesFromParams();
            } else {
                AssignBiomes();
            }
            // The sea round the island is drawn as GenerateMap draws water: lake tiles, holes in
            // the ground with coast pieces on their land sides.
            foreach (Center c in centers) {
                if (c.ocean)
                    c.biome = BiomeEnum.Lake;
            }
            SetTextureSplatting();
        }

        /// <summary>
        /// Same as Generate(), with new seeds for the map and the island shape, and the grid size
        /// _mapSize now has.
        /// </summary>
        public void Generate(uint seed, uint islandSeed)
        {
            _seed = seed;
            _islandSeed = islandSeed;
            width = (int)Mathf.Sqrt(Hex.GetNumPointsFromHexMapSize(_mapSize));
            height = width;
            Generate();
        }

        /// <summary>
        /// Chooses IsInside, the island shape test, by _shape, seeded by _islandSeed. Radial: a
        /// ring of _bumps bumps, with a dip cut into it and a bay of _islandFactor inside it.
        /// Perlin: noise above _islandFactor, harder to pass far from the middle. Round: a disc.
        /// Square: all land.
        /// </summary>
        private void GenerateShapePoints()
        {
            Random islandRandom = new Random() { seed = _islandSeed };
            switch (_shape) {
                case HexMapShapeEnum.Radial:
                    _bumps = islandRandom.NextIntRange(1, 6);
                    _startAngle = islandRandom.NextFloatRange(0f, 2f * Mathf.PI);
                    _dipAngle = islandRandom.NextFloatRange(0f, 2f * Mathf.PI);
                    _dipWidth = islandRandom.NextFloatRange(0.2f, 0.7f);
                    IsInside = (x, y) => {
                        double angle = Math.Atan2(y, x);
                        double length = 0.5 * (Math.Max(Math.Abs(x), Math.Abs(y)) + Math.Sqrt(x * x + y * y));
                        double r1 = 0.5 + 0.40 * Math.Sin(_startAngle + _bumps * angle + Math.Cos((_bumps + 3) * angle));
                        double r2 = 0.7 - 0.20 * Math.Sin(_startAngle + _bumps * angle - Math.Sin((_bumps + 2) * angle));
                        if (Math.Abs(angle - _dipAngle) < _dipWidth || Math.Abs(angle - _dipAngle + 2 * Math.PI) < _dipWidth
                            || Math.Abs(angle - _dipAngle - 2 * Math.PI) < _dipWidth) {
                            r1 = r2 = 0.2;
                        }
                        return length < r1 || (length > r1 * _islandFactor && length < r2);
                    };
                    break;
                case HexMapShapeEnum.Perlin:
                    _perlinXOffset = islandRandom.NextFloatRange(0f, 1000f);
                    _perlinYOffset = islandRandom.NextFloatRange(0f, 1000f);
                    IsInside = (x, y) => Mathf.PerlinNoise((float)(_perlinXOffset + (x + 1) * 2), (float)(_perlinYOffset + (y + 1) * 2))
                                         > _islandFactor + 0.3 * (x * x + y * y);
                    break;
                case HexMapShapeEnum.Round:
                    IsInside = (x, y) => x * x + y * y < 0.64;
                    break;
                default:
                    IsInside = (x, y) => true;
                    break;
            }
        }

        /// <summary>
        /// Empties the graph (centers, corners, edges) so a new generation starts from a width x
        /// height grid.
        /// </summary>
        private void reset()
        {
            centers = new List<Center>();
            centersCoord = new Center[width, height];
            corners = new List<Corner>();
            edges = new List<GraphEdge>();
        }

        /// <summary>
        /// Drops what generation needed and the built island does not, once its mesh is made: the
        /// graph. The hexes and borders stay.
        /// </summary>
        public void ClearVariables()
        {
            centers = null;
            centersCoord = null;
            corners = null;
            edges = null;
        }

        /// <summary>
        /// The resources that turn a farm or a mine into its resource improvement
        /// (TerrainImprovements.xml): a farm's lie on grassland and plain, a mine's on hills and
        /// mountains.
        /// </summary>
        private static readonly ResourceTypeEnum[] farmResources = { ResourceTypeEnum.Wheat, ResourceTypeEnum.Corn };
        private static readonly ResourceTypeEnum[] mineResources = { ResourceTypeEnum.Iron, ResourceTypeEnum.Coal, ResourceTypeEnum.Gold, ResourceTypeEnum.Gems };

        /// <summary>
        /// Places the resources once the hexes are built, from the island's random after all else
        /// it drew: one hex in four of the land that fits them holds one of them.
        /// </summary>
        private void PlaceResources()
        {
            foreach (HexData hd in lstHexes) {
                ResourceTypeEnum[] fitting = hd.biome == BiomeEnum.Grassland || hd.biome == BiomeEnum.Plain ? farmResources
                    : hd.biome == BiomeEnum.Hill || hd.biome == BiomeEnum.Mountain ? mineResources : null;
                if (fitting != null) {
                    int r = _random.NextIntRange(0, 4 * fitting.Length - 1);
                    if (r < fitting.Length)
                        hd.resourceType = fitting[r];
                }
            }
        }

        /// <summary>
        /// Marks the coast sides of every tile, where water (lake tiles, drawn as holes) meets land
        /// (the map's edge counts as water), and walks the coast sides of the land tiles into the
        /// border loops of lstBorders, one hex a tile passed.
        /// </summary>
        private void GetCoasts()
        {
            Func<Center, bool> water = c => c == null || c.biome == BiomeEnum.Lake || c.biome == BiomeEnum.ThemeLake;
            lstBorders = new List<List<HexData>>();
            foreach (Center c in centers) {
                for (int k = 0; k < 6; k++) {
                    HexPoint n = c.GetNeighbor(k);
                    c.isCoast[k] = water(c) != water(GetCenter(n.x, n.y));
                    c.coastIsDrawn[k] = false;
                }
            }
            foreach (Center c in centers) {
                for (int k = 0; k < 6; k++) {
                    if (water(c) || !c.isCoast[k] || c.coastIsDrawn[k])
                        continue;
                    List<HexData> border = new List<HexData>();
                    NextCoastInfo info = new NextCoastInfo(c, k);
                    Center last = null;
                    while (!info.center.coastIsDrawn[info.coast]) {
                        info.center.coastIsDrawn[info.coast] = true;
                        if (info.center != last)
                            border.Add(new HexData(info.center.x, info.center.y, this, HexTypeEnum.SevenVertices, info.center.biome) { hasCoast = true });
                        last = info.center;
                        info = GetNextCoast(info.center, info.coast);
                    }
                    // The walk ends back on the tile it started from: the loop closes on it.
                    if (border.Count > 1 && last == c)
                        border.RemoveAt(border.Count - 1);
                    lstBorders.Add(border);
                }
            }
        }

        /// <summary>
        /// Builds the ground mesh of the island with its beaches: the ground of a flat land tile
        /// sinks to the coast pieces' height (-0.4) at both corners of each coast side.
        /// </summary>
        public Mesh GenerateMapWithBeach(HexIsland island)
        {
            Mesh mesh = GenerateMap(island);
            Vector3[] vertices = mesh.vertices;
            foreach (Center c in centers) {
                if (c.biome == BiomeEnum.Lake || c.biome == BiomeEnum.ThemeLake || c.biome == BiomeEnum.Mountain || c.biome == BiomeEnum.Hill)
                    continue;
                for (int k = 0; k < 6; k++) {
                    if (c.isCoast[k]) {
                        vertices[c.vertexIndex + k].y = -0.4f;
                        vertices[c.vertexIndex + (k + 1) % 6].y = -0.4f;
                    }
                }
            }
            mesh.vertices = vertices;
            return mesh;
        }

        /// <summary>
        /// Builds the ground mesh of an island whose biomes come from the rows of island.mapTiles:
        /// row y holds the BiomeEnum names of its tiles, separated by spaces. GenerateMap reads the
        /// grid as a square, so there are as many rows as names in a row. The map takes the
        /// island's world, place and seeds and hexSize as its tile size.
        /// </summary>
        public Mesh GenerateCustomMap(HexIsland island, float hexSize)
        {
            world = island.hexWorld;
            parent = island;
            offset = island.offset;
            hexOffset = island.hexOffset;
            _tile_s = hexSize;
            _tile_s_med = _tile_s * 0.5f;
            _tile_height = _tile_s * 2;
            _tile_w = Mathf.Sqrt(3) / 2 * _tile_height;
            _tile_w_med = _tile_w * .5f;
            _tile_h_75 = _tile_height * .75f;
            _random = new Random() { seed = _seed };
            _randomMountain = new Random() { seed = _seed };
            height = island.mapTiles.Length;
            width = island.mapTiles[0].Split(' ').Length;
            reset();
            for (int y = 0; y < height; y++) {
                string[] names = island.mapTiles[y].Split(' ');
                for (int x = 0; x < width; x++) {
                    Center c = GetCenter(x, y);
                    c.biome = (BiomeEnum)Enum.Parse(typeof(BiomeEnum), names[x]);
                    c.isOdd = y % 2 == 1;
                    c.hexIndex = centers.Count;
                    centers.Add(c);
                }
            }
            SetTextureSplattingForCustomMap();
            return GenerateMap(island);
        }

        /// <summary>
        /// Adds one hill tile, raised from the height texture, to the ground mesh lists: the grid
        /// of GenerateMountain, moved to the tile's lower left corner, its indices after the last
        /// vertex. The tile's vertexIndex is its first vertex.
        /// </summary>
        private void GenerateMountainHill(ref int lastVertex, List<Vector3> vertices, List<Vector2> uvs, List<int> triangles,
                                          List<Vector2> uvs2, List<Color> colors, Vector3 position, int tessellationLevel,
                                          Texture2D heightTexture, Center c, float rotation)
        {
            Mesh hill = GenerateMountain(position.y, tessellationLevel, heightTexture, c, rotation);
            Vector3 corner = new Vector3(position.x - _tile_w_med, 0f, position.z - _tile_s);
            c.vertexIndex = lastVertex + 1;
            foreach (int index in hill.triangles)
                triangles.Add(c.vertexIndex + index);
            foreach (Vector3 v in hill.vertices)
                vertices.Add(v + corner);
            uvs.AddRange(hill.uv);
            uvs2.AddRange(hill.uv2);
            colors.AddRange(hill.colors);
            lastVertex += hill.vertexCount;
        }

        /// <summary>
        /// Terrain weights of a biome, from the colour and UV fields at the top of this file: the
        /// full, half and third sets. Forest and jungle stand on grass, ice on tundra; water and
        /// the rest weigh as plain.
        /// </summary>
        private static T ByBiome<T>(BiomeEnum biome, T grass, T desert, T tundra, T marsh, T hill, T mountain, T plain)
        {
            switch (biome) {
                case BiomeEnum.Grassland: case BiomeEnum.Forest: case BiomeEnum.Jungle: return grass;
                case BiomeEnum.Desert: return desert;
                case BiomeEnum.Tundra: case BiomeEnum.Ice: return tundra;
                case BiomeEnum.Marsh: return marsh;
                case BiomeEnum.Hill: return hill;
                case BiomeEnum.Mountain: return mountain;
                default: return plain;
            }
        }

        private Color GetColorFromBiome(BiomeEnum biome)
        {
            return ByBiome(biome, grassColor, desertColor, tundraColor, marshColor, hillColor, mountainColor, plainColor);
        }

        private Vector2 GetUVFromBiome(BiomeEnum biome)
        {
            return ByBiome(biome, grassUV, desertUV, tundraUV, marshUV, hillUV, mountainUV, plainUV);
        }

        private Color GetHalfColorFromBiome(BiomeEnum biome)
        {
            return ByBiome(biome, grassHalfColor, desertHalfColor, tundraHalfColor, marshHalfColor, hillHalfColor, mountainHalfColor, plainHalfColor);
        }

        private Vector2 GetHalfUVFromBiome(BiomeEnum biome)
        {
            return ByBiome(biome, grassHalfUV, desertHalfUV, tundraHalfUV, marshHalfUV, hillHalfUV, mountainHalfUV, plainHalfUV);
        }

        private Color GetThirdColorFromBiome(BiomeEnum biome)
        {
            return ByBiome(biome, grassThirdColor, desertThirdColor, tundraThirdColor, marshThirdColor, hillThirdColor, mountainThirdColor, plainThirdColor);
        }

        private Vector2 GetThirdUVFromBiome(BiomeEnum biome)
        {
            return ByBiome(biome, grassThirdUV, desertThirdUV, tundraThirdUV, marshThirdUV, hillThirdUV, mountainThirdUV, plainThirdUV);
        }
    }
}
