using System;
using System.IO;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game client and the server stand-in in this process: the server on a free loopback port,
/// the client's saved data in a temporary folder, the host's scenes, and Loading loaded.
/// </summary>
public sealed class Game : IDisposable
{
    public Server Server;
    public readonly string ServerDir = Temp();
    public readonly string ClientDir = Temp();

    public Game(bool start = true)
    {
        Server = new Server(0, ServerDir);
        Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + Server.Port);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", ClientDir);
        if (start)
            Start();
    }

    static string Temp()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the game as the player does: a clean engine and the Loading scene.</summary>
    public void Start()
    {
        Stop();
        Engine.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Loading");
    }

    /// <summary>Runs frames until the condition holds; fails the test past the bound.</summary>
    public void Until(Func<bool> condition, string what, float seconds = 20)
    {
        Assert.True(Engine.RunUntil(condition, seconds), "timed out waiting for " + what + "\n" + Commands.ScreenText());
    }

    public bool Shows(string text)
    {
        return Commands.ScreenText().Contains(text);
    }

    public string Scene()
    {
        return SceneManager.GetActiveScene().name;
    }

    public void Click(string path)
    {
        Commands.Click(path);
        Engine.Frame();
    }

    public void Type(string path, string text)
    {
        Commands.Type(path, text);
        Engine.Frame();
    }

    /// <summary>
    /// Waits for the hangar. A new account is sent to the training scene first; it is marked
    /// finished as the training's end does, which restarts the game into the hangar.
    /// </summary>
    public void ToHangar()
    {
        Until(() => Scene() == "Hangar" || Scene() == "Controller", "the first scene after loading");
        if (Scene() == "Controller")
        {
            UserManager.GetInstance().InitSceneFinished();
            Until(() => Scene() == "Hangar", "the hangar");
        }
        Until(() => Engine.Find("Canvas/Profile") != null, "the hangar's objects");
    }

    static void Stop()
    {
        if (UserManager.GetInstance() != null)
            UserManager.GetInstance().Stop();
        NetworkManager.GetInstance()?.Stop();
    }

    public void Dispose()
    {
        Stop();
        Engine.Reset();
        Server.Stop();
    }
}
