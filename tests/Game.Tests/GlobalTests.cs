/*
 * Exercises the static Global class: main menu start-up, the config file round trip, the
 * saved-game list, the error log, translations, civilisation loading, ClearVariables, and the
 * scene and platform hooks. Global keeps its state in statics, so the constructor points every
 * file and folder path at a fresh temp directory and clears variables. Dispose puts the original
 * paths back and undoes the screen and menu changes. Tests that add
 * Global.SceneManager_sceneLoaded to SceneManager.sceneLoaded remove it in a finally block, so the
 * static event does not carry the handler into later tests.
 */
using System;
using System.IO;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class GlobalTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "global-" + Guid.NewGuid().ToString("N")) + "/";
        /// <summary>
        /// Field initialisers run before the constructor body, so this array holds the original
        /// paths. Dispose restores them by index in the same order.
        /// </summary>
        readonly string[] _folders = { Global.savedGameError, Global.savedGameFolder, Global.mapsFolder, Global.savedGameConfig, Global.savedGameTempDropBoxFolder, Global.errorLogFile };

        public GlobalTests()
        {
            EngineLoop.Reset();
            Directory.CreateDirectory(_dir);
            Global.savedGameError = _dir + "SavedGamesError/";
            Global.savedGameFolder = _dir + "SavedGames/";
            Global.mapsFolder = _dir + "Maps/";
            Global.savedGameConfig = _dir + "Config.dat";
            Global.savedGameTempDropBoxFolder = _dir + "TempDropBox/";
            Global.errorLogFile = _dir + "ErrorLog.txt";
            Global.civilizations.Clear();
            Global.ClearVariables();
        }

        public void Dispose()
        {
            Global.savedGameError = _folders[0];
            Global.savedGameFolder = _folders[1];
            Global.mapsFolder = _folders[2];
            Global.savedGameConfig = _folders[3];
            Global.savedGameTempDropBoxFolder = _folders[4];
            Global.errorLogFile = _folders[5];
            Global.civilizations.Clear();
            Global.mainMenu = null;
            Global.ClearVariables();
            // Scene-load handling changes the orientation and autorotation, so both are set back
            // to one known state.
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = true;
            EngineLoop.Reset();
        }

        [Fact]
        public void MainMenuStartLoadsSettingsSavesAndCivilisationsAndHooksSceneLoading()
        {
            // A config setting NbTrees to 42, plus one save whose first line is its name.
            File.WriteAllText(Global.savedGameConfig, "<Config Version=\"0.97\"><NbTrees>42</NbTrees></Config>");
            Directory.CreateDirectory(Global.savedGameFolder);
            File.WriteAllText(Global.savedGameFolder + "a.myciv", "My game\n");
            // A leftover null player, which the menu start is expected to clear.
            Global.players.Add(null);

            UIMainMenu menu = new GameObject("MainMenu").AddComponent<UIMainMenu>();
            // One frame runs the menu's start.
            EngineLoop.Run(1);
            try
            {
                // Loading MainMenu turns the screen to portrait, which shows the start hooked the
                // scene handler.
                SceneManager.LoadScene("MainMenu");
                Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
            }
            finally
            {
                SceneManager.sceneLoaded -= Global.SceneManager_sceneLoaded;
            }

            Assert.Same(menu, Global.mainMenu);
            Assert.Empty(Global.players);
            Assert.Equal(42, Global.worldParam.nbTrees);
            Assert.Equal("My game", Assert.Single(Global.savedGames).name);
            Assert.Equal(Enum.GetValues(typeof(CivilizationEnum)).Length, Global.civilizations.Count);
        }

        [Fact]
        public void ASecondMainMenuStartListsEachCivilisationOnce()
        {
            // A menu is started twice, with the handler unhooked each time; the civilisation list
            // must not double.
            for (int i = 0; i < 2; i++)
            {
                new GameObject("MainMenu").AddComponent<UIMainMenu>();
                EngineLoop.Run(1);
                SceneManager.sceneLoaded -= Global.SceneManager_sceneLoaded;
            }

            Assert.Equal(Enum.GetValues(typeof(CivilizationEnum)).Length, Global.civilizations.Count);
        }

        [Fact]
        public void SettingsRoundTripThroughConfigDat()
        {
            HexWorldParam p = Global.worldParam;
            // Each setting gets a non-default value. The player name holds &, < and >, so the
            // config writer and reader must escape and unescape them.
            p.nbTrees = 7; p.nbBillBoards = 8; p.isResourceAnimated = true; p.beachResolution = 0.25f;
            p.bumpMapping = true; p.waterAnimated = true; p.shadow = true; p.showEnemyActions = true;
            p.language = "French"; p.fogOfWar = HexWorldParam.FogOfWarEnum.Advanced; p.musicVolume = 0.5f;
            p.soundVolume = 0.75f; p.oneClickUnitMovement = true; p.playerName = "A & <B>"; p.antiAliasing = 2;
            Global.SaveGameConfig();
            // ClearVariables between the save and the load resets worldParam, so every value
            // checked comes from Config.dat.
            Global.ClearVariables();

            Global.LoadGameConfig();

            p = Global.worldParam;
            Assert.Equal(new object[] { 7, 8, true, 0.25f, true, true, true, true, "French", HexWorldParam.FogOfWarEnum.Advanced, 0.5f, 0.75f, true, "A & <B>", 2 },
                new object[] { p.nbTrees, p.nbBillBoards, p.isResourceAnimated, p.beachResolution, p.bumpMapping, p.waterAnimated, p.shadow, p.showEnemyActions, p.language, p.fogOfWar, p.musicVolume, p.soundVolume, p.oneClickUnitMovement, p.playerName, p.antiAliasing });
            // Loading also creates the maps folder and the temp folder.
            Assert.True(Directory.Exists(Global.mapsFolder));
            Assert.True(Directory.Exists(Global.savedGameTempDropBoxFolder));
        }

        [Fact]
        public void MissingOrMalformedConfigIsRewrittenAndANewerVersionIsLeftAlone()
        {
            Global.worldParam.nbTrees = 9;
            // With no Config.dat present, loading writes one that holds the current settings.
            Global.LoadGameConfig();
            Assert.Contains("<NbTrees>9</NbTrees>", File.ReadAllText(Global.savedGameConfig));

            File.WriteAllText(Global.savedGameConfig, "<Config Version=\"0.9\"><NbTrees>x</NbTrees>");
            // An older version with a bad value and no closing tag is replaced by a file under the
            // current version. Any leading BOM is trimmed before comparing.
            Global.LoadGameConfig();
            Assert.StartsWith("<Config Version=\"" + Global.version + "\">", File.ReadAllText(Global.savedGameConfig).TrimStart('\uFEFF'));

            string newer = "<Config Version=\"1.1\"><NbTrees>5</NbTrees></Config>";
            File.WriteAllText(Global.savedGameConfig, newer);
            // A file from a newer version is neither rewritten nor read, so NbTrees stays 9, not
            // 5.
            Global.LoadGameConfig();
            Assert.Equal(newer, File.ReadAllText(Global.savedGameConfig));
            Assert.Equal(9, Global.worldParam.nbTrees);
        }

        [Fact]
        public void SavedGamesListAutosavesFirstAndFoldersAreMade()
        {
            // The first load on an empty folder creates the save and crash folders and lists
            // nothing.
            Global.LoadSavedGamesInfo();
            Assert.True(Directory.Exists(Global.savedGameFolder));
            Assert.True(Directory.Exists(Global.savedGameError));
            Assert.Empty(Global.savedGames);

            File.WriteAllText(Global.savedGameFolder + "a.myciv", "First game\nrest");
            File.WriteAllText(Global.savedGameFolder + "b.myciv", "Autosave Ann Turn 3\n");
            File.WriteAllText(Global.savedGameFolder + "c.txt", "Not a save\n");
            File.WriteAllText(Global.savedGameFolder + "empty.myciv", "");
            // Only .myciv files with content are listed, each named by its first line. Autosaves
            // come first, so b comes before a.
            Global.LoadSavedGamesInfo();

            Assert.Equal(new[] { "Autosave Ann Turn 3", "First game" }, Global.savedGames.ConvertAll(s => s.name));
            Assert.Equal(Global.savedGameFolder + "a.myciv", Global.savedGames[1].file);
            Assert.All(Global.savedGames, s => Assert.Equal(FilePlaceEnum.Local, s.filePlace));
        }

        [Fact]
        public void WriteLogAppendsLinesAndNeverThrows()
        {
            Global.WriteLog("one");
            Global.WriteLog("two");
            Assert.Equal(new[] { "one", "two" }, File.ReadAllLines(Global.errorLogFile));

            Global.errorLogFile = _dir + "missing/ErrorLog.txt";
            // Writing into a folder that does not exist must not throw; reaching the end of the
            // test is the check.
            Global.WriteLog("three");
        }

        [Fact]
        public void TranslationsLoadOnceAndAnswerEveryKeyInTheSettingsLanguage()
        {
            var list = Global.translations;
            Global.ClearVariables();
            // Getting the same list object back after ClearVariables shows the translations are
            // kept, not reloaded.
            Assert.Same(list, Global.translations);

            TranslationManager tm = new GameObject("T").AddComponent<TranslationManager>();
            string[] keys = { "Most Powerful", "Biggest", "Wider", "Most Intelligent", "Please, enter your name :", "AI is playing, please wait ...", "PlayerEliminated" };
            foreach (string language in new[] { "English", "French" })
            {
                Global.worldParam.language = language;
                // Every key must give a non-empty string in both languages.
                Assert.All(keys, k => Assert.False(string.IsNullOrEmpty(tm.GetTranslation(k))));
            }
            Assert.Equal("Les plus grands", tm.GetTranslation("Biggest"));
            Global.worldParam.language = "English";
            // The AI-playing text starts right after the player name, which the caller puts in
            // front. PlayerEliminated takes the name as {0}.
            Assert.Equal("Ann is playing, please wait ...", "Ann" + tm.GetTranslation("AI is playing, please wait ..."));
            Assert.Equal("Ann has been eliminated!", string.Format(tm.GetTranslation("PlayerEliminated"), "Ann"));
        }

        [Fact]
        public void EveryCivilisationGetsItsCitiesAndLeader()
        {
            Global.LoadCitiesName();

            var races = Global.civilizations.ConvertAll(c => c.race);
            races.Sort();
            // Comparing the sorted races with the enum names shows that each civilisation appears
            // exactly once.
            Assert.Equal(Enum.GetNames(typeof(CivilizationEnum)), races.ConvertAll(r => r.ToString()));
            // Each civilisation is named after its race, has a leader, and has at least three city
            // names, none of them empty.
            Assert.All(Global.civilizations, c =>
            {
                Assert.Equal(c.race.ToString(), c.name);
                Assert.NotEmpty(c.leaderName);
                Assert.True(c.cities.Count >= 3);
                Assert.All(c.cities, n => Assert.NotEmpty(n));
            });
        }

        [Fact]
        public void CivilisationWithoutLeaderKeepsItsDefaultLeaderName()
        {
            // Leaders.xml in the output's Resources folder is replaced by a file naming only a
            // Roman leader. The original is written back in finally, even if loading throws.
            string leaders = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Leaders.xml");
            string shipped = File.ReadAllText(leaders);
            try
            {
                File.WriteAllText(leaders, "<ArrayOfLeader><Leader><name>Ann</name><race>Roman</race></Leader></ArrayOfLeader>");
                File.SetLastWriteTimeUtc(leaders, DateTime.UtcNow.AddMinutes(1));
                Global.LoadCitiesName();
            }
            finally
            {
                File.WriteAllText(leaders, shipped);
            }

            Assert.Equal("Ann", Global.civilizations.Find(c => c.race == CivilizationEnum.Roman).leaderName);
            // Greek has no entry, so its leader name stays null.
            Assert.Null(Global.civilizations.Find(c => c.race == CivilizationEnum.Greek).leaderName);
        }

        [Fact]
        public void ClearVariablesRestoresEveryFieldAndTheNineAbilities()
        {
            // Puts a non-default value in each field checked below. The components sit on an
            // inactive object, so none of them starts.
            Global.currentCityId = Global.currentMapId = Global.currentUnitId = 5;
            Global.turnNumber = 9;
            Global.uniqueBuildings.Add(null);
            Global.savedGameToLoad = "x";
            Global.savedGameSelected = new SaveGameInfo("f", "n");
            Global.gameState = Global.GameStateEnum.Battle;
            Global.worldParam.nbTrees = 3;
            GameObject off = new GameObject("Off");
            off.SetActive(false);
            HexWorld.instance = off.AddComponent<HexWorld>();
            DalreLor.Shared.Camera.CameraHelper.instance = off.AddComponent<DalreLor.Shared.Camera.CameraHelper>();
            GameData.instance = off.AddComponent<GameData>();
            Global.civilizationPoints = 1;
            Global.playerColor = Color.red;
            Global.gameCrashed = true;
            Global.customMapSelected = "m";
            Global.abilities[0].value = 2;

            Global.ClearVariables();

            // The expected values pair up in order with the fields below: ids 0, turn 1, no unique
            // buildings, an empty save name, no selected save, state Nothing, nbTrees 0, no
            // instances, 6 civilisation points, green, not crashed, no custom map and no party.
            Assert.Equal(new object[] { 0, 0, 0, 1, 0, "", null, Global.GameStateEnum.Nothing, 0, null, null, null, 6, Color.green, false, null, null },
                new object[] { Global.currentCityId, Global.currentMapId, Global.currentUnitId, Global.turnNumber, Global.uniqueBuildings.Count, Global.savedGameToLoad, Global.savedGameSelected, Global.gameState, Global.worldParam.nbTrees,
                    HexWorld.instance, DalreLor.Shared.Camera.CameraHelper.instance, GameData.instance, Global.civilizationPoints, Global.playerColor, Global.gameCrashed, Global.customMapSelected, Global.party });
            // Nine abilities of distinct kinds, each back at 0.
            Assert.Equal(9, Global.abilities.ConvertAll(a => a.ability).Distinct().Count());
            Assert.All(Global.abilities, a => Assert.Equal(0, a.value));
        }

        [Fact]
        public void OrientationFollowsTheSceneAndAdsIdThePlatform()
        {
            SceneManager.sceneLoaded += Global.SceneManager_sceneLoaded;
            try
            {
                // World switches to landscape and allows only landscape rotations, while MainMenu
                // switches to portrait and allows only portrait ones.
                SceneManager.LoadScene("World");
                Assert.Equal(new object[] { ScreenOrientation.Landscape, true, true, false, false },
                    new object[] { Screen.orientation, Screen.autorotateToLandscapeLeft, Screen.autorotateToLandscapeRight, Screen.autorotateToPortrait, Screen.autorotateToPortraitUpsideDown });
                SceneManager.LoadScene("MainMenu");
                Assert.Equal(new object[] { ScreenOrientation.Portrait, false, false, true, true },
                    new object[] { Screen.orientation, Screen.autorotateToLandscapeLeft, Screen.autorotateToLandscapeRight, Screen.autorotateToPortrait, Screen.autorotateToPortraitUpsideDown });
            }
            finally
            {
                SceneManager.sceneLoaded -= Global.SceneManager_sceneLoaded;
            }

            // On LinuxPlayer, the platform these tests run with, the Android ads id is expected,
            // and iPhone gets the iOS id.
            Assert.Equal(Global.unityAdsAndroidGameId, Global.GetUnityAdsGameId());
            try
            {
                Application.platform = RuntimePlatform.IPhonePlayer;
                Assert.Equal(Global.unityAdsIOSGameId, Global.GetUnityAdsGameId());
                Application.platform = RuntimePlatform.Android;
                Assert.Equal(Global.unityAdsAndroidGameId, Global.GetUnityAdsGameId());
            }
            finally
            {
                // LinuxPlayer is restored because other tests expect it, such as the platform
                // field in the error report.
                Application.platform = RuntimePlatform.LinuxPlayer;
            }
        }
    }
}
