// The start: Unity would load scene 0, whose objects are GameCore (which creates Preloader) and
// LoadingScreen, and run its frame loop. This program does that part and no more, with the game's
// own classes; what the game logs goes to the console. Argument: the number of frames (default 1800,
// 30 s at 60 frames per second).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 1800;
        EngineLoop.RealTime = true;

        // The objects of the "preload" prefabs, which are engine assets and not written here, in Preloader's order.
        new GameObject("LoaderCaller").AddComponent<Game.Settings.LoaderCaller>();
        new GameObject("ManagerCaller").AddComponent<Local.ManagerCaller>();
        new GameObject("AreaLoader").AddComponent<AreaLoader>();
        new GameObject("GameCore").AddComponent<GameCore>();
        // The controller that GameCore's "core" prefabs would bring.
        new GameObject("TreasuryController").AddComponent<TreasuryController>();

        // The scene holds LoadingScreen with its slider already set, as Unity deserializes it before Awake.
        var loadingScreen = new GameObject("LoadingScreen");
        loadingScreen.SetActive(false);
        typeof(LoadingScreen).GetField("slider", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(loadingScreen.AddComponent<LoadingScreen>(), loadingScreen.AddComponent<Slider>());
        loadingScreen.SetActive(true);

        int ran = EngineLoop.Run(frames);
        Console.WriteLine("Frames run: " + ran);
        // The application ends with its frame loop, as Unity's does, whatever threads the game left running.
        Environment.Exit(0);
    }
}
