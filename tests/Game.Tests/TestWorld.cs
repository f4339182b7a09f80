using System;
using System.Collections.Generic;
using System.Reflection;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// The set-up the tests share: a world's private fields and methods, the civilisations a game
    /// is played with, hand-built grids, and the scene's objects (UI, placeholder art) a world reaches.
    /// </summary>
    static class TestWorld
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public static object Field(HexWorld world, string name)
        {
            return typeof(HexWorld).GetField(name, Private).GetValue(world);
        }

        public static void SetField(HexWorld world, string name, object value)
        {
            typeof(HexWorld).GetField(name, Private).SetValue(world, value);
        }

        public static void Call(HexWorld world, string name)
        {
            typeof(HexWorld).GetMethod(name, Private).Invoke(world, null);
        }

        /// <summary>
        /// Three civilisations, American, English and French, each led by "Leader " and its name.
        /// </summary>
        public static List<Civilization> Civilizations()
        {
            List<Civilization> civilizations = new List<Civilization>();
            foreach (CivilizationEnum race in new[] { CivilizationEnum.American, CivilizationEnum.English, CivilizationEnum.French })
                civilizations.Add(new Civilization() { race = race, name = race.ToString(), leaderName = "Leader " + race });
            return civilizations;
        }

        /// <summary>
        /// The hexes of rows of '.' (grassland), '^' (hill) and '~' (ocean), without neighbours.
        /// </summary>
        public static HexData[,] Hexes(params string[] rows)
        {
            HexData[,] hexes = new HexData[rows[0].Length, rows.Length];
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    hexes[x, y] = new HexData(x, y, null, HexTypeEnum.SixVertices,
                        rows[y][x] == '~' ? BiomeEnum.Ocean : rows[y][x] == '^' ? BiomeEnum.Hill : BiomeEnum.Grassland);
            return hexes;
        }

        /// <summary>
        /// Puts the grid in the world as its start would.
        /// </summary>
        public static void SetGrid(HexWorld world, HexData[,] hexes)
        {
            SetField(world, "_hexes", hexes);
            SetField(world, "_worldHexWidth", hexes.GetLength(0));
            SetField(world, "_worldHexHeight", hexes.GetLength(1));
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            go.transform.parent = parent.transform;
            return go;
        }

        static Text NewText(GameObject parent)
        {
            return Child(parent, "Text", typeof(Text)).GetComponent<Text>();
        }

        // The smallest art that lets an island generate: one triangle.
        static GameObject Prefab(GameObject holder, string name)
        {
            GameObject prefab = Child(holder, name, typeof(MeshFilter), typeof(MeshRenderer));
            Mesh mesh = new Mesh();
            mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward };
            mesh.triangles = new[] { 0, 2, 1 };
            prefab.GetComponent<MeshFilter>().sharedMesh = mesh;
            prefab.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            return prefab;
        }

        /// <summary>
        /// A HexWorld as the world scene holds it, its object inactive until the test starts it:
        /// the game's data, a camera and the UI its start reaches (score board, minimap, resource
        /// panel, name box); with islands, also the water, the island prefab, the loading bar and
        /// the placeholder art its islands are made from.
        /// </summary>
        public static HexWorld NewWorld(bool islands)
        {
            new GameObject("GameData", typeof(GameData));
            new GameObject("Camera", typeof(CameraHelper));
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            GameObject go = new GameObject("HexWorld");
            go.SetActive(false);
            HexWorld world = go.AddComponent<HexWorld>();
            world.hexSize = 1f;
            if (islands)
            {
                GameObject water = new GameObject("Water", typeof(MeshFilter), typeof(MeshRenderer));
                water.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                world.islandPrefab = Child(prefabs, "Island", typeof(HexIsland));
                world.coast = Prefab(prefabs, "Coast");
                world.mountainObject = Prefab(prefabs, "Mountain");
                world.mountainHeight = new Texture2D(1, 1);
                world.hillHeight = world.mountainHeight;
                world.tessellationLevel = 2;
                world.numVerticesPerMountain = 61;
                world.forestObject = Prefab(prefabs, "Forest");
                world.forestObject.AddComponent<TreeCreator>().material = new Material(Shader.Find("Standard"));
                world.forests = new[] { new Texture2D(1, 1) };
                world.forestRects = new[] { new Rect(0f, 0f, 1f, 1f) };
                world.forestTexture = new Texture2D(1, 1);
                world.jungleObject = world.forestObject;
                world.jungles = world.forests;
                world.jungleRects = world.forestRects;
                world.jungleTexture = world.forestTexture;
                world.fogMaterial = new Material(Shader.Find("Standard"));
                world.progressLoading = Child(prefabs, "ProgressLoading", typeof(ProgressLoading));
            }
            GameObject line = Child(prefabs, "PlayerScore", typeof(UIPlayerScoreHelper), typeof(Image));
            line.GetComponent<UIPlayerScoreHelper>().txtLeaderName = NewText(line);
            line.GetComponent<UIPlayerScoreHelper>().imgBackground = line.GetComponent<Image>();
            world.uiScoreHelper = new GameObject("Score").AddComponent<UIScoreHelper>();
            world.uiScoreHelper.playerScorePrefab = line;
            world.strUnknown = "???";
            world.miniMapObject = new GameObject("MiniMap");
            world.miniMapButtonObject = new GameObject("MiniMapButton");
            world.uiResourcePanel = new GameObject("ResourcePanel");
            world.txtGold = NewText(world.uiResourcePanel);
            world.txtTurnNumber = NewText(world.uiResourcePanel);
            world.translationManager = go.AddComponent<TranslationManager>();
            InputBox(world);
            return world;
        }

        /// <summary>
        /// The world's message box, hidden: its message, input and placeholder texts, its OK, Yes
        /// and No buttons.
        /// </summary>
        public static UIInputBoxHelper InputBox(HexWorld world)
        {
            UIInputBoxHelper box = world.inputBoxHelper = new GameObject("InputBox").AddComponent<UIInputBoxHelper>();
            box.gameObject.SetActive(false);
            box.txtMessage = NewText(box.gameObject);
            box.txtInput = NewText(box.gameObject);
            box.txtPlaceholder = NewText(box.gameObject);
            box.btnOk = Child(box.gameObject, "Ok", typeof(Button)).GetComponent<Button>();
            box.btnYes = Child(box.gameObject, "Yes", typeof(Button)).GetComponent<Button>();
            box.btnNo = Child(box.gameObject, "No", typeof(Button)).GetComponent<Button>();
            return box;
        }

        /// <summary>
        /// The panels an end of turn reaches: the minimap (hidden), the unit action panel's five
        /// parts, the cities, players, troops and diplomacy boards, the notifications and the
        /// waiting box.
        /// </summary>
        public static void EndOfTurnPanels(HexWorld world)
        {
            world.miniMapHelper = new GameObject("MiniMap").AddComponent<UIMiniMapHelper>();
            world.miniMapHelper.gameObject.SetActive(false);
            for (int i = 0; i < 5; i++)
                world.unitActionParts[i] = new GameObject("UnitAction" + i);
            world.uiCities = new GameObject("Cities");
            world.uiPlayers = new GameObject("Players");
            world.uiTroops = new GameObject("Troops");
            world.uiCommBoard = new GameObject("CommBoard");
            world.notificationHelper = new GameObject("Notifications").AddComponent<UINotificationHelper>();
            world.notificationHelper.gridNotification = new GameObject("Grid");
            new GameObject("Waiting").AddComponent<UIWaitingHelper>().txtMessage = new GameObject("Text").AddComponent<Text>();
        }

        /// <summary>
        /// The city screen's construction panel: its texts, and the Buy and Construct buttons
        /// hooked to its actions.
        /// </summary>
        public static InCityUIHelper InCityPanel(HexWorld world)
        {
            InCityUIHelper mgr = world._inCityUIHelper = new GameObject("InCity").AddComponent<InCityUIHelper>();
            foreach (FieldInfo f in typeof(InCityUIHelper).GetFields())
                if (f.FieldType == typeof(Text))
                    f.SetValue(mgr, NewText(mgr.gameObject));
            mgr.btnBuy = Child(mgr.gameObject, "Buy", typeof(Button)).GetComponent<Button>();
            mgr.btnBuy.onClick.AddListener(mgr.Buy);
            mgr.btnConstructObject = Child(mgr.gameObject, "Construct", typeof(Button));
            mgr.btnConstructObject.GetComponent<Button>().onClick.AddListener(mgr.Construct);
            return mgr;
        }
    }
}
