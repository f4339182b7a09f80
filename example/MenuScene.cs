// The main menu scene: UIMainMenu's start prepares Global from UNITY_PERSISTENT_DATA_PATH; prints what it loaded.
// Then the "create a party" click: the LAN party server starts and the menu's client introduces the player.
using System;
using System.Text;
using System.Threading;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

static class MenuScene
{
    public static int Run(string[] args)
    {
        // The fields are set right after AddComponent and before EngineLoop.Run(1), so the menu's
        // start, which runs in that first frame, finds its message box and panels.
        UIMainMenu menu = new GameObject("MainMenu").AddComponent<UIMainMenu>();
        menu.messageBoxHelper = new GameObject("MessageBox").AddComponent<UIMessageBoxHelper>();
        menu.panCreateParty = new GameObject("PanCreateParty");
        // The create-party panel starts hidden and the create/join panel shown, so the line
        // printed once the server is up tells whether the menu switched them.
        menu.panCreateParty.SetActive(false);
        menu.panCreateJoinParty = new GameObject("PanCreateJoinParty");
        EngineLoop.Run(1);

        Console.WriteLine("settings: " + JsonUtility.ToJson(Global.worldParam));
        foreach (SaveGameInfo save in Global.savedGames)
            Console.WriteLine("saved game: " + save.name + " (" + System.IO.Path.GetFileName(save.file) + ", " + save.filePlace + ")");
        Console.WriteLine(Global.civilizations.Count + " civilisations:");
        foreach (Civilization civ in Global.civilizations)
            Console.WriteLine("  " + civ.name + ", led by " + civ.leaderName + ": " + string.Join(", ", civ.cities));
        // A new TranslationManager is made only to look up the "Biggest" key, and its result is
        // printed beside the number of loaded translations.
        Console.WriteLine(Global.translations.Count + " translations; " + new GameObject("T").AddComponent<DalreLor.Shared.Utils.TranslationManager>().GetTranslation("Biggest"));
        Global.WriteLog("main menu loaded");

        // Once the server has started, the menu (on the engine loop) switches its panels and starts its client.
        Global.InitMyCivServer();
        Global.myCivServer.StartServer();
        // Each check sleeps 10 ms so that other threads get time between frames. If myCivClient is
        // still null when RunUntil gives up, the menu never started its client, and the scene
        // exits with 1.
        if (!EngineLoop.RunUntil(() => { Thread.Sleep(10); return Global.myCivClient != null; }, 500))
        {
            Console.Error.WriteLine("the party server did not start");
            return 1;
        }
        Console.WriteLine("party server started: message box shown " + menu.messageBoxHelper.gameObject.activeSelf + ", create party panel shown " + menu.panCreateParty.activeSelf + ", create/join panel shown " + menu.panCreateJoinParty.activeSelf);
        byte[] answer = new byte[100];
        // A 5000 ms receive timeout makes Receive throw instead of blocking forever if the server
        // never answers. Only the bytes received are decoded, and trailing NULs are then trimmed.
        Global.myCivClient.socket.ReceiveTimeout = 5000;
        Console.WriteLine("server's answer to the client's C06: " + Encoding.UTF8.GetString(answer, 0, Global.myCivClient.socket.Receive(answer)).TrimEnd('\0'));
        Global.myCivServer.StopServer();
        Global.myCivClient.socket.Close();
        // Screen.orientation is printed after each scene load, which shows its value once that
        // scene is loaded.
        SceneManager.LoadScene("MainMenu");
        Console.WriteLine("MainMenu: " + Screen.orientation);
        SceneManager.LoadScene("World");
        Console.WriteLine("World: " + Screen.orientation + "; ads game id: " + Global.GetUnityAdsGameId());
        return 0;
    }
}
