/*
 * Checks a world's start, mostly on a hand-built 24 by 24 grid without island generation, plus one
 * start over generated islands. The constructor resets the engine loop and the globals and
 * installs three test civilisations, the first one selected. Dispose restores the previous
 * civilisations. NewWorld activates a world so that Awake runs, then puts the grid and the camera
 * in its private fields by reflection. NewGame sets the game's parameters and calls the private
 * StartGame directly. The tests cover where players and barbarian villages start and the first
 * diplomacy, radius queries on the grid, the fog mesh, the foam mask and the minimap bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.Hex.Pathfinding;
using DalreLor.Shared.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The world's start on a small hand-built grid: land in the middle, ocean around it, a
    /// mountain and a lake, without island generation.
    /// </summary>
    public class WorldStartTests : IDisposable
    {
        /// <summary>
        /// Side of the hand-built grid. The outer two rows and columns are ocean, so land spans 2
        /// to 21 on each axis.
        /// </summary>
        const int Size = 24;
        /// <summary>
        /// Read when the field is initialised, before the constructor replaces
        /// Global.civilizations, so Dispose can put it back.
        /// </summary>
        readonly List<Civilization> _oldCivilizations = Global.civilizations;

        public WorldStartTests()
        {
            EngineLoop.Reset();
            Global.ClearVariables();
            Global.civilizations = TestWorld.Civilizations();
            Global.civSelected = Global.civilizations[0];
        }

        public void Dispose()
        {
            Global.ClearVariables();
            Global.civSelected = null;
            Global.civilizations = _oldCivilizations;
            EngineLoop.Reset();
        }

        /// <summary>
        /// A HexWorld with the scene's UI and a Size x Size grid, not started.
        /// </summary>
        static HexWorld NewWorld()
        {
            HexWorld world = TestWorld.NewWorld(false);
            // Hexes are created column-first as hexes[x, y] with seven-vertex hexes, and ocean
            // lies where x or y is below 2 or at least Size - 2.
            HexData[,] hexes = new HexData[Size, Size];
            for (int y = 0; y < Size; y++)
                for (int x = 0; x < Size; x++)
                    hexes[x, y] = new HexData(x, y, null, HexTypeEnum.SevenVertices,
                        x < 2 || y < 2 || x >= Size - 2 || y >= Size - 2 ? BiomeEnum.Ocean : BiomeEnum.Grassland);
            // A mountain and, next to it, a lake inside the land; the placement test requires that
            // no settler stands on either biome.
            hexes[5, 5].biome = BiomeEnum.Mountain;
            hexes[6, 5].biome = BiomeEnum.Lake;
            // Awake runs on activation, with the fields the Inspector sets.
            world.gameObject.SetActive(true);
            TestWorld.SetGrid(world, hexes);
            // The camera helper instance created by TestWorld.NewWorld, put in the private field
            // by reflection.
            TestWorld.SetField(world, "_camHelper", CameraHelper.instance);
            return world;
        }

        static HexWorld NewGame(bool fog)
        {
            // Two AI players and the user make three non-barbarian players, plus the barbarians.
            Global.worldParam.nbAI = 2;
            Global.worldParam.useFogOfWar = fog;
            Global.worldParam.withBarbarians = true;
            Global.worldParam.barbarianQuantity = 2;
            HexWorld world = NewWorld();
            // Calls the private StartGame through reflection, so the game starts at once without
            // running the engine loop.
            TestWorld.Call(world, "StartGame");
            return world;
        }

        [Fact]
        public void NewGamePlacesEveryPlayerOnAllowedLandWithItsSettler()
        {
            UnityEngine.Random.InitState(7);
            HexWorld world = NewGame(false);

            // Barbarians are filtered out, and the three players left must have three different
            // civilisations.
            List<Player> players = Global.players.Where(p => p.control != PlayerControlEnum.Barbarian).ToList();
            Assert.Equal(3, players.Count);
            Assert.Equal(3, players.Select(p => p.civilization.race).Distinct().Count());
            foreach (Player p in players)
            {
                Unit settler = p.units[0];
                Assert.Equal(UnitTypeEnum.Settler, settler.type.type);
                Assert.Contains(settler, settler.unitHexData.units);
                Assert.DoesNotContain(settler.unitHexData.biome, new[] { BiomeEnum.Ocean, BiomeEnum.Coast, BiomeEnum.Lake, BiomeEnum.Mountain });
                // Only the user sees its own leader's name on the score board; the AI leaders show
                // as strUnknown.
                Assert.Equal(p == Global.userPlayer ? p.civilization.leaderName : world.strUnknown, p.scoreHelper.txtLeaderName.text);
            }
            // Two AI players spend the civilisation points; fog off: every pair has met.
            Assert.All(players.Skip(1), p => Assert.Equal(Global.civilizationPoints, p.abilities.Sum(a => a.value)));
            // Each player's own entry stays Unknown. With fog off every other pair is None, which
            // means they have met and are at peace.
            foreach (Player p in players)
                foreach (Player q in players)
                    Assert.Equal(p == q ? DiplomacyTypeEnum.Unknown : DiplomacyTypeEnum.None, p.diplomacy.Find(d => d.player == q).diplomacy);
            Assert.Equal(HexVisibility.Visible, Global.userPlayer.units[0].unitHexData.visibility);
            Assert.Equal("1", world.txtTurnNumber.text);

            // The name box is answered through its OK button.
            Assert.True(world.inputBoxHelper.gameObject.activeSelf);
            // Typing a name and clicking OK sets the user's name and hides the box.
            world.inputBoxHelper.txtInput.text = "Ada";
            world.inputBoxHelper.btnOk.onClick.Invoke();
            Assert.Equal("Ada", Global.userPlayer.name);
            Assert.False(world.inputBoxHelper.gameObject.activeSelf);
        }

        [Fact]
        public void NewGameStartsFromTheWorldStartOverGeneratedIslands()
        {
            UnityEngine.Random.InitState(3);
            Global.worldParam.nbAI = 2;
            Global.worldParam.useFogOfWar = true;
            // This world has the water, island prefab and placeholder art, and its start runs
            // through the engine loop, not by calling StartGame.
            HexWorld world = TestWorld.NewWorld(true);
            world.gameObject.SetActive(true);
            Assert.True(EngineLoop.RunUntil(() => Global.gameState == Global.GameStateEnum.World, 100));

            // One island slot per player on a square: 2 x 2 islands make the grid, each hex at its place.
            Assert.Equal(4, world.maps.Count);
            Assert.Equal(2 * world.maps[0].width, world.worldHexWidth);
            Assert.Equal(2 * world.maps[0].height, world.worldHexHeight);
            // Every world coordinate must give back the hex whose own world position is that
            // coordinate, across island boundaries.
            for (int y = 0; y < world.worldHexHeight; y++)
                for (int x = 0; x < world.worldHexWidth; x++)
                    Assert.Equal(new HexPoint(x, y), world.GetHexData(x, y).worldPosition);
            // The far corner hex belongs to the fourth island.
            Assert.Same(world.maps[3], world.GetHexData(world.worldHexWidth - 1, world.worldHexHeight - 1).map);

            Assert.NotNull(GameObject.Find("FogOfWar"));
            // The foam mask is the texture the start puts in the water material's _ShoreGray slot.
            Texture2D foam = (Texture2D)GameObject.Find("Water").GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_ShoreGray");
            // Foam along every island's coast: each hex of its coast loops is the world's hex (with
            // its coast), lit at its world place (32 pixels a hex, +4).
            foreach (HexMap map in world.maps)
                Assert.All(map.lstBorders.SelectMany(b => b), hd => {
                    Assert.Same(world.GetHexData(hd.worldPosition), hd);
                    Assert.True(hd.hasCoast);
                    Assert.Equal(1f, foam.GetPixel(hd.worldPosition.x * 32 + 4, hd.worldPosition.y * 32 + 4).a);
                });
            // The sea is Ocean: a path from a sea hex to a settler keeps its water part.
            List<HexData> path = HexPathFinder.FindWaterPathToNearestCoast(world.GetHexData(0, 0), Global.players[0].units[0].unitHexData, null).GetPath();
            world.UpdateWaterPathToNearestCoast(path);
            Assert.NotEmpty(path);
            Assert.All(path, hd => Assert.Equal(BiomeEnum.Ocean, hd.biome));
            // Each hex is linked to the hexes around it, across islands: six, fewer at the edge.
            for (int y = 0; y < world.worldHexHeight; y++)
                for (int x = 0; x < world.worldHexWidth; x++)
                    Assert.True(new HashSet<HexData>(world.GetHexDataInRadius(new HexPoint(x, y), 1).Skip(1)).SetEquals(world.GetHexData(x, y).neighbors.Where(n => n != null)));
            Assert.Equal(6, world.GetHexData(15, 10).neighbors.Count(n => n != null));
            // Hex (15, 10) has all six neighbours, and the one at index 1 lies on the second
            // island, so links cross island edges.
            Assert.Same(world.maps[1], world.GetHexData(15, 10).neighbors[1].map);
            Assert.Equal(2, world.GetHexData(0, 0).neighbors.Count(n => n != null));
            // With hexSize 1, the camera's right bound is the world width times √3 and its far
            // bound is 1.5 per row after the first, plus 2.
            Assert.Equal(world.worldHexWidth * Mathf.Sqrt(3), CameraHelper.instance.maxX, 3);
            Assert.Equal(1.5f * (world.worldHexHeight - 1) + 2, CameraHelper.instance.maxZ, 3);
            // withBarbarians is not set here, and a count of three shows no barbarian player was
            // added.
            Assert.Equal(3, Global.players.Count);
            Assert.All(Global.players, p => Assert.DoesNotContain(p.units[0].unitHexData.biome,
                new[] { BiomeEnum.Ocean, BiomeEnum.Coast, BiomeEnum.Lake, BiomeEnum.Mountain }));
            Assert.True(world.inputBoxHelper.gameObject.activeSelf);
        }

        [Fact]
        public void BarbarianVillagesKeepTheirDistanceFromPlayers()
        {
            int villages = 0;
            // Each seed starts from cleared globals and a reset loop. The total over five seeds
            // must exceed 5, so villages are not rare.
            for (int seed = 0; seed < 5; seed++)
            {
                UnityEngine.Random.InitState(seed);
                Global.ClearVariables();
                Global.civSelected = Global.civilizations[0];
                EngineLoop.Reset();
                HexWorld world = NewGame(true);

                Player barbarian = world.barbarianPlayer;
                Assert.Contains(barbarian, Global.players);
                villages += barbarian.cities.Count;
                foreach (City village in barbarian.cities)
                {
                    // The first unit on a village's hex is a barbarian that names that village as
                    // its origin.
                    Assert.Equal(UnitTypeEnum.Barbarian, village.cityHexData.units[0].type.type);
                    Assert.Same(village, village.cityHexData.units[0].origin);
                    foreach (Player p in Global.players.Where(p => p != barbarian))
                        Assert.True(village.position.DistanceTo(p.units[0].position) >= 5);
                }
                // With fog on, the players have not met: only the barbarians are known.
                Assert.Equal(DiplomacyTypeEnum.Unknown, Global.players[0].diplomacy.Find(d => d.player == Global.players[1]).diplomacy);
                // The barbarians are at war with the first player from the start, even with fog
                // on.
                Assert.Equal(DiplomacyTypeEnum.War, barbarian.diplomacy.Find(d => d.player == Global.players[0]).diplomacy);
            }
            Assert.True(villages > 5);
        }

        [Fact]
        public void HexDataInRadiusIsTheHexesWithinThatDistance()
        {
            HexWorld world = NewWorld();

            // Radius 1 is the centre and six neighbours. Radius 2 adds a ring of twelve: 1 + 6 +
            // 12 = 19.
            Assert.Equal(7, world.GetHexDataInRadius(new HexPoint(10, 10), 1).Count);
            // The centre comes first.
            Assert.Equal(new HexPoint(11, 11), world.GetHexDataInRadius(new HexPoint(11, 11), 2)[0].worldPosition);
            Assert.Equal(19, world.GetHexDataInRadius(new HexPoint(11, 11), 2).Count);
            // Cut by the world's edge.
            Assert.Equal(3, world.GetHexDataInRadius(new HexPoint(0, 0), 1).Count);
            // The third argument caps the result at 7 hexes, taken from within radius 3.
            List<HexData> nearest = world.GetHexDataInRadius(new HexPoint(10, 10), 3, 7);
            // At most 7, nearest first, through the whole radius.
            Assert.Equal(7, nearest.Count);
            Assert.Equal(new HexPoint(10, 10), nearest[0].worldPosition);
            Assert.Equal(3, nearest[6].worldPosition.DistanceTo(new HexPoint(10, 10)));
            // Column Size is one past the last, and the lookup gives null rather than throwing.
            Assert.Null(world.GetHexData(Size, 0));
        }

        [Fact]
        public void FogMeshCoversTheWorld()
        {
            Global.worldParam.useFogOfWar = true;
            HexWorld world = NewWorld();
            // Builds the fog directly on the hand-built grid, without a game start.
            TestWorld.Call(world, "CreateFogOfWar");

            Mesh mesh = ((MeshFilter)TestWorld.Field(world, "_fogFilter")).sharedMesh;
            Vector3[] verts = mesh.vertices;
            // Four triangles a hex, corners shared between neighbours.
            Assert.Equal(Size * Size * 12, mesh.triangles.Length);
            Assert.Equal(verts.Length, verts.Distinct().Count());
            // Six corners per hex would be 3456 vertices; staying under half of that, 1728, shows
            // corners are shared between neighbours.
            Assert.True(verts.Length < Size * Size * 6 / 2);
            // Every hex centre lies inside the fog's triangles' extent, and the fog starts opaque.
            Vector3 first = world.HexToPixel3(0, 0), last = world.HexToPixel3(Size - 1, Size - 1);
            Assert.True(verts.Min(v => v.x) < first.x && verts.Max(v => v.x) > last.x);
            Assert.True(verts.Min(v => v.z) < first.z && verts.Max(v => v.z) > last.z);
            // Alpha 1 on every vertex means the whole world starts covered.
            Assert.All(mesh.colors, c => Assert.Equal(1f, c.a));

            // Seeing a hex clears the fog at its six corners.
            world.SetMapVisibility(10, 10, HexVisibility.Visible, 0);
            // Exactly six vertices lose their alpha, so making one hex visible touches no other
            // corner.
            Assert.Equal(6, ((MeshFilter)TestWorld.Field(world, "_fogFilter")).sharedMesh.colors.Count(c => c.a == 0));
        }

        [Fact]
        public void FoamMaskHasLitPixelsAlongIslandBorders()
        {
            HexWorld world = NewWorld();
            HexData[,] hexes = (HexData[,])TestWorld.Field(world, "_hexes");
            // One border loop of four hexes at the corners of the square from (4, 4) to (12, 12),
            // added as the only map.
            List<HexData> border = new List<HexData>() { hexes[4, 4], hexes[12, 4], hexes[12, 12], hexes[4, 12] };
            world.maps.Add(new HexMap() { lstBorders = new List<List<HexData>>() { border } });
            GameObject water = new GameObject("Water", typeof(MeshRenderer));
            // The material serves only to hold the texture that GenerateMapFoam writes.
            water.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            TestWorld.SetField(world, "_waterObj", water);
            TestWorld.Call(world, "GenerateMapFoam");

            Texture2D foam = (Texture2D)water.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_ShoreGray");
            // 1024 / 24 = 42 pixels a hex, +4: the loop runs through the pixels of its four hexes.
            int[] at = { 4 * 42 + 4, 12 * 42 + 4 };
            foreach (int x in at)
                foreach (int y in at)
                    Assert.Equal(1f, foam.GetPixel(x, y).a);
            // Pixel 340 is hex column 8, between (4, 4) and (12, 4), so the mask is lit along the
            // loop's edges, not only at its hexes.
            Assert.Equal(1f, foam.GetPixel(8 * 42 + 4, 4 * 42 + 4).a);
            // Pixel 336 inside the square and pixel 900 outside the loop stay unlit.
            Assert.Equal(0f, foam.GetPixel(8 * 42, 8 * 42).a);
            Assert.Equal(0f, foam.GetPixel(900, 900).a);
        }

        [Fact]
        public void DisableMiniMapSetsTheBounds()
        {
            HexWorld world = NewWorld();
            // The helper sits on the minimap object created by TestWorld.NewWorld.
            world.miniMapHelper = world.miniMapObject.AddComponent<UIMiniMapHelper>();
            world.DisableMiniMap();

            Assert.False(world.miniMapButtonObject.activeSelf);
            Assert.Equal(0f, world.miniMapHelper.minX);
            // The bounds run from 0 to Size - 1 = 23 in hexes on both axes.
            Assert.Equal(Size - 1, world.miniMapHelper.maxX);
            Assert.Equal(Size - 1, world.miniMapHelper.maxY);
        }
    }
}
