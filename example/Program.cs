// The host's part: loads one "scene" of the game (the GameObjects and components it would hold,
// with the fields the Inspector would set), then runs the engine loop of the Unity stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using DalreLor.MyCiv;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;
using UnityEngine;

static class Program
{
    /// <summary>
    /// With no argument, scene is the empty string, which falls through to default: the usage text
    /// is printed and the exit code is 2.
    /// </summary>
    static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "";
        switch (scene)
        {
            case "resource":
                // The GameObject constructor adds TestBehaviour, and one frame of the loop runs
                // it.
                new GameObject("TestBehaviour", typeof(TestBehaviour));
                EngineLoop.Run(1);
                return 0;
            case "ui":
                return Ui();
            case "territory":
                // territory without a FILE prints the usage instead.
                return args.Length > 1 ? Territory(args[1]) : Usage();
            case "menu": return MenuScene.Run(args);
            case "server": return ServerScene.Run(args);
            case "island": return IslandScene.Run(args);
            case "world": return WorldScene.Run(args);
            case "world-load": return WorldLoadScene.Run(args);
            case "crash": return CrashScene.Run(args);
            case "panels": return PanelsScene.Run(args);
            default:
                return Usage();
        }
    }

    /// <summary>
    /// Exit code 2 marks wrong arguments, the same code the scenes' own usage checks return.
    /// </summary>
    static int Usage()
    {
        Console.Error.WriteLine("usage: Example.exe resource | ui | territory FILE | menu | server [SECONDS] | world TURNS [SEED] | crash yes|no | panels");
        Console.Error.WriteLine("       Example.exe island SEED ISLANDSEED SIZE SHAPE | island SEED ISLANDSEED TILEFILE | world-load FILE [TURNS]");
        return 2;
    }

    static int Ui()
    {
        // The target sits at (500, 300) and is 100x50; the UI element is 60x20. The fields are set
        // before the frame, and UpdateUIMove is called once more after it, so the printed position
        // is the result of that call.
        RectTransform target = (RectTransform)new GameObject("Target", typeof(RectTransform)).transform;
        target.position = new Vector3(500, 300, 0);
        target.sizeDelta = new Vector2(100, 50);
        GameObject uiToMove = new GameObject("Tooltip", typeof(RectTransform));
        ((RectTransform)uiToMove.transform).sizeDelta = new Vector2(60, 20);
        Test3Dto2D test = new GameObject("Test3Dto2D").AddComponent<Test3Dto2D>();
        test.objTarget = target;
        test.uiToMove = uiToMove;
        EngineLoop.Run(1);
        test.UpdateUIMove();
        Console.WriteLine("target at " + target.position + ", moved UI at " + uiToMove.transform.position);
        return 0;
    }

    static int Territory(string file)
    {
        // TestCityTerritory reads TestTerritory.txt from the working directory.
        string dir = Path.Combine(Path.GetTempPath(), "territory-" + Guid.NewGuid().ToString("N"));
        // A fresh folder for each run, named by a GUID, keeps File.Copy from failing on a
        // TestTerritory.txt that is already there. The working directory stays changed for the
        // rest of the process.
        Directory.CreateDirectory(dir);
        File.Copy(file, Path.Combine(dir, "TestTerritory.txt"));
        Environment.CurrentDirectory = dir;

        GameObject go = new GameObject("Territory");
        CityTerritoryHelper helper = go.AddComponent<CityTerritoryHelper>();
        TestCityTerritory test = go.AddComponent<TestCityTerritory>();
        test.pts = new List<iVector2D>();
        test.helper = helper;
        EngineLoop.Run(1);
        // UpdateTerritory is called after the frame. The outline is then read from the
        // LineRenderer on the same object, printing one line per position.
        test.UpdateTerritory();

        LineRenderer line = go.GetComponent<LineRenderer>();
        Console.WriteLine(line.positionCount + " outline points:");
        for (int i = 0; i < line.positionCount; i++)
            Console.WriteLine(line.GetPosition(i));
        return 0;
    }
}
