using System;
using System.IO;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SaveGameTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid().ToString("N")) + "/";
        readonly string[] _folders = { Global.savedGameFolder, Global.savedGameError };

        public SaveGameTests()
        {
            EngineLoop.Reset();
            Global.ClearVariables();
            Global.savedGameFolder = _dir + "SavedGames/";
            Global.savedGameError = _dir + "SavedGamesError/";
            Global.LoadSavedGamesInfo();
        }

        public void Dispose()
        {
            Global.savedGameFolder = _folders[0];
            Global.savedGameError = _folders[1];
            Global.savedGames.Clear();
            Directory.Delete(_dir, true);
            Global.ClearVariables();
            EngineLoop.Reset();
        }

        static HexWorld EmptyWorld()
        {
            HexWorld world = new GameObject("HexWorld").AddComponent<HexWorld>();
            world.worldParam = new HexWorldParam();
            return world;
        }

        [Fact]
        public void TheAutosaveIsListedFirstByItsName()
        {
            HexWorld world = EmptyWorld();
            Global.turnNumber = 4;
            world.SaveGame(Global.savedGameFolder + "a.myciv", "My game", FilePlaceEnum.Local);
            world.SaveGame(Global.savedGameFolder + "Autosave.myciv", string.Format(Global.autoSavePattern, "2026-01-02", Global.turnNumber), FilePlaceEnum.Local);
            world.SaveGame(Global.savedGameFolder + "z.myciv", "Other game", FilePlaceEnum.Local);

            Global.LoadSavedGamesInfo();

            Assert.Equal(3, Global.savedGames.Count);
            Assert.Equal("Autosave 2026-01-02 Turn 4", Global.savedGames[0].name);
            Assert.Equal(Global.savedGameFolder + "Autosave.myciv", Global.savedGames[0].file);
        }

        [Fact]
        public void ACrashedGameIsSavedIntoTheErrorFolderWhenTheLogIsNotSent()
        {
            HexWorld world = EmptyWorld();
            HexWorld.instance = world;
            world.inputBoxHelper = new GameObject("InputBox").AddComponent<UIInputBoxHelper>();
            world.inputBoxHelper.btnYes = new GameObject("Yes").AddComponent<Button>();
            world.inputBoxHelper.btnNo = new GameObject("No").AddComponent<Button>();
            world.bGameCrashed = true;
            Global.turnNumber = 7;

            Global.DontCallMyCivAPI();

            string[] files = Directory.GetFiles(Global.savedGameError, "*.myciv");
            Assert.Single(files);
            Assert.EndsWith(" Turn 7", File.ReadAllLines(files[0])[0]);
        }
    }
}
