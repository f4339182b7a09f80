// The world scene's turns: End Turn is pressed TURNS times; the human's warrior gets a Move order,
// the settler the City order and the other units none; once the city is there, its construction
// panel builds a Warrior (Construct) and, when the gold covers it, buys one (Buy) once; the
// computer players and the barbarians play. The panels the end of turn reaches are set as the
// Inspector would hold them; a diplomacy proposition to the user is closed unanswered. Prints per
// turn each player's gold, research, technologies, cities, units, diplomacy and tacticals, the
// user's construction, purchase and units placed, the messages shown (a player eliminated) and
// after turn 1 the advisor's FirstSettler tips.
using System;
using System.Collections.Generic;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityEngine.UI;

static class WorldTurnsScene
{
    public static int Run(string[] args)
    {
        int turns = args.Length > 1 ? int.Parse(args[1]) : 0;
        HexWorld world = HexWorld.instance;
        for (int i = 0; i < 5; i++)
            world.unitActionParts[i] = new GameObject("UnitAction" + i);
        world.uiCities = new GameObject("Cities");
        world.uiPlayers = new GameObject("Players");
        world.uiTroops = new GameObject("Troops");
        world.uiCommBoard = new GameObject("CommBoard");
        world.diplomacyObject = new GameObject("Diplomacy");
        world.diplomacyObject.SetActive(false);
        world.miniMapHelper.panelBigMap = new GameObject("BigMap", typeof(RectTransform)).GetComponent<RectTransform>();
        world.notificationHelper = new GameObject("Notifications").AddComponent<UINotificationHelper>();
        world.notificationHelper.gridNotification = new GameObject("Grid");
        world.technologyUIHelper = new GameObject("Technology").AddComponent<UITechnologyHelper>();
        world.technologyUIHelper.txtTechArmy = world.technologyUIHelper.gameObject.AddComponent<Text>();
        world.technologyUIHelper.txtTechGold = world.technologyUIHelper.txtTechArmy;
        world.technologyUIHelper.txtTechHealth = world.technologyUIHelper.txtTechArmy;
        new GameObject("Waiting").AddComponent<UIWaitingHelper>().txtMessage = new GameObject("Text").AddComponent<Text>();
        world.uiTooltip2D = new GameObject("Tooltip2D").AddComponent<UITooltip2DHelper>();
        world.uiTooltip2D.txtMessage = world.uiTooltip2D.gameObject.AddComponent<Text>();
        world.uiTooltip2D.gameObject.SetActive(false);
        world.uiTooltip3D = new GameObject("Tooltip3D").AddComponent<UITooltip3DHelper>();
        world.uiTooltip3D.gameObject.SetActive(false);
        world.messageBoxObject = new GameObject("MessageBox", typeof(Text));
        world.messageBoxObject.SetActive(false);
        // Prints the advisor's tip and the message box when either comes up with a new text.
        string shown = null;
        Action printShown = () =>
        {
            GameObject box = world.uiTooltip2D.gameObject.activeSelf ? world.uiTooltip2D.gameObject : world.messageBoxObject.activeSelf ? world.messageBoxObject : null;
            string text = box != null ? box.GetComponent<Text>().text : null;
            if (text != null && text != shown)
                Console.WriteLine("  " + box.name + ": " + text);
            shown = text;
        };

        // The user sends the warrior three hexes away, as the unit panel's Move order does.
        Unit warrior = Global.userPlayer.units.Find(u => u.type.type == UnitTypeEnum.Warrior);
        if (warrior == null)
            Console.WriteLine("the user has no warrior");
        else
        {
            foreach (HexData hex in world.GetHexDataInRadius(warrior.position, 3))
            {
                warrior.targetPosition = hex.worldPosition;
                List<HexData> path = Global.userPlayer.GetUnitPath(warrior);
                if (path != null && path.Count == 3)
                    break;
            }
            warrior.currentAction = UnitActionEnum.Move;
            Console.WriteLine("the user's warrior is sent from " + warrior.position + " to " + warrior.targetPosition);
        }
        // The user gives the settler (none in a game loaded later on) the City order; the city's
        // construction panel (with the Warrior of the build list) is the one the user will open on
        // the city.
        Unit settler = Global.userPlayer.units.Find(u => u.type.type == UnitTypeEnum.Settler);
        if (settler != null)
        {
            settler.currentAction = UnitActionEnum.City;
            Console.WriteLine("the user's settler at " + settler.position + " is given the City order");
        }
        InCityUIHelper mgr = PanelsScene.InCityPanel(world);
        InCityConstructHelper warriorItem = new GameObject("Warrior").AddComponent<InCityConstructHelper>();
        warriorItem.constructType = ConstructTypeEnum.Unit;
        warriorItem.unitType = GameData.instance.unitTypes.Find(u => u.type == UnitTypeEnum.Warrior);
        bool bought = false;
        List<Unit> placed = new List<Unit>();

        for (int t = 0; t < turns; t++)
        {
            world.DoEndOfTurn();
            EngineLoop.RunUntil(() =>
            {
                if (world.diplomacyObject.activeSelf)
                {
                    Console.WriteLine("  a proposition to the user: the panel is closed");
                    world.diplomacyObject.SetActive(false);
                }
                printShown();
                // End Turn is taken again once the messages of the turn have been shown.
                return (!world.isEndOfTurn && Global.userPlayer.notifications.Count == 0) || Global.players.Count == 0;
            }, 100000);
            if (Global.players.Count == 0)
            {
                Console.WriteLine("the user's player is eliminated: game over");
                return 0;
            }
            Console.WriteLine("turn " + Global.turnNumber);
            foreach (Player p in Global.players)
            {
                Console.WriteLine("  " + p.name + ": gold " + p.gold + "; research " + p.currentSearch.type + " " + p.searchPoint + "/" + p.currentSearch.cost + "; technologies " + string.Join(" ", p.technologies.Select(k => k.type))
                    + "; diplomacy " + string.Join(", ", p.diplomacy.Where(d => d.player != p && d.diplomacy != DiplomacyTypeEnum.Unknown).Select(d => d.player.name + " " + d.diplomacy))
                    + "; tacticals " + p.tacticals.Count);
                Console.WriteLine("    cities " + string.Join(", ", p.cities.Select(c => c.name + " " + c.position + " size " + c.size + (c.unitInConstruction != null ? " building " + c.unitInConstruction.name : "")))
                    + "; units " + string.Join(", ", p.units.Select(u => u.type.name + " " + u.position + " " + u.currentAction)));
                // The resources of its territory, with the improvement on each.
                List<HexData> resources = p.cities.SelectMany(c => c.ownedTerrains).Where(h => h.resourceType != ResourceTypeEnum.None).ToList();
                if (resources.Count > 0)
                    Console.WriteLine("    resources " + string.Join(", ", resources.Select(h => h.resourceType + " " + h.worldPosition + (h.terrainImprovement != null ? " " + h.terrainImprovement.type : ""))));
            }
            foreach (Unit u in Global.userPlayer.units.FindAll(u => u.origin != null && !placed.Contains(u)))
            {
                placed.Add(u);
                Console.WriteLine("  the user's " + u.type.name + " is placed by " + u.origin.name + " at " + u.position);
            }
            City city = Global.userPlayer.cities.FirstOrDefault();
            if (city != null && mgr.citySelected != city)
            {
                // The user opens the city's construction panel, selects the Warrior and presses Construct.
                mgr.citySelected = city;
                mgr.strBuyTranslated = "Buy ";
                warriorItem.UpdateConstructInfo();
                mgr.btnConstructObject.GetComponent<Button>().onClick.Invoke();
                Console.WriteLine("  the user's city " + city.name + " at " + city.position + ": Warrior selected (" + mgr.txtBuy.text + "), Construct pressed: building " + city.unitInConstruction.name);
            }
            if (city != null && !bought)
            {
                warriorItem.UpdateConstructInfo();
                if (mgr.btnBuy.interactable)
                {
                    int gold = Global.userPlayer.gold;
                    mgr.btnBuy.onClick.Invoke();
                    bought = true;
                    Console.WriteLine("  the user buys the " + city.unitInConstruction.name + " in " + city.name + ": gold " + gold + " -> " + Global.userPlayer.gold + " (" + (gold - Global.userPlayer.gold) + " paid)");
                }
            }
            if (t == 0)
            {
                world.Test();
                EngineLoop.RunUntil(() => { printShown(); return world.advisorEvents.Count == 0; });
            }
        }
        return 0;
    }
}
