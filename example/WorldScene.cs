// The world scene: a new game. The HexWorld, its UI and its art (blank placeholders) are set as the
// Inspector would hold them; the world's start lays out and generates the islands, places the
// players and barbarians, and the name box is answered through its OK button.
using System;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

static class WorldScene
{
    // Set by world-load: the saved game the menu would have chosen.
    public static string savedGame = string.Empty;

    /// <summary>
    /// Run builds the scene, waits for the world's start and answers the name box on a new game. It
    /// then prints the islands and players and passes args to WorldTurnsScene, which plays the
    /// turns. A return of 1 means the world never reached the World state.
    /// </summary>
    public static int Run(string[] args)
    {
        Global.ClearVariables();
        // A third argument seeds UnityEngine.Random; without it, Random is not seeded here.
        if (args.Length > 2)
            UnityEngine.Random.InitState(int.Parse(args[2]));
        // As the menu does: the saved games listed (their folders made), the one chosen to load.
        Global.LoadSavedGamesInfo();
        // An empty savedGame means a new game, and the same empty-string test decides later
        // whether the name box is answered.
        Global.savedGameToLoad = savedGame;
        Global.LoadCitiesName();
        Global.civSelected = Global.civilizations[0];
        // The game gets two computer players, barbarians with quantity 1, and fog of war. nbTrees
        // and nbBillBoards match the values IslandScene gives its world.
        Global.worldParam.nbAI = 2;
        Global.worldParam.withBarbarians = true;
        Global.worldParam.barbarianQuantity = 1;
        Global.worldParam.useFogOfWar = true;
        Global.worldParam.nbTrees = 4;
        Global.worldParam.nbBillBoards = 1;

        new GameObject("GameData", typeof(GameData));
        // The camera bounds printed at the end are read from CameraHelper.instance.
        new GameObject("Camera", typeof(CameraHelper));
        GameObject water = new GameObject("Water", typeof(MeshFilter), typeof(MeshRenderer));
        // After the start, the water's material is read back for its "_ShoreGray" texture, which
        // is the foam mask counted below.
        water.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));

        // Prefabs live under an inactive holder; so does the world until its fields are set.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject worldObject = new GameObject("HexWorld");
        worldObject.SetActive(false);
        HexWorld world = worldObject.AddComponent<HexWorld>();
        world.hexSize = 1f;
        // The island prefab and the shared art all sit under the inactive holder. IslandScene.Art
        // fills the same fields the island scene uses.
        world.islandPrefab = Child(prefabs, "Island", typeof(HexIsland));
        IslandScene.Art(world, prefabs);
        world.fogMaterial = new Material(Shader.Find("Standard"));
        world.progressLoading = Child(prefabs, "ProgressLoading", typeof(ProgressLoading));

        // This is the score line template: both of its texts are children named "Text", and its
        // own Image is the background.
        GameObject line = Child(prefabs, "PlayerScore", typeof(UIPlayerScoreHelper), typeof(Image));
        line.GetComponent<UIPlayerScoreHelper>().txtLeaderName = NewText(line);
        line.GetComponent<UIPlayerScoreHelper>().imgBackground = line.GetComponent<Image>();
        line.GetComponent<UIPlayerScoreHelper>().txtScore = NewText(line);
        world.uiScoreHelper = new GameObject("Score").AddComponent<UIScoreHelper>();
        world.uiScoreHelper.playerScorePrefab = line;
        world.uiScoreHelper.txtTitle = NewText(world.uiScoreHelper.gameObject);
        world.strUnknown = "Unknown";
        world.colorUnknown = Color.black;
        world.miniMapObject = new GameObject("MiniMap");
        world.miniMapButtonObject = new GameObject("MiniMapButton");
        world.uiResourcePanel = new GameObject("ResourcePanel");
        // The resource panel starts hidden, with the gold and turn-number texts under it.
        world.uiResourcePanel.SetActive(false);
        world.txtGold = NewText(world.uiResourcePanel);
        world.txtTurnNumber = NewText(world.uiResourcePanel);
        world.translationManager = worldObject.AddComponent<TranslationManager>();
        world.inputBoxHelper = new GameObject("InputBox").AddComponent<UIInputBoxHelper>();
        // The input box starts hidden. Ok answers the name box here, and the crash scene presses
        // Yes or No.
        world.inputBoxHelper.gameObject.SetActive(false);
        world.inputBoxHelper.txtMessage = NewText(world.inputBoxHelper.gameObject);
        world.inputBoxHelper.txtInput = NewText(world.inputBoxHelper.gameObject);
        world.inputBoxHelper.txtPlaceholder = NewText(world.inputBoxHelper.gameObject);
        world.inputBoxHelper.btnOk = Child(world.inputBoxHelper.gameObject, "Ok", typeof(Button)).GetComponent<Button>();
        world.inputBoxHelper.btnYes = Child(world.inputBoxHelper.gameObject, "Yes", typeof(Button)).GetComponent<Button>();
        world.inputBoxHelper.btnNo = Child(world.inputBoxHelper.gameObject, "No", typeof(Button)).GetComponent<Button>();
        // Every field above must be set before this line, because activating the object is what
        // lets the world's start run in the loop that follows.
        worldObject.SetActive(true);

        // The second argument bounds how long the world's start is given to reach
        // GameStateEnum.World.
        if (!EngineLoop.RunUntil(() => Global.gameState == Global.GameStateEnum.World, 100))
        {
            Console.Error.WriteLine("the world did not start (see " + Global.errorLogFile + ")");
            return 1;
        }
        if (Global.savedGameToLoad == string.Empty)
        {
            Console.WriteLine("name box: " + world.inputBoxHelper.txtMessage.text + " [" + world.inputBoxHelper.txtPlaceholder.text + "] OK");
            // The name box is answered by invoking OK's onClick, the same as a click would.
            world.inputBoxHelper.btnOk.onClick.Invoke();
        }

        // world.maps[0] is read here, so at least one island must exist by this point.
        Console.WriteLine(world.maps.Count + " islands of " + world.maps[0].width + "x" + world.maps[0].height + " hexes; world " + world.worldHexWidth + "x" + world.worldHexHeight + " hexes");
        foreach (Player p in Global.players)
        {
            string units = p.units.Count == 0 ? "no units" : "units " + string.Join(", ", p.units.Select(u => u.type.name + " at " + u.position + " (" + u.unitHexData.biome + ")"));
            // Barbarians are printed with their city count as villages and no civilization. Other
            // players are printed with their civilization and, as the start, the position of their
            // first unit.
            if (p.control == PlayerControlEnum.Barbarian)
                Console.WriteLine(p.name + ": " + p.cities.Count + " villages; " + units);
            else
                Console.WriteLine(p.name + " (" + p.control + "): " + p.civilization.name + ", led by " + p.civilization.leaderName + (p.units.Count > 0 ? "; start " + p.units[0].position : "") + "; " + units);
        }
        // FogOfWar is looked up by name; with useFogOfWar turned on above, the lookup is expected
        // to find it.
        Console.WriteLine("fog mesh: " + GameObject.Find("FogOfWar").GetComponent<MeshFilter>().sharedMesh.vertexCount + " vertices");
        Texture2D foam = (Texture2D)water.GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_ShoreGray");
        // Per island: the lit pixels in the island's part of the mask.
        Func<HexMap, int> foamOf = m => Enumerable.Range(m.hexOffset.y * foam.height / world.worldHexHeight, m.height * foam.height / world.worldHexHeight)
            .Sum(y => Enumerable.Range(m.hexOffset.x * foam.width / world.worldHexWidth, m.width * foam.width / world.worldHexWidth).Count(x => foam.GetPixel(x, y).a > 0));
        // foamOf scales an island's hex rectangle to the mask's pixels using integer division. For
        // example, with a 256-pixel-wide mask, a 64-hex-wide world and an island at x 16 that is
        // 32 hexes wide, it counts columns 64 to 191 (16*256/64 = 64, 32*256/64 = 128).
        Console.WriteLine("foam mask: " + foam.GetPixels().Count(c => c.a > 0) + " lit pixels of " + foam.width + "x" + foam.height
            + "; per island " + string.Join(", ", world.maps.Select(foamOf)));
        Console.WriteLine("camera bounds: maxX " + CameraHelper.instance.maxX + ", maxZ " + CameraHelper.instance.maxZ);
        return WorldTurnsScene.Run(args);
    }

    /// <summary>
    /// The GameObject constructor adds the components before the object is parented.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// Each text is a child named "Text" under parent.
    /// </summary>
    static Text NewText(GameObject parent)
    {
        return Child(parent, "Text", typeof(Text)).GetComponent<Text>();
    }
}
