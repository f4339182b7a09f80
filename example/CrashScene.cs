// The crash scene: the world scene's new game, then play crashes (the world's notifications
// coroutine meets a notification left null, and the engine logs the exception); the box asking
// whether to send the error log is answered Yes or No. http_proxy points the game's web requests
// at the error-log API stand-in (stubs/ErrorLogApi).
using System;
using System.IO;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;

static class CrashScene
{
    public static int Run(string[] args)
    {
        if (args.Length < 2 || (args[1] != "yes" && args[1] != "no"))
        {
            Console.Error.WriteLine("usage: Example.exe crash yes|no");
            return 2;
        }
        int started = WorldScene.Run(new[] { "world", "0" });
        if (started != 0)
            return started;
        HexWorld world = HexWorld.instance;
        Global.userPlayer.notifications.Add(null);
        world.StartCoroutine(world.ShowPlayerNotifications());
        Console.WriteLine("crashed: " + world.bGameCrashed + "; box: " + world.inputBoxHelper.txtMessage.text + " -> " + args[1]);
        (args[1] == "yes" ? world.inputBoxHelper.btnYes : world.inputBoxHelper.btnNo).onClick.Invoke();
        Console.WriteLine("crashed games saved: " + string.Join(", ", Directory.GetFiles(Global.savedGameError)));
        return 0;
    }
}
