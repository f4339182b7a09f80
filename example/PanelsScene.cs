// The world's panels on a hand-built game: the FirstSettler advisor tips, the player's notifications,
// a score board and a city's construction panel for a building and a unit, whose Construct and Buy
// buttons are then pressed.
using System;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using DalreLor.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

static class PanelsScene
{
    /// <summary>
    /// A null parent leaves the text at the root, which is how the score board's title is made.
    /// </summary>
    static Text AddText(string name, Transform parent = null)
    {
        Text txt = new GameObject(name).AddComponent<Text>();
        txt.transform.SetParent(parent);
        return txt;
    }

    /// <summary>
    /// The city screen's construction panel as the Inspector holds it: its texts, and the Buy and
    /// Construct buttons hooked to its actions.
    /// </summary>
    public static InCityUIHelper InCityPanel(HexWorld world)
    {
        // The panel is stored in world._inCityUIHelper so the world can reach it. Reflection gives
        // every public Text field of InCityUIHelper its own Text, named after the field, so none
        // of the panel's texts is left null, however many such fields it has.
        InCityUIHelper mgr = world._inCityUIHelper = new GameObject("InCity").AddComponent<InCityUIHelper>();
        foreach (System.Reflection.FieldInfo f in typeof(InCityUIHelper).GetFields())
            if (f.FieldType == typeof(Text))
                f.SetValue(mgr, AddText(f.Name, mgr.transform));
        mgr.btnBuy = new GameObject("Buy").AddComponent<Button>();
        // Buy is a Button, but Construct is a GameObject that carries one. The scene reads that
        // object's activeSelf to tell whether Construct is offered, and clicks it through its
        // Button.
        mgr.btnBuy.onClick.AddListener(mgr.Buy);
        mgr.btnConstructObject = new GameObject("Construct");
        mgr.btnConstructObject.AddComponent<Button>().onClick.AddListener(mgr.Construct);
        return mgr;
    }

    public static int Run(string[] args)
    {
        Global.ClearVariables();
        GameData.instance = new GameObject("GameData").AddComponent<GameData>();
        HexWorld world = new GameObject("World").AddComponent<HexWorld>();
        world.enabled = false; // the islands and players are the world scene's; here they are set by hand
        // HexWorld.instance is set by hand so that any code reading it finds this world.
        HexWorld.instance = world;
        world.translationManager = world.gameObject.AddComponent<TranslationManager>();
        world.uiTooltip2D = new GameObject("Tooltip2D").AddComponent<UITooltip2DHelper>();
        world.uiTooltip2D.txtMessage = AddText("Message", world.uiTooltip2D.transform);
        world.uiTooltip2D.gameObject.SetActive(false);
        world.uiTooltip3D = new GameObject("Tooltip3D").AddComponent<UITooltip3DHelper>();
        world.uiTooltip3D.gameObject.SetActive(false);
        // The message box's text is kept in txtMessageBox, because the notifications wait below
        // prints that text.
        world.messageBoxObject = new GameObject("MessageBox");
        Text txtMessageBox = AddText("Text", world.messageBoxObject.transform);
        world.messageBoxObject.SetActive(false);
        world.uiScoreHelper = new GameObject("Scores").AddComponent<UIScoreHelper>();
        world.uiScoreHelper.txtTitle = AddText("Title");
        world.uiScoreHelper.gameObject.SetActive(false);

        string[] names = { "Player1", "IA 1", "IA 2" };
        // sizes gives each player's single city its size: Player1 3, IA 1 5, IA 2 1. Only index 0
        // is Human.
        int[] sizes = { 3, 5, 1 };
        for (int i = 0; i < names.Length; i++)
        {
            Player p = new Player(names[i], new Race(), Color.blue, i == 0 ? PlayerControlEnum.Human : PlayerControlEnum.IA);
            p.cities.Add(new City() { owner = p, size = sizes[i] });
            p.scoreHelper = new GameObject(names[i]).AddComponent<UIPlayerScoreHelper>();
            p.scoreHelper.txtScore = AddText("Score", p.scoreHelper.transform);
            // Each score line is parented under the score board, so the print after
            // ShowBiggestScore reads the lines back as its children, in the order they were added.
            p.scoreHelper.transform.SetParent(world.uiScoreHelper.transform);
            Global.players.Add(p);
        }
        Global.userPlayer = Global.players[0];

        string last = null;
        // print writes a text only when its box is active and the text differs from the last one.
        // A hidden box resets last to null, so the same text prints again if it is shown later.
        // For example, "A" on two frames in a row prints once, while "A", hidden, "A" prints
        // twice. print always returns false, so each RunUntil stops only on the condition after
        // ||.
        Func<Text, GameObject, bool> print = (txt, box) =>
        {
            if (box.activeSelf && txt.text != last)
                Console.WriteLine(Time.time.ToString("0.0") + "s " + box.name + ": " + txt.text);
            last = box.activeSelf ? txt.text : null;
            return false;
        };
        // After Test, frames run until the world's advisorEvents list is empty, and each new tip
        // the 2D tooltip shows is printed.
        world.Test();
        EngineLoop.RunUntil(() => print(world.uiTooltip2D.txtMessage, world.uiTooltip2D.gameObject) || world.advisorEvents.Count == 0);
        // FirstSettler is asked for once more after the queue has run out, and the next line
        // reports whether the tooltip comes up for it.
        world.ShowAdvisorEvent(AdvisorTypeEnum.Domestic, "FirstSettler");
        Console.WriteLine("FirstSettler again: " + (world.uiTooltip2D.gameObject.activeSelf ? "shown" : "not shown"));

        Global.userPlayer.notifications.Add(new NotificationType() { name = "Your city needs food" });
        Global.userPlayer.notifications.Add(new NotificationType() { name = "A unit has nothing to do" });
        world.StartCoroutine(world.ShowPlayerNotifications());
        // Frames run until the player's notifications list is empty, and each new text the message
        // box shows is printed.
        EngineLoop.RunUntil(() => print(txtMessageBox, world.messageBoxObject) || Global.userPlayer.notifications.Count == 0);

        world.ShowBiggestScore();
        Console.Write(world.uiScoreHelper.txtTitle.text + ":");
        for (int i = 0; i < world.uiScoreHelper.transform.childCount; i++)
        {
            UIPlayerScoreHelper line = world.uiScoreHelper.transform.GetChild(i).GetComponent<UIPlayerScoreHelper>();
            Console.Write(" " + line.name + " " + line.txtScore.text);
        }
        Console.WriteLine();

        InCityUIHelper mgr = InCityPanel(world);
        // These are the same Text fields InCityPanel filled. They are used below to print the
        // fields whose names start with the item's prefix, plus txtBuy.
        System.Reflection.FieldInfo[] texts = Array.FindAll(typeof(InCityUIHelper).GetFields(), f => f.FieldType == typeof(Text));
        mgr.strBuyTranslated = "Buy ";
        mgr.citySelected = Global.userPlayer.cities[0];
        Global.userPlayer.gold = 100;
        InCityConstructHelper granary = new GameObject("Granary").AddComponent<InCityConstructHelper>();
        granary.constructType = ConstructTypeEnum.Building;
        granary.buildingType = new BuildingType() { type = BuildingTypeEnum.Granary, name = "Granary", constructionCost = 40, food = 25, foodIsPercent = true, maintenanceCost = 1, isAvailableForCity = true };
        InCityConstructHelper warrior = new GameObject("Warrior").AddComponent<InCityConstructHelper>();
        warrior.constructType = ConstructTypeEnum.Unit;
        warrior.unitType = new UnitType() { name = "Warrior", cost = 10, attack = 1, defense = 1, mp = 1, distanceVisibility = 1, isAvailableForCity = true };
        foreach (InCityConstructHelper item in new[] { granary, warrior })
        {
            // The panel's texts and buttons are read right after each item's UpdateConstructInfo
            // and before the next item's call.
            item.UpdateConstructInfo();
            Console.Write(item.name + ":");
            string prefix = item.constructType == ConstructTypeEnum.Building ? "txtBuilding" : "txtUnit";
            // Each matching field is printed without its prefix. txtBuy becomes Buy through
            // Substring(3), and a field named txtUnitX, with the 7-letter prefix txtUnit, becomes
            // X.
            foreach (System.Reflection.FieldInfo f in texts)
                if (f.Name.StartsWith(prefix) || f.Name == "txtBuy")
                    Console.Write(" " + f.Name.Substring(f.Name == "txtBuy" ? 3 : prefix.Length) + "=" + ((Text)f.GetValue(mgr)).text);
            Console.WriteLine(" | gold " + Global.userPlayer.gold + ", Buy " + (mgr.btnBuy.interactable ? "on" : "off") + ", Construct " + (mgr.btnConstructObject.activeSelf ? "shown" : "hidden"));
        }
        // The Warrior is selected last: Construct, then Buy.
        City city = mgr.citySelected;
        mgr.btnConstructObject.GetComponent<Button>().onClick.Invoke();
        Console.WriteLine("Construct: the city builds " + city.constructType + " " + city.unitInConstruction.name + ", production stock " + city.productionStock);
        // Gold is read before Buy so the printed line shows what the purchase took.
        int goldBefore = Global.userPlayer.gold;
        mgr.btnBuy.onClick.Invoke();
        Console.WriteLine("Buy: gold " + goldBefore + " -> " + Global.userPlayer.gold + ", builds " + city.constructType + " " + city.unitInConstruction.name + ", production stock " + city.productionStock + ", alreadyBought " + city.alreadyBought);
        return 0;
    }
}
