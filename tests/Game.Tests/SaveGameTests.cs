/*
 * Checks that a saved game loads back into the same world, players, cities and units, and how
 * saved games are listed. The constructor points both save folders into a fresh temporary
 * directory, resets the engine loop and the globals, and installs the three test civilisations.
 * Dispose undoes all of this and deletes the directory. The round-trip test builds a started
 * world, changes its state by hand, and records it as text with Describe. It then saves, resets,
 * starts again from the file, and compares the text and the files written by two saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveGameTests : IDisposable
    {
        /// <summary>
        /// One directory per test instance, so parallel or repeated runs never share save files.
        /// The trailing "/" matters because the folder paths below are built by plain
        /// concatenation.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid().ToString("N")) + "/";
        /// <summary>
        /// Field initialisers run before the constructor body replaces these globals, so this keeps
        /// the previous folders for Dispose to restore.
        /// </summary>
        readonly string[] _folders = { Global.savedGameFolder, Global.savedGameError };
        readonly List<Civilization> _oldCivilizations = Global.civilizations;

        public SaveGameTests()
        {
            EngineLoop.Reset();
            Global.ClearVariables();
            Global.savedGameFolder = _dir + "SavedGames/";
            Global.savedGameError = _dir + "SavedGamesError/";
            // Rebuilds the saved-games list only after both folders point into the temporary
            // directory, so it cannot hold entries from the real folders.
            Global.LoadSavedGamesInfo();
            Global.civilizations = TestWorld.Civilizations();
        }

        public void Dispose()
        {
            Global.savedGameFolder = _folders[0];
            Global.savedGameError = _folders[1];
            // The list still refers to files in the temporary directory, which is deleted two
            // lines below.
            Global.savedGames.Clear();
            Global.civilizations = _oldCivilizations;
            Global.civSelected = null;
            // The recursive delete removes both save folders and everything the tests wrote in
            // them.
            Directory.Delete(_dir, true);
            Global.ClearVariables();
            EngineLoop.Reset();
        }

        /// <summary>
        /// A world scene as the game holds it (placeholder art), started until the game is on.
        /// </summary>
        static HexWorld StartWorld()
        {
            // The game starts with the first test civilisation, American, as the user's.
            Global.civSelected = Global.civilizations[0];
            HexWorld world = TestWorld.NewWorld(true);
            world.gameObject.SetActive(true);
            // Fails the test if the world has not reached the World game state within the bound of
            // 100 passed to RunUntil.
            Assert.True(EngineLoop.RunUntil(() => Global.gameState == Global.GameStateEnum.World, 100));
            return world;
        }

        /// <summary>
        /// All that a save must give back: each island's biomes, resources and explored hexes, the
        /// turn, each player with its research, diplomacy, cities (and their yields) and units.
        /// </summary>
        static string Describe(HexWorld world)
        {
            // One text holds everything a save must restore, so a single string equality compares
            // it all. Maps, players, cities and units are written in list order, so a load must
            // also keep that order.
            string s = "turn " + Global.turnNumber + "\n";
            foreach (HexMap map in world.maps)
                s += map.hexOffset + ": " + string.Join(",", map.lstHexes.Select(h => (int)h.biome + (h.terrainImprovement != null ? "/" + h.terrainImprovement.type : "")
                    + (h.urbanImprovement != null ? "/" + h.urbanImprovement.type : "") + (h.visibility != HexVisibility.Hidden ? "*" : "") + "$" + h.resourceType)) + "\n";
            // Each hex is written as its biome number, then "/type" for each terrain or urban
            // improvement, then "*" unless it is Hidden, then "$" and its resource.
            foreach (Player p in Global.players)
            {
                // Null civilisation, current research or score line is written as "-", so a field
                // lost on load shows as a text difference.
                s += string.Join(" ", p.name, p.control, p.civilization != null ? p.civilization.name : "-", p.color, p.gold, p.goldPerTurn, p.difficultyLevel, p.searchPoint,
                    p.currentSearch != null ? p.currentSearch.type.ToString() : "-", p.scoreHelper != null ? p.scoreHelper.txtLeaderName.text : "-") + "\n";
                // Diplomacy names the other player by its index in Global.players, because the
                // loaded players are new objects and only their order can match.
                s += string.Join(",", p.abilities.Select(a => a.ability + "=" + a.value)) + " | " + string.Join(",", p.technologies.Select(t => t.type))
                    + " | " + string.Join(",", p.diplomacy.Select(d => Global.players.IndexOf(d.player) + ":" + d.diplomacy)) + "\n";
                foreach (City c in p.cities)
                    s += "city " + c.name + " " + c.position + " " + c.size + " " + c.hp + " " + c.ownedTerrains.Count + " " + c.foodStock + " " + c.productionStock + " "
                        + c.constructType + " " + (c.unitInConstruction != null ? c.unitInConstruction.name : "-") + " " + c.food + " " + c.production + " " + c.gold + " " + c.search + "\n";
                foreach (Unit u in p.units)
                    s += "unit " + u.type.type + " " + u.position + " " + p.cities.IndexOf(u.origin) + " " + u.currentHitPoints + " " + u.currentMovePoints + " "
                        + u.currentAction + " " + u.targetPosition + " " + u.turnsForEndingAction + " " + u.unitHexData.units.Contains(u) + " "
                        + p.units.IndexOf(u.transportedInUnit) + " " + u.transportedUnits.Count + "\n";
            }
            return s;
        }

        [Fact]
        public void SaveThenLoadGivesTheSameWorldPlayersCitiesAndUnits()
        {
            // A fixed seed makes the generated islands and the players' places the same on every
            // run.
            UnityEngine.Random.InitState(3);
            Global.worldParam.nbAI = 2;
            Global.worldParam.withBarbarians = true;
            Global.worldParam.barbarianQuantity = 1;
            Global.worldParam.useFogOfWar = true;
            HexWorld world = StartWorld();
            // The user's name holds <, & and >, and Describe requires it to come back unchanged.
            world.inputBoxHelper.txtInput.text = "Ada <&>";
            world.inputBoxHelper.btnOk.onClick.Invoke();
            Player user = Global.userPlayer;
            user.gold = 120;
            user.searchPoint = 7;
            user.EarnTechnology(TechnologyTypeEnum.Pottery);
            user.currentSearch = GameData.instance.technologyTypes.Find(t => t.type == TechnologyTypeEnum.Mining);
            // A war between the two AI players, which Describe records through their diplomacy
            // lists.
            Global.players[1].SetDiplomacy(Global.players[2], DiplomacyTypeEnum.War);
            Unit settler = user.units[0];
            City city = world.PlaceCity(world.HexToPixel3(settler.position.x, settler.position.y), settler.position, user.civilizationAge.age, 3, "Adaville", user);
            city.hp = 15;
            city.foodStock = 4;
            city.productionStock = 9;
            city.constructType = ConstructTypeEnum.Unit;
            city.unitInConstruction = GameData.instance.unitTypes.Find(t => t.type == UnitTypeEnum.Archer);
            world.PlaceTerrainImprovement(settler.position, TerrainImprovementTypeEnum.Farm);
            world.PlaceUrbanImprovement(settler.position, UrbanImprovementTypeEnum.Roads);
            Unit ship = world.PlaceUnit(UnitTypeEnum.CargoShip, settler.position, user);
            // The transport link is set on both sides by hand. The load must restore the settler's
            // carrier index and the ship's count of carried units.
            settler.transportedInUnit = ship;
            ship.transportedUnits.Add(settler);
            // The warrior's origin is the new city, written by Describe as index 0.
            Unit warrior = world.PlaceUnit(UnitTypeEnum.Warrior, settler.position, user, city);
            warrior.currentMovePoints = 0;
            warrior.currentAction = UnitActionEnum.Move;
            warrior.targetPosition = new HexPoint(2, 3);
            warrior.turnsForEndingAction = 2;
            Global.turnNumber = 5;
            // The yields of every city, as an end of turn leaves them (none for barbarian villages);
            // a hex the user explored far from his units.
            Global.players.FindAll(p => p.control != PlayerControlEnum.Barbarian).ForEach(p => p.cities.ForEach(c => c.UpdateNumbers()));
            HexData far = world.maps[3].lstHexes[0];
            // Makes a hex on the fourth island visible even though no unit of the user is near it,
            // so the load must keep explored hexes, not recompute them from units.
            world.SetMapVisibility(far.worldPosition.x, far.worldPosition.y, HexVisibility.Visible, 0);
            string saved = Describe(world);
            string file = Global.savedGameFolder + "game.myciv";
            world.SaveGame(file, "My game", FilePlaceEnum.Local);

            // Resetting the loop and the globals drops the whole game. Setting savedGameToLoad
            // before the new start makes that start load the file instead of generating a new
            // game.
            EngineLoop.Reset();
            Global.ClearVariables();
            Global.savedGameToLoad = file;
            world = StartWorld();

            Assert.Equal(saved, Describe(world));
            Assert.Equal(HexVisibility.Visible, world.GetHexData(far.worldPosition).visibility);
            City village = world.barbarianPlayer.cities[0];
            // Barbarian villages were left out of UpdateNumbers before the save, so all four of
            // their yields stay at zero after the load.
            Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { village.food, village.production, village.gold, village.search });
            world.SaveGame(Global.savedGameFolder + "again.myciv", "Again", FilePlaceEnum.Local);
            // Skipping the first line leaves out what differs between the two saves, their names.
            // Every other line must match, so a loaded game saves exactly as it was saved.
            Assert.Equal(File.ReadLines(file).Skip(1), File.ReadLines(Global.savedGameFolder + "again.myciv").Skip(1));
            Assert.Equal("5", world.txtTurnNumber.text);
            // After a load the name box stays hidden, whereas a new game opens it.
            Assert.False(world.inputBoxHelper.gameObject.activeSelf);
            Assert.Equal(HexVisibility.Visible, Global.userPlayer.units[0].unitHexData.visibility);
        }

        [Fact]
        public void TheAutosaveIsListedFirstByItsName()
        {
            // A bare HexWorld that is never activated is enough to write a save file.
            HexWorld world = new GameObject("HexWorld").AddComponent<HexWorld>();
            Global.turnNumber = 4;
            world.SaveGame(Global.savedGameFolder + "a.myciv", "My game", FilePlaceEnum.Local);
            // The autosave is written second and named through Global.autoSavePattern. Its file
            // name sorts between "a" and "z", so being listed first depends on its name, not on
            // file order.
            world.SaveGame(Global.savedGameFolder + "Autosave.myciv", string.Format(Global.autoSavePattern, "2026-01-02", Global.turnNumber), FilePlaceEnum.Local);
            world.SaveGame(Global.savedGameFolder + "z.myciv", "Other game", FilePlaceEnum.Local);

            // Reading the folder again lists the three files just written.
            Global.LoadSavedGamesInfo();

            Assert.Equal(3, Global.savedGames.Count);
            Assert.Equal("Autosave 2026-01-02 Turn 4", Global.savedGames[0].name);
            Assert.Equal(Global.savedGameFolder + "Autosave.myciv", Global.savedGames[0].file);
        }
    }
}
