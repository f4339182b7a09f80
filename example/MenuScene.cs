// The main menu scene: UIMainMenu's start prepares Global from UNITY_PERSISTENT_DATA_PATH; prints what it loaded.
using System;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

static class MenuScene
{
    public static int Run(string[] args)
    {
        UIMainMenu menu = new GameObject("MainMenu").AddComponent<UIMainMenu>();
        menu.messageBoxHelper = new GameObject("MessageBox").AddComponent<UIMessageBoxHelper>();
        menu.panCreateParty = new GameObject("PanCreateParty");
        menu.panCreateJoinParty = new GameObject("PanCreateJoinParty");
        EngineLoop.Run(1);

        Console.WriteLine("settings: " + JsonUtility.ToJson(Global.worldParam));
        foreach (SaveGameInfo save in Global.savedGames)
            Console.WriteLine("saved game: " + save.name + " (" + System.IO.Path.GetFileName(save.file) + ", " + save.filePlace + ")");
        Console.WriteLine(Global.civilizations.Count + " civilisations:");
        foreach (Civilization civ in Global.civilizations)
            Console.WriteLine("  " + civ.name + ", led by " + civ.leaderName + ": " + string.Join(", ", civ.cities));
        Console.WriteLine(Global.translations.Count + " translations; " + new GameObject("T").AddComponent<DalreLor.Shared.Utils.TranslationManager>().GetTranslation("Biggest"));
        Global.WriteLog("main menu loaded");
        SceneManager.LoadScene("MainMenu");
        Console.WriteLine("MainMenu: " + Screen.orientation);
        SceneManager.LoadScene("World");
        Console.WriteLine("World: " + Screen.orientation + "; ads game id: " + Global.GetUnityAdsGameId());
        return 0;
    }
}
