// The world scene on a saved game, as the menu starts it: the save chosen is loaded by HexWorld's
// start (its islands generated again from their seeds, its players, cities and units restored).
// FILE not there yet: a new game starts and is saved to FILE right after its start, as the autosave.
using System;
using System.IO;
using System.Linq;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

static class WorldLoadScene
{
    public static int Run(string[] args)
    {
        if (args.Length < 2)
            return 2;
        string file = Path.GetFullPath(args[1]);
        bool load = File.Exists(file);
        WorldScene.savedGame = load ? file : string.Empty;
        int result = WorldScene.Run(new[] { "world", args.Length > 2 ? args[2] : "0" });
        if (result != 0)
            return result;
        HexWorld world = HexWorld.instance;
        if (world == null) // the game ended (the user eliminated): QuitGame has cleared the world
            return 0;
        if (!load)
            world.SaveGame(file, string.Format(Global.autoSavePattern, DateTime.Now.ToString("yyyy-MM-dd"), Global.turnNumber), FilePlaceEnum.Local);
        Console.WriteLine((load ? "loaded " : "saved ") + file + ": " + File.ReadLines(file).First());
        Console.WriteLine("turn " + Global.turnNumber);
        foreach (HexMap map in world.maps)
            Console.WriteLine("island " + map.id + " at " + map.hexOffset + ": " + string.Join(", ", map.lstHexes.GroupBy(h => h.biome).OrderBy(g => g.Key).Select(g => g.Key + " " + g.Count())));
        foreach (Player p in Global.players)
            Console.WriteLine(p.name + ": gold " + p.gold + ", " + p.technologies.Count + " technologies, cities " + string.Join(", ", p.cities.Select(c => c.name + " at " + c.position + " size " + c.size))
                + "; units " + string.Join(", ", p.units.Select(u => u.type.name + " at " + u.position + " " + u.currentAction)));
        return 0;
    }
}
