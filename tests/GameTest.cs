using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the scene through the start, on fresh player prefs, and fails on any exception the
/// scripts log.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> logs = new List<string>();
    readonly List<string> exceptions = new List<string>();

    protected GameTest()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        PlayerPrefs.DeleteAll();
        Load();
    }

    /// <summary>Builds the scene again, as a second start of the game on the same prefs.</summary>
    protected void Load()
    {
        Application.logMessageReceived -= OnLog;
        SceneSetup.Load();
        Application.logMessageReceived += OnLog;
        Engine.Step();
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        logs.Add(condition);
        if (type == LogType.Exception)
            exceptions.Add(condition + "\n" + stackTrace);
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    protected static void Run(float seconds) { Engine.Run(seconds); }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    protected static MenuManager Menus { get { return MenuManager.Instance; } }

    /// <summary>Changes the saved profile as the scripts do: read, change, set back.</summary>
    protected static void Profile(System.Action<PlayerGameData> change)
    {
        PlayerGameData data = Game.playerData;
        change(data);
        Game.playerData = data;
    }

    /// <summary>Boot gives way to Main after its two seconds.</summary>
    protected static void ToMainMenu() { Run(2.5f); }

    protected static readonly Vector2 left = new Vector2(100, 900), right = new Vector2(1000, 900);

    /// <summary>Single player from the main menu, the ship dropped in, then a touch to go.</summary>
    protected static Ship StartRound()
    {
        ToMainMenu();
        Find<Menu_Main>().OnClickSinglePlayer();
        Run(1.5f);
        Input.SetTouches(left, right);
        Run(0.1f);
        return Game.myShip;
    }

    /// <summary>Presses and releases Escape, then runs the given seconds.</summary>
    protected static void PressEscape(float seconds)
    {
        Input.SetKey(KeyCode.Escape, true);
        Run(0.1f);
        Input.SetKey(KeyCode.Escape, false);
        Run(seconds);
    }

    /// <summary>Lets the local ship fall into the lower boundary.</summary>
    protected static void Die()
    {
        Input.SetTouches();
        Game.myShip.GetComponent<Rigidbody2D>().position = new Vector2(0, -11);
        Run(0.1f);
    }
}
