/*
 * Exercises hex-island generation end to end: a world of one-triangle prefabs and 1x1 textures
 * feeds either a HexIsland, generated during one EngineLoop tick, or a bare HexMap whose Generate
 * is called directly. The tests then read back biomes, resources, rivers, coast borders and the
 * merged ground, mountain and forest meshes, and check that equal seeds give equal results.
 * TreeCreator is also driven on its own over a 10 by 10 area with uniform tree maps. EngineLoop is
 * reset before and after every test, and the last test reads the shared error log file.
 */
using System;
using System.IO;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so the constructor and Dispose bracket each test
    /// with an EngineLoop reset and no engine state carries from one test to the next.
    /// </summary>
    public class IslandTests : IDisposable
    {
        /// <summary>
        /// Four shapes, each of which must give a land pattern of its own for seed 11 (checked by
        /// the Distinct count in ShapesGiveDifferentLand).
        /// </summary>
        static readonly HexMapShapeEnum[] Shapes = { HexMapShapeEnum.Square, HexMapShapeEnum.Perlin, HexMapShapeEnum.Radial, HexMapShapeEnum.Round };

        public IslandTests()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }

        /// <summary>
        /// One triangle with winding 0, 2, 1 on an inactive object: enough for generation code that
        /// copies or reads a MeshFilter's sharedMesh.
        /// </summary>
        static GameObject Prefab()
        {
            GameObject prefab = new GameObject("Prefab", typeof(MeshFilter), typeof(MeshRenderer));
            prefab.SetActive(false);
            Mesh mesh = new Mesh();
            mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward };
            mesh.triangles = new[] { 0, 2, 1 };
            prefab.GetComponent<MeshFilter>().sharedMesh = mesh;
            return prefab;
        }

        /// <summary>
        /// Fills every world field the generation reads; 61 vertices per mountain is the grid size
        /// at tessellation level 2, which the vertex counts in later tests rely on.
        /// </summary>
        static HexWorld World()
        {
            HexWorld world = new GameObject("HexWorld").AddComponent<HexWorld>();
            world.worldParam = new HexWorldParam() { nbTrees = 1, nbBillBoards = 1 };
            world.hexSize = 1f;
            world.coast = Prefab();
            world.mountainObject = Prefab();
            // Both height maps share one 1x1 texture.
            world.mountainHeight = world.hillHeight = new Texture2D(1, 1);
            world.tessellationLevel = 2;
            world.numVerticesPerMountain = 61;
            // The chained assignment makes forestObject and jungleObject the same object, so the
            // TreeCreator added on the next line serves jungles as well.
            world.forestObject = world.jungleObject = Prefab();
            world.forestObject.AddComponent<TreeCreator>().material = new Material(Shader.Find("Standard"));
            world.forests = world.jungles = new[] { new Texture2D(1, 1) };
            world.forestRects = world.jungleRects = new[] { new Rect(0f, 0f, 1f, 1f) };
            world.forestTexture = world.jungleTexture = new Texture2D(1, 1);
            return world;
        }

        /// <summary>
        /// Builds an island from two seeds, or from rows of biome names when tiles are given, then
        /// runs one engine tick so the island's Start, and with it its generation, has run before
        /// the island is returned.
        /// </summary>
        static HexIsland Island(HexWorld world, uint seed, uint islandSeed, string[] tiles = null)
        {
            HexIsland island = new GameObject("Island", typeof(HexIsland)).GetComponent<HexIsland>();
            island.hexWorld = world;
            island.hexSize = 1f;
            island.seed = seed;
            island.islandSeed = islandSeed;
            island.islandShape = HexMapShapeEnum.Radial;
            island.islandFactor = 1.07;
            island.islandSize = HexMapSizeEnum.Small;
            island.mapTiles = tiles;
            // With custom tiles an empty HexMap is set beforehand; without tiles the field is left
            // for the generation to fill.
            if (tiles != null)
                island.hexMap = new HexMap();
            EngineLoop.Run(1);
            return island;
        }

        /// <summary>
        /// Builds a map with no island and generates it directly; the second seed is seed + 1 (11
        /// gives 11 and 12), and the island factor is 0.35 for Perlin and 1.07 for the other
        /// shapes.
        /// </summary>
        static HexMap Map(HexWorld world, HexMapShapeEnum shape, uint seed)
        {
            HexMap map = new HexMap(1f, Vector2.zero, new HexPoint(0, 0), world, seed, seed + 1, shape,
                                    shape == HexMapShapeEnum.Perlin ? 0.35 : 1.07, HexMapSizeEnum.Small, null, false);
            map.Generate();
            return map;
        }

        [Fact]
        public void SameSeedsGiveTheSameIslandOtherSeedsAnother()
        {
            HexWorld world = World();
            HexIsland first = Island(world, 3, 4);
            HexIsland again = Island(world, 3, 4);
            HexIsland other = Island(world, 5, 6);

            // A small radial island from seeds 3 and 4 has 144 hexes, and not all of them are
            // lakes.
            Assert.Equal(144, first.hexMap.lstHexes.Count);
            Assert.Contains(first.hexMap.lstHexes, h => h.biome != BiomeEnum.Lake);
            Assert.Equal(first.hexMap.lstHexes.Select(h => h.biome), again.hexMap.lstHexes.Select(h => h.biome));
            // Equal seeds must give identical vertex and triangle arrays, not just equal biomes,
            // so every step of the mesh building depends only on the seeds.
            Assert.Equal(first.GetComponent<MeshFilter>().sharedMesh.vertices, again.GetComponent<MeshFilter>().sharedMesh.vertices);
            Assert.Equal(first.GetComponent<MeshFilter>().sharedMesh.triangles, again.GetComponent<MeshFilter>().sharedMesh.triangles);
            // Seeds 5 and 6 must change at least one biome.
            Assert.NotEqual(first.hexMap.lstHexes.Select(h => h.biome), other.hexMap.lstHexes.Select(h => h.biome));
            // The same resources too, a farm's on grassland and plain, a mine's on hills and mountains.
            Assert.Contains(first.hexMap.lstHexes, h => h.resourceType != ResourceTypeEnum.None);
            Assert.Equal(first.hexMap.lstHexes.Select(h => h.resourceType), again.hexMap.lstHexes.Select(h => h.resourceType));
            // Wheat and Corn must lie on Grassland or Plain; every other resource must lie on Hill
            // or Mountain.
            Assert.All(first.hexMap.lstHexes.Where(h => h.resourceType != ResourceTypeEnum.None), h => Assert.Contains(h.biome,
                h.resourceType == ResourceTypeEnum.Wheat || h.resourceType == ResourceTypeEnum.Corn ? new[] { BiomeEnum.Grassland, BiomeEnum.Plain } : new[] { BiomeEnum.Hill, BiomeEnum.Mountain }));
            // The ground's terrain weights come from the biomes (grass, forest and jungle weigh red).
            Assert.Contains(first.GetComponent<MeshFilter>().sharedMesh.colors, c => c.r > 0f);
            // Land tiles are ground, seven vertices each; the sea (Ocean hexes) and lakes are left open.
            Assert.Equal(7 * first.hexMap.lstHexes.Count(h => h.biome != BiomeEnum.Ocean && h.biome != BiomeEnum.Lake && h.biome != BiomeEnum.Mountain),
                         first.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        }

        [Fact]
        public void ShapesGiveDifferentLand()
        {
            HexWorld world = World();
            // Each shape's map becomes a string with one character per center, in center order:
            // '~' for ocean and '#' for land.
            string[] lands = Shapes.Select(s => new string(Map(world, s, 11).centers.Select(c => c.ocean ? '~' : '#').ToArray())).ToArray();

            // Four distinct strings means no two shapes produced the same land for the same seed.
            Assert.Equal(Shapes.Length, lands.Distinct().Count());
            Assert.All(lands, land => Assert.Contains('#', land));
        }

        [Fact]
        public void EveryLandHexGetsABiomeGetBiomeCanGiveAndTheSeaIsLake()
        {
            // Lake is among the land biomes because inland lakes are land centers; ocean centers
            // must also carry Lake (checked below).
            BiomeEnum[] landBiomes = { BiomeEnum.Marsh, BiomeEnum.Ice, BiomeEnum.Lake, BiomeEnum.Mountain, BiomeEnum.Tundra, BiomeEnum.Plain,
                                       BiomeEnum.Desert, BiomeEnum.Forest, BiomeEnum.Grassland, BiomeEnum.Jungle };
            HexWorld world = World();
            // Every climate value is set on the shared world parameters before the maps are built,
            // so each climate is tried with all four shapes.
            foreach (HexWorldParam.WorldClimatEnum climat in Enum.GetValues(typeof(HexWorldParam.WorldClimatEnum)))
            {
                world.worldParam.worldClimat = climat;
                foreach (HexMapShapeEnum shape in Shapes)
                {
                    HexMap map = Map(world, shape, 21);
                    Assert.All(map.centers.Where(c => !c.ocean), c => Assert.Contains(c.biome, landBiomes));
                    Assert.All(map.centers.Where(c => c.ocean), c => Assert.Equal(BiomeEnum.Lake, c.biome));
                    // Centers on the map's border must all be ocean.
                    Assert.All(map.centers.Where(c => c.border), c => Assert.True(c.ocean));
                }
            }
        }

        [Fact]
        public void RiversRunDownhillToTheCoast()
        {
            HexMap map = Map(World(), HexMapShapeEnum.Square, 31);
            GraphEdge[] rivers = map.edges.Where(e => e.river > 0).ToArray();

            Assert.NotEmpty(rivers);
            foreach (GraphEdge e in rivers)
            {
                // The high corner is the one whose downslope is the other end; if v0 does not
                // point to v1, v1 is taken, and the next assertion then fails unless v1 points to
                // v0.
                Corner high = e.v0.downslope == e.v1 ? e.v0 : e.v1;
                Assert.Same(high == e.v0 ? e.v1 : e.v0, high.downslope);
                Assert.True(high.downslope.elevation <= high.elevation);
                Assert.False(high.ocean);
            }
            // Every river ends at the coast or in a hollow with no lower corner.
            foreach (Corner q in map.corners.Where(q => q.river > 0))
            {
                // Follows downslope links from each river corner; the assertion restates the
                // loop's exit condition, so what is checked is that every walk reaches the coast
                // or a corner that is its own downslope.
                Corner end = q;
                while (!end.coast && end.downslope != end)
                    end = end.downslope;
                Assert.True(end.coast || end.downslope == end);
            }
        }

        [Fact]
        public void CustomTilesAreHonoured()
        {
            // Each row is one row of hexes, with names separated by spaces; the Lake frame leaves
            // eight land tiles, one of them the Mountain at 2;2, which touches no water.
            string[] tiles = {
                "Lake Lake Lake Lake Lake",
                "Lake Plain Forest Desert Lake",
                "Lake Hill Mountain Grassland Lake",
                "Lake Tundra Jungle Lake Lake",
                "Lake Lake Lake Lake Lake" };
            HexIsland island = Island(World(), 1, 2, tiles);

            // The biomes come back in lstHexes order, row by row, and their enum names must match
            // the given strings.
            Assert.Equal(string.Join(" ", tiles), string.Join(" ", island.hexMap.lstHexes.Select(h => h.biome)));
            // Six flat tiles of seven vertices and one hill of the mountain grid (61 at level 2).
            Assert.Equal(6 * 7 + 61, island.GetComponent<MeshFilter>().sharedMesh.vertexCount);
            // One coast loop round the seven land tiles at the water, each step to a neighbour.
            Assert.Single(island.hexMap.lstBorders);
            var border = island.hexMap.lstBorders[0];
            Assert.Equal(7, border.Select(h => h.worldPosition).Distinct().Count());
            Assert.DoesNotContain(border.Select(h => h.worldPosition), p => p == new HexPoint(2, 2));
            // The modulo wraps the last step back to the first, so the border is checked as a
            // closed loop.
            for (int i = 0; i < border.Count; i++)
                Assert.Equal(1, border[i].worldPosition.DistanceTo(border[(i + 1) % border.Count].worldPosition));
        }

        [Fact]
        public void AMountainRaisesItsWholeSideTowardsTheMountainAboveIt()
        {
            // The mountain at 2;2 has the one at 1;3 above it to the left (its sixth neighbour).
            string[] tiles = {
                "Lake Lake Lake Lake Lake Lake",
                "Lake Plain Plain Plain Plain Lake",
                "Lake Plain Mountain Plain Plain Lake",
                "Lake Mountain Plain Plain Plain Lake",
                "Lake Plain Plain Plain Plain Lake",
                "Lake Lake Lake Lake Lake Lake" };
            HexIsland island = Island(World(), 1, 2, tiles);
            // Finds the island's child named AllMountain; Single fails the test if there is none
            // or more than one.
            Transform group = Enumerable.Range(0, island.transform.childCount).Select(i => island.transform.GetChild(i)).Single(t => t.name == "AllMountain");
            Vector3[] vertices = group.GetComponent<MeshFilter>().sharedMesh.vertices;

            // The first mountain's grid comes first: its first row (five vertices at level 2) is that
            // side, its ends are the corners it shares with the plains.
            Assert.Equal(2 * 61, vertices.Length);
            Assert.Equal(0f, vertices[0].y);
            Assert.Equal(0f, vertices[4].y);
            Assert.All(new[] { 1, 2, 3 }, k => Assert.NotEqual(0f, vertices[k].y));
        }

        /// <summary>
        /// Every forest or jungle hex's trees lie inside the merged mesh of its group.
        /// </summary>
        static void AssertTreesInTheirGroups(HexMap map)
        {
            HexData[] trees = map.lstHexes.Where(h => h.forestjungleObject != null).ToArray();
            Assert.NotEmpty(trees);
            // The range check asks that start + count lies between count and the group's vertex
            // count, so that start is not negative and the trees end inside the mesh: start 16000
            // and count 16000 in a mesh of 48000 gives 32000, within [16000, 48000].
            Assert.All(trees, h => Assert.InRange(h.forestjungleStartVertex + h.forestjungleNbVertices, h.forestjungleNbVertices,
                                                  h.forestjungleObject.GetComponent<MeshFilter>().sharedMesh.vertexCount));
        }

        [Fact]
        public void AnOversizedPassIsDiscardedWholeAndTheMapMadeAgain()
        {
            HexWorld world = World();
            // Hills of 3169 vertices: 21 of them pass the ground mesh's 64000.
            world.tessellationLevel = 5;
            world.numVerticesPerMountain = 3169;
            HexIsland island = new GameObject("Island").AddComponent<HexIsland>();
            HexMap map = new HexMap(1f, Vector2.zero, new HexPoint(0, 0), world, 3, 4, HexMapShapeEnum.Radial, 1.07, HexMapSizeEnum.Small, island, false);
            map.Generate();
            // Turns the first 21 land centers away from the map's edge rows and columns into hills
            // after generation, so only GenerateMap's pass sees them.
            foreach (Center c in map.centers.Where(c => !c.ocean && c.x > 0 && c.y > 0 && c.x < map.width - 1 && c.y < map.height - 1).Take(21))
                c.biome = BiomeEnum.Hill;

            // GenerateMap builds the island's meshes and returns the ground mesh.
            Mesh ground = map.GenerateMap(island);

            // The map made again has no hills: its hexes alone, seven ground vertices to a flat tile.
            Assert.Equal(144, map.lstHexes.Count);
            // All 144 positions are distinct, so none of the discarded pass's hexes was kept
            // alongside the new ones.
            Assert.Equal(144, map.lstHexes.Select(h => h.worldPosition).Distinct().Count());
            Assert.Equal(7 * map.lstHexes.Count(h => h.biome != BiomeEnum.Ocean && h.biome != BiomeEnum.Lake && h.biome != BiomeEnum.Mountain), ground.vertexCount);
            // Nothing of the discarded pass is left: the island holds its four groups.
            Assert.Equal(new[] { "AllCoast", "AllForest", "AllJungle", "AllMountain" },
                         Enumerable.Range(0, island.transform.childCount).Select(i => island.transform.GetChild(i).name).OrderBy(n => n));
            AssertTreesInTheirGroups(map);
        }

        [Fact]
        public void ForestsAndJunglesPastTheirGroupsBudgetStartTheNextGroup()
        {
            HexWorld world = World();
            // Forests of 4000 one-billboard trees, 16000 vertices: the fourth opens a new group.
            world.worldParam.nbTrees = 4000;
            string[] tiles = {
                "Lake Lake Lake Lake Lake",
                "Lake Forest Forest Jungle Lake",
                "Lake Forest Jungle Forest Lake",
                "Lake Jungle Jungle Forest Lake",
                "Lake Lake Lake Lake Lake" };
            HexIsland island = Island(world, 1, 2, tiles);

            // Five forests and four jungles, at three tiles to a group, make groups of 3 and 2
            // forests and 3 and 1 jungles: four groups, each with one hex starting at vertex 0.
            Assert.Equal(4, island.hexMap.lstHexes.Count(h => h.forestjungleObject != null && h.forestjungleStartVertex == 0));
            AssertTreesInTheirGroups(island.hexMap);
        }

        /// <summary>
        /// A forest's tree creator over a 10 by 10 area, its trees one billboard each (four vertices).
        /// </summary>
        static TreeCreator Trees(int nbTrees, Texture2D treeMap)
        {
            TreeCreator trees = new GameObject("Forest", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<TreeCreator>();
            trees.material = new Material(Shader.Find("Standard"));
            trees.forests = new[] { new Texture2D(1, 1) };
            trees.rects = new[] { new Rect(0f, 0f, 1f, 1f) };
            trees.forestTexture = new Texture2D(1, 1);
            // The trees are placed over x and z from 0 to 10.
            trees.maxX = trees.maxZ = 10f;
            trees.nbTrees = nbTrees;
            trees.TreeMap = treeMap;
            return trees;
        }

        /// <summary>
        /// A uniform 4x4 tree map: white lets trees grow everywhere, black nowhere.
        /// </summary>
        static Texture2D TreeMap(Color color)
        {
            Texture2D map = new Texture2D(4, 4);
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 4; y++)
                    map.SetPixel(x, y, color);
            return map;
        }

        [Fact]
        public void RandomTreesOnAMapWithCollisionsAndNoRetrySetArePlaced()
        {
            TreeCreator trees = Trees(5, TreeMap(Color.white));
            trees.isRandom = trees.detectCollision = true;

            // CreateMixedForest returns the number of vertices it made: 5 trees of 4 vertices give
            // 20.
            Assert.Equal(5 * 4, trees.CreateMixedForest());
            // On a map without a place for trees the search stops at its first spot.
            trees.TreeMap = TreeMap(Color.black);
            Assert.Equal(0, trees.CreateMixedForest());
        }

        [Fact]
        public void RandomTreesWithoutAMapAreSpreadOverTheArea()
        {
            TreeCreator trees = Trees(5, null);
            trees.isRandom = true;

            trees.CreateMixedForest();

            Vector3[] vertices = trees.GetComponent<MeshFilter>().sharedMesh.vertices;
            Assert.Equal(5 * 4, vertices.Length);
            // Each tree's first two vertices lie either side of its place.
            Assert.Equal(5, Enumerable.Range(0, 5).Select(t => vertices[4 * t] + vertices[4 * t + 1]).Distinct().Count());
        }

        [Fact]
        public void EachForestOnAGridReadsItsOwnTreeMapOrNone()
        {
            // On a grid (isRandom left false) 4 trees give 16 vertices on a white map or with no
            // map at all, and none on a black map.
            Assert.Equal(4 * 4, Trees(4, TreeMap(Color.white)).CreateMixedForest());
            Assert.Equal(0, Trees(4, TreeMap(Color.black)).CreateMixedForest());
            Assert.Equal(4 * 4, Trees(4, null).CreateMixedForest());
        }

        [Fact]
        public void AFailureInsideStartIsLoggedAndDoesNotThrow()
        {
            // Keeps the log's earlier text so that only what this test appends is searched; a
            // missing file counts as empty.
            string before = File.Exists(Global.errorLogFile) ? File.ReadAllText(Global.errorLogFile) : "";

            // A null world makes the island's generation hit a null reference during the engine
            // tick; the exception must be logged and not escape Run.
            Island(null, 1, 2);

            string log = File.ReadAllText(Global.errorLogFile).Substring(before.Length);
            Assert.Contains("HexIsland - GenerateIsland : Object reference not set", log);
        }
    }
}
