using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Boots the game as the player does, on virtual time, against one game-server stand-in.</summary>
public static class Game
{
    public static readonly GameServer Server = GameServer.Start(0);

    /// <summary>A fresh install, booted to the title.</summary>
    public static Session Boot()
    {
        var session = new Session(Server.BaseAddress, Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N")));
        Run(session, "wait 10");
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        return session;
    }

    /// <summary>A fresh install that agreed to the policy, registered, skipped the tutorial and is at Home.</summary>
    public static Session Home()
    {
        var session = Boot();
        Run(session, "call TitleController.OnButtonStartClick", "wait 1", "call UI_DialogFirstRunPrivacyPolicy.OnYesClick", "wait 1",
            "call TitleController.OnButtonStartClick", "wait 3", "call UI_DialogTutorialSkip.OnSkipClick", "wait 10");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        return session;
    }

    public static void Run(Session session, params string[] commands)
    {
        foreach (var c in commands) session.Run(c);
    }

    /// <summary>Runs the commands; the exceptions logged meanwhile.</summary>
    public static List<string> Exceptions(Session session, params string[] commands)
    {
        var found = new List<string>();
        var sink = Debug.Sink;
        Debug.Sink = (type, line) => { if (type == LogType.Exception) found.Add(line); sink(type, line); };
        try { Run(session, commands); }
        finally { Debug.Sink = sink; }
        return found;
    }
}
