/*
 * Keeps the game's process-wide state in static fields (players, turn and id counters, UI state,
 * civilizations, network objects) together with the routines that reset, load and persist it.
 * ClearVariables puts the per-game fields back to their starting values and makes sure
 * translations are loaded. LoadGameConfig reads the settings XML into worldParam, and when the
 * file is missing or unreadable it rewrites it from the current values; SaveGameConfig writes the
 * same element layout. LoadSavedGamesInfo and LoadCitiesName fill the saved-game and civilization
 * lists from disk and Unity resources. The server and error-log routines hook network events, post
 * errorLog and then save a crashed game.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System;
using UnityEngine.SceneManagement;
using System.Net;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Utils;
using DalreLor.Shared.Game;
using DalreLor.Shared.UI;
using DalreLor.Shared.Net;
using DalreLor.Shared.Camera;
using System.Globalization;


namespace DalreLor.MyCiv
{
	public static class Global
	{
        //for migration
        public static float saveGameVersion = 0.34f;
        /// <summary>
        /// Written as the Version attribute of the config file. LoadGameConfig parses it as a float
        /// and applies settings only when it is at most 1.0, so "0.97" passes.
        /// </summary>
        public static string version = "0.97";
        public static string mapVersion = "1.0";

        //Folders
        public static string savedGameError = Application.persistentDataPath + "/SavedGamesError/";
        /// <summary>
        /// Each path is built once, when the class is first used, from
        /// Application.persistentDataPath. The folder paths end in a slash so file names can be
        /// appended directly.
        /// </summary>
        public static string savedGameFolder = Application.persistentDataPath + "/SavedGames/";
        public static string mapsFolder = Application.persistentDataPath + "/Maps/";
        public static string savedGameConfig = Application.persistentDataPath + "/Config.dat";
        public static string savedGameTempDropBoxFolder = Application.persistentDataPath + "/TempDropBox/";
        public static string errorLogFile = Application.persistentDataPath + "/ErrorLog.txt";

        //Params
        public static HexWorldParam worldParam;
        /// <summary>
        /// ClearVariables empties this list in place rather than replacing it, so any reference
        /// held elsewhere sees it emptied.
        /// </summary>
        public static List<Player> players = new List<Player>();
        public static Player userPlayer;
        public static GameStateEnum gameState = GameStateEnum.Nothing;
        /// <summary>
        /// Starts at 1, and ClearVariables sets it back to 1.
        /// </summary>
        public static int turnNumber = 1;
        public static List<BuildingType> uniqueBuildings = new List<BuildingType>();

        public static readonly string projectId = "00000000-0000-0000-0000-000000000000";
        public static readonly string unityAdsKey = "YOUR_UNITY_ADS_KEY";
        public static readonly string unityAdsAndroidGameId = "YOUR_ANDROID_GAME_ID";
        public static readonly string unityAdsIOSGameId = "YOUR_IOS_GAME_ID";
        public static readonly string unityAdsPlacementFull = "video";
        public static readonly string unityAdsPlacementReward = "rewardedVideo";

        public static string savedGameToLoad = string.Empty;
        public static SaveGameInfo savedGameSelected = null;
        public static List<SaveGameInfo> savedGames = new List<SaveGameInfo>();
		/// <summary>
		/// ClearVariables resets these three id counters to 0.
		/// </summary>
		public static int currentMapId = 0;
		public static int currentCityId = 0;
		public static int currentUnitId = 0;
		public static int unitLayer = 9;

        public static bool isDebug = false;
		public static int constructionCostRatio = 4;
        /// <summary>
        /// Takes two format arguments. LoadSavedGamesInfo moves files whose first line starts with
        /// "Autosave" to the front of the list.
        /// </summary>
        public static string autoSavePattern = "Autosave {0} Turn {1}";
        public static List<CivilizationAbility> abilities;
        public static Color playerColor = Color.green;
        /// <summary>
        /// Eight colours.
        /// </summary>
        public static List<Color> playerColors = new List<Color>() { Color.green, Color.cyan, Color.magenta, Color.yellow, Color.blue, new Color(0.5f, 0.5f, 0.5f), Color.white, new Color(1.0f, 0.5f, 0) };
        /// <summary>
        /// ClearVariables restores this default of 6.
        /// </summary>
        public static int civilizationPoints = 6;
        public static string mainMenuScene = "MainMenu";

        public static string myCivApiKey = "YOUR_API_KEY";
        public static ErrorLogAPI errorLog;
        public static bool gameCrashed = false;
        public static List<Civilization> civilizations = new List<Civilization>();
        public static Civilization civSelected = null;
        public static string customMapSelected = null;
        /// <summary>
        /// Read once at class initialization. MyCivServer_ServerStarted passes it, along with the
        /// player name, when it starts the local client.
        /// </summary>
        public static string deviceId = SystemInfo.deviceUniqueIdentifier;
        public static NetGameLocationEnum netGameLocation = NetGameLocationEnum.Standalone;

        //For server side
        public static object lockObject = new object();
        public static MyCivServer myCivServer;
        public static MyCivClient myCivClient;
        public static PartyMode partyMode = PartyMode.Created;
        public static Party party = null;
        public static UIMainMenu mainMenu = null;

        /// <summary>
        /// Filled lazily by LoadTranslations. ClearVariables never sets it back to null, so the
        /// resource is deserialized at most once per process unless something else clears it.
        /// </summary>
        public static List<Key> translations;


        public enum GameStateEnum { Nothing, World, UnitSelected, InCity, Battle, Advertisement, Settings, Diplomacy, InputBox, Trade };

		/// <summary>
		/// Resets per-game statics so state from a previous game does not carry over.
		/// civilizations, savedGames, isDebug and the network fields other than party are left as
		/// they are.
		/// </summary>
		public static void ClearVariables()
		{
            players.Clear();
            currentCityId = 0;
			currentMapId = 0;
            currentUnitId = 0;
            turnNumber = 1;
            uniqueBuildings.Clear();
			userPlayer = null;
            savedGameToLoad = string.Empty;
            savedGameSelected = null;
            gameState = GameStateEnum.Nothing;
            // A fresh HexWorldParam discards any settings LoadGameConfig applied earlier, so
            // LoadGameConfig has to run after this to restore them. worldParam must be set before
            // LoadGameConfig or SaveGameConfig runs, since both use its fields.
            worldParam = new HexWorldParam();
            // Until new instances are assigned, code that reads these singleton references sees
            // null.
            HexWorld.instance = null;
            CameraHelper.instance = null;
            GameData.instance = null;
            civilizationPoints = 6;
            playerColor = Color.green;
            gameCrashed = false;
            customMapSelected = null;
            // One entry per ability, each starting at value 0.
            abilities = new List<CivilizationAbility>() 
            {
                new CivilizationAbility() {ability = CivilizationAbilityEnum.Merchant, value = 0},
                new CivilizationAbility() {ability = CivilizationAbilityEnum.LandedElite, value = 0},
                new CivilizationAbility() {ability = CivilizationAbilityEnum.Worker, value = 0},
                new CivilizationAbility() {ability = CivilizationAbilityEnum.WarriorCode, value = 0},
                new CivilizationAbility() {ability = CivilizationAbilityEnum.MilitaryTradition, value = 0},
                new CivilizationAbility() {ability = CivilizationAbilityEnum.FreeThought, value = 0},
                new CivilizationAbility() {ability = CivilizationAbilityEnum.MaritimInfra, value = 0},
                new CivilizationAbility() {ability = CivilizationAbilityEnum.MerchantNavy, value = 0},
                new CivilizationAbility() {ability = CivilizationAbilityEnum.CulturalCenters, value = 0}
            };
            LoadTranslations();
            party = null;
        }

        #region Loading and saving data

        /// <summary>
        /// Deserializes the text of the "Translations/MyCiv" resource into a List&lt;Key&gt;. Once
        /// translations is set, later calls do nothing.
        /// </summary>
        public static void LoadTranslations()
        {
            if (translations == null)
            {
                translations = Utils.Deserialize<List<Key>>(Resources.Load("Translations/MyCiv").ToString());
            }
        }

        /// <summary>
        /// iOS gets the iOS id. Every other platform, including the editor, falls back to the
        /// Android id.
        /// </summary>
        public static string GetUnityAdsGameId()
        {
            if (Application.platform == RuntimePlatform.Android)
                return unityAdsAndroidGameId;
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                return unityAdsIOSGameId;
            else
                return unityAdsAndroidGameId;
        }

        public static void LoadGameConfig()
        {
            if (File.Exists(savedGameConfig))
            {
                StreamReader srConfig = new StreamReader(savedGameConfig, System.Text.Encoding.UTF8);
                string strContent = srConfig.ReadToEnd();
                // The whole file is read and the reader closed before parsing, so a parse failure
                // leaves no file handle open when SaveGameConfig rewrites the same path.
                srConfig.Close();

                try
                {
                    XmlDocument docXML = new XmlDocument();
                    docXML.LoadXml(strContent);

                    // A missing Version attribute throws here, and the catch below handles it like
                    // any other parse error.
                    string strVersion = docXML.DocumentElement.Attributes["Version"].Value;
                    float fVersion = Convert.ToSingle(strVersion, CultureInfo.InvariantCulture);
                    // For example, "0.97" parses to 0.97f and is loaded. A version above 1.0 is
                    // neither loaded nor rewritten, so the current worldParam values stay in
                    // effect.
                    if (fVersion <= 1.0f)
                        LoadGameConfig10(docXML);
                }
                catch (Exception)
                {
                    // Any failure (bad XML, a missing attribute, a bad value inside
                    // LoadGameConfig10) overwrites the file with the current worldParam values.
                    // Elements already read before the failing one stay applied.
                    SaveGameConfig();
                }
            }
            else
                SaveGameConfig();

            // Runs on every call, whether or not the config loaded.
            if (!Directory.Exists(Global.savedGameTempDropBoxFolder))
                Directory.CreateDirectory(Global.savedGameTempDropBoxFolder);

            if(!Directory.Exists(Global.mapsFolder))
                Directory.CreateDirectory(Global.mapsFolder);
        }

        /// <summary>
        /// Each child element sets one worldParam field, chosen by its element name. Unknown names
        /// are ignored, and absent elements leave their field unchanged.
        /// </summary>
        private static void LoadGameConfig10(XmlDocument docXML)
        {
            foreach (XmlNode node in docXML.DocumentElement.ChildNodes)
            {
                switch (node.Name)
                {
                    case "NbTrees":
                        worldParam.nbTrees = Convert.ToInt32(node.InnerText);
                        break;
                    case "NbBillboards":
                        worldParam.nbBillBoards = Convert.ToInt32(node.InnerText);
                        break;
                    case "IsResourceAnimated":
                        // Convert.ToBoolean accepts the "True"/"False" text that SaveGameConfig
                        // produces when it concatenates a bool.
                        worldParam.isResourceAnimated = Convert.ToBoolean(node.InnerText);
                        break;
                    case "BeachResolution":
                        // Floats are parsed with the invariant culture to match SaveGameConfig.
                        // For example, "0.5" is then not misread in a culture that uses a comma as
                        // the decimal separator.
                        worldParam.beachResolution = Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture);
                        break;
                    case "BumpMapping":
                        worldParam.bumpMapping = Convert.ToBoolean(node.InnerText);
                        break;
                    case "WaterAnimated":
                        worldParam.waterAnimated = Convert.ToBoolean(node.InnerText);
                        break;
                    case "Shadow":
                        worldParam.shadow = Convert.ToBoolean(node.InnerText);
                        break;
                    case "ShowEnemyMove":
                        worldParam.showEnemyActions = Convert.ToBoolean(node.InnerText);
                        break;
                    case "Language":
                        worldParam.language = node.InnerText;
                        break;
                    case "FogOfWar":
                        // Stored as the enum's integer value by SaveGameConfig and cast back here.
                        worldParam.fogOfWar = (HexWorldParam.FogOfWarEnum)Convert.ToInt32(node.InnerText);
                        break;
                    case "MusicVolume":
                        worldParam.musicVolume = Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture);
                        break;
                    case "SoundVolume":
                        worldParam.soundVolume = Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture);
                        break;
                    case "OneClickUnitMovement":
                        worldParam.oneClickUnitMovement = Convert.ToBoolean(node.InnerText);
                        break;
                    case "PlayerName":
                        worldParam.playerName = node.InnerText;
                        break;
                    case "AntiAliasing":
                        worldParam.antiAliasing = Convert.ToInt32(node.InnerText);
                        break;
                }
            }
        }

        /// <summary>
        /// Overwrites the file (append is false), using the element names that LoadGameConfig10
        /// reads back.
        /// </summary>
        public static void SaveGameConfig()
        {
            StreamWriter srConfig = new StreamWriter(savedGameConfig, false, System.Text.Encoding.UTF8);
            srConfig.WriteLine("<Config Version=\"" + version + "\">");
            srConfig.WriteLine("<NbTrees>" + worldParam.nbTrees + "</NbTrees>");
            srConfig.WriteLine("<NbBillboards>" + worldParam.nbBillBoards + "</NbBillboards>");
            srConfig.WriteLine("<IsResourceAnimated>" + worldParam.isResourceAnimated + "</IsResourceAnimated>");
            srConfig.WriteLine("<BeachResolution>" + worldParam.beachResolution.ToString(CultureInfo.InvariantCulture) + "</BeachResolution>");
            srConfig.WriteLine("<BumpMapping>" + worldParam.bumpMapping + "</BumpMapping>");
            srConfig.WriteLine("<WaterAnimated>" + worldParam.waterAnimated + "</WaterAnimated>");
            srConfig.WriteLine("<Shadow>" + worldParam.shadow + "</Shadow>");
            srConfig.WriteLine("<ShowEnemyMove>" + worldParam.showEnemyActions + "</ShowEnemyMove>");
            srConfig.WriteLine("<Language>" + worldParam.language + "</Language>");
            srConfig.WriteLine("<FogOfWar>" + (int)worldParam.fogOfWar + "</FogOfWar>");
            srConfig.WriteLine("<MusicVolume>" + worldParam.musicVolume.ToString(CultureInfo.InvariantCulture) + "</MusicVolume>");
            srConfig.WriteLine("<SoundVolume>" + worldParam.soundVolume.ToString(CultureInfo.InvariantCulture) + "</SoundVolume>");
            srConfig.WriteLine("<OneClickUnitMovement>" + worldParam.oneClickUnitMovement.ToString() + "</OneClickUnitMovement>");
            // CDATA keeps characters such as < and & in the name from being parsed as markup. On
            // load, InnerText returns the text without the wrapper.
            srConfig.WriteLine("<PlayerName><![CDATA[" + worldParam.playerName + "]]></PlayerName>");
            srConfig.WriteLine("<AntiAliasing>" + worldParam.antiAliasing + "</AntiAliasing>");
            srConfig.WriteLine("</Config>");
            srConfig.Close();
        }

        /// <summary>
        /// Appends one line in UTF-8. Any exception while opening or writing is caught and
        /// discarded, so the caller never sees it.
        /// </summary>
        public static void WriteLog(string message)
        {
            try
            {
                StreamWriter sw = new StreamWriter(errorLogFile, true, System.Text.Encoding.UTF8);
                sw.WriteLine(message);
                sw.Close();
            }
            catch(Exception)
            {

            }
        }

		/// <summary>
		/// Rebuilds savedGames from the *.myciv files. Only each file's first line is read, and it
		/// is passed to SaveGameInfo with the path. If the folder does not exist, it is created and
		/// the list is left unchanged.
		/// </summary>
		public static void LoadSavedGamesInfo()
		{
			if (Directory.Exists (savedGameFolder)) 
			{
				string[] files = Directory.GetFiles(savedGameFolder, "*.myciv");
                savedGames.Clear();
				for(int i = 0; i < files.Length; i++)
				{
					StreamReader sr = new StreamReader(files[i], System.Text.Encoding.UTF8);
					string strLine = sr.ReadLine();
					sr.Close();
					// An empty file yields null here and is skipped.
					if (strLine == null)
						continue;

					SaveGameInfo infos = new SaveGameInfo (files [i], strLine);
                    infos.filePlace = FilePlaceEnum.Local;
					// Autosaves are inserted at index 0, so they come before manual saves, and
					// later-enumerated autosaves come first. Example: files A (autosave), B
					// (manual), C (autosave) give the order C, A, B.
					if (strLine.StartsWith ("Autosave")) 
					{
						savedGames.Insert (0, infos);
					} 
					else
						savedGames.Add (infos);
				}
			} 
			else
				Directory.CreateDirectory (savedGameFolder);

            if (!Directory.Exists (savedGameError))
                Directory.CreateDirectory(savedGameError);
        }
        #endregion "Loading and saving data"

        /// <summary>
        /// Matches the SceneManager.sceneLoaded signature. The main-menu scene is locked to
        /// portrait (upright or upside-down), and every other scene to landscape.
        /// </summary>
        public static void SceneManager_sceneLoaded(Scene scene, LoadSceneMode load)
        {
            if (scene.name == mainMenuScene)
            {
                Screen.autorotateToLandscapeRight = false;
                Screen.autorotateToLandscapeLeft = false;
                Screen.autorotateToPortrait = true;
                Screen.autorotateToPortraitUpsideDown = true;
                Screen.orientation = ScreenOrientation.Portrait;
            }
            else
            {
                Screen.autorotateToLandscapeRight = true;
                Screen.autorotateToLandscapeLeft = true;
                Screen.autorotateToPortrait = false;
                Screen.autorotateToPortraitUpsideDown = false;
                Screen.orientation = ScreenOrientation.Landscape;
            }
        }

        #region Server Functions

        /// <summary>
        /// Takes the MyCivServer singleton, calls ResetEvents, then attaches the start and stop
        /// handlers.
        /// </summary>
        public static void InitMyCivServer()
        {
            myCivServer = MyCivServer.Instance;
            myCivServer.ResetEvents();
            myCivServer.ServerStarted += MyCivServer_ServerStarted;
            myCivServer.ServerStopped += MyCivServer_ServerStopped;
        }

        static void MyCivServer_ServerStopped()
        {
            
        }

        /// <summary>
        /// Does nothing when mainMenu is null. Otherwise the work is queued on
        /// UnityMainThreadDispatcher so the UI changes and client start run on Unity's main thread
        /// rather than on the thread that raised the event.
        /// </summary>
        static void MyCivServer_ServerStarted()
        {
            if(mainMenu != null)
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    mainMenu.messageBoxHelper.Hide();
                    mainMenu.panCreateParty.SetActive(true);
                    mainMenu.panCreateJoinParty.SetActive(false);
                    // The local client starts only after the server reports it has started, using
                    // the configured player name and deviceId.
                    myCivClient = new MyCivClient();
                    myCivClient.StartClient(Global.worldParam.playerName, Global.deviceId);
                });
            }
        }
        #endregion "Server Functions"

        #region Error log API

        /// <summary>
        /// Detaches the prompt's yes/no listeners so they do not fire again, then saves the crashed
        /// game if one is flagged, without sending anything.
        /// </summary>
        public static void DontCallMyCivAPI()
        {
            HexWorld.instance.inputBoxHelper.btnYes.onClick.RemoveListener(HexWorld.instance.sendErrorLogConfirmed);
            HexWorld.instance.inputBoxHelper.btnNo.onClick.RemoveListener(HexWorld.instance.sendErrorLogCanceled);

            if(HexWorld.instance.bGameCrashed)
            {
                HexWorld.instance.SaveCrashedGame();
            }
        }

        /// <summary>
        /// Detaches the same listeners as DontCallMyCivAPI, then sends errorLog as a JSON POST with
        /// myCivApiKey in the Authorization header. The call is synchronous, so the calling thread
        /// blocks until it finishes or times out.
        /// </summary>
        public static void CallMyCivAPIErrorLog()
        {
            HexWorld.instance.inputBoxHelper.btnYes.onClick.RemoveListener(HexWorld.instance.sendErrorLogConfirmed);
            HexWorld.instance.inputBoxHelper.btnNo.onClick.RemoveListener(HexWorld.instance.sendErrorLogCanceled);

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create("http://errorlog.example/Error");
            // Both timeouts are 15 s; a failure while sending the request body or reading the
            // response is logged.
            request.Timeout = 15000;
            request.Headers.Add("Authorization", Global.myCivApiKey);
            request.ContentType = "application/json";
            request.Method = "POST";
            request.KeepAlive = false;
            request.ReadWriteTimeout = 15000;
            string json = JsonUtility.ToJson(Global.errorLog);

            try
            {
                using (Stream s = request.GetRequestStream())
                {
                    using (StreamWriter stream = new StreamWriter(s, System.Text.Encoding.UTF8))
                    {
                        stream.Write(json);
                    }
                }
                // The response body is not read. The response is closed so the connection is
                // released.
                WebResponse response = request.GetResponse();
                response.Close();
            }
            catch(Exception ex)
            {
                Debug.Log("Api Error : " + ex.Message);
            }
            request = null;

            // Runs whether or not the POST succeeded.
            if(HexWorld.instance.bGameCrashed)
            {
                HexWorld.instance.SaveCrashedGame();
            }
        }
        #endregion "Error log API"

        /// <summary>
        /// Rebuilds civilizations from the resources under "Civilizations". Each resource's name
        /// must match a CivilizationEnum member, or Enum.Parse throws. Its text supplies the city
        /// names, one per line.
        /// </summary>
        public static void LoadCitiesName()
        {
            UnityEngine.Object[] objects = Resources.LoadAll("Civilizations");
            List<Leader> leaders = Utils.Deserialize<List<Leader>>(Resources.Load("Leaders").ToString());
            // Each main-menu start lists the civilizations anew.
            civilizations.Clear();

            // "\r\n" is listed first so that a Windows line ending splits once instead of leaving
            // an empty entry between "\r" and "\n".
            string[] separators = { "\r\n", "\r", "\n" };
            for (int i = 0; i < objects.Length; i++ )
            {
                Civilization civ = new Civilization()
                {
                    race = (CivilizationEnum)Enum.Parse(typeof(CivilizationEnum), objects[i].name),
                    cities = new List<string>(),
                    abilities = new List<CivilizationAbility>(),
                    uniqueBuildings = new List<BuildingType>(),
                    uniqueUnits = new List<UnitType>(),
                    name = objects[i].name
                };
                // StringSplitOptions.None keeps empty lines. For example, the text "A\nB\n" yields
                // "A", "B" and "".
                civ.cities.AddRange(objects[i].ToString().Split(separators, StringSplitOptions.None));
                Leader leader = leaders.Find(l => l.race == civ.race);
                // When no leader matches the race, leaderName keeps its default.
                if(leader != null)
                {
                    civ.leaderName = leader.name;
                }
                civilizations.Add(civ);
            }
        }
    }
}
