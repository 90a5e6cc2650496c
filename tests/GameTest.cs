using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh scene, fresh PlayerPrefs and no events, with a fixed random seed.</summary>
public abstract class GameTest
{
    protected Scene Scene;

    protected GameTest()
    {
        Console.SetOut(TextWriter.Null);
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "portal-tests-playerprefs.txt"));
        PlayerPrefs.DeleteAll();
        Relaunch();
    }

    /// <summary>A new start of the game that keeps the saved PlayerPrefs.</summary>
    protected void Relaunch(int width = 1080, int height = 1920)
    {
        EngineHost.Reset();
        NotificationManager.ClearEvents();
        PopUpManager.isPopupShown = false;
        IPhoneXOptimizations.isiPhoneX = false;
        UnityEngine.Random.InitState(7);
        EngineHost.SetScreen(width, height);
        Scene = Scene.Build();
        EngineHost.Frame();
    }

    /// <summary>One of the start's commands, as a player types it.</summary>
    protected string Do(string command) => Program.Run(Scene, command.Split(' '));

    protected bool Printed(string text) => EngineHost.Printed.Any(l => l != null && l.Contains(text));

    protected int CountPrinted(string text) => EngineHost.Printed.Count(l => l != null && l.Contains(text));

    /// <summary>Presses play and, on the first try, breaks the tutorial's target so all blocks break.</summary>
    protected void StartPlaying()
    {
        bool firstTry = PlayerPrefs.GetInt("TryCount", 0) == 0;
        Do("press PlayButton");
        Do("wait 1");
        if (firstTry) { Do("tap 0 -2"); Do("wait 0.2"); }
    }

    protected Collider2D[] Tagged(string tag) =>
        Scene.TowerParts.GetComponentsInChildren<Collider2D>().Where(c => c.CompareTag(tag)).ToArray();
}
