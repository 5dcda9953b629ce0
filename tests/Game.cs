using System;
using System.IO;
using System.Reflection;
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

    /// <summary>
    /// Starts the game as the player does, as a new run of the program: a clean engine, the game's
    /// process-wide state cleared, and the Loading scene.
    /// </summary>
    public void Start()
    {
        Quit();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Loading");
    }

    /// <summary>Ends the run as the program's exit would (saved files can then be edited).</summary>
    public void Quit()
    {
        Engine.Reset();
        Stop();
    }

    /// <summary>A new server on the same port and data, after Server.Stop (the server back up).</summary>
    public void RestartServer()
    {
        int port = Server.Port;
        Server.Stop();
        Server = new Server(port, ServerDir);
        Server.Start();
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

    /// <summary>An active object at that path (or path end) is on screen.</summary>
    public bool Has(string path)
    {
        try
        {
            return Commands.Find(path).activeInHierarchy;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    public string Scene()
    {
        return SceneManager.GetActiveScene().name;
    }

    /// <summary>Clicks after one frame, so a window that just opened has run its Start.</summary>
    public void Click(string path)
    {
        Engine.Frame();
        Commands.Click(path);
        Engine.Frame();
    }

    /// <summary>Clicks and returns what the click printed (Application.OpenURL prints the address).</summary>
    public string ClickPrinting(string path)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Click(path);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public void Type(string path, string text)
    {
        Commands.Type(path, text);
        Engine.Frame();
    }

    public static string Text(string key)
    {
        return LocalizationManager.GetInstance()?.GetText(key) ?? key;
    }

    /// <summary>
    /// Waits for the hangar. The loading screen asks a new account for its language (English is
    /// chosen) and sends it to the training scene first; the training is marked finished as its end
    /// does, which restarts the game into the hangar.
    /// </summary>
    public void ToHangar()
    {
        Until(() => Scene() == "Hangar" || Scene() == "Controller" || Has("LanguageWnd/Panel"), "the first scene after loading");
        if (Has("LanguageWnd/Panel"))
        {
            Click("LanguageWnd/Panel/English");
            Until(() => Scene() == "Hangar" || Scene() == "Controller", "the first scene after the language");
        }
        if (Scene() == "Controller")
        {
            // The hangar tutorial is passed too, so it does not lock the hangar (ShipsTests run it).
            UserManager.GetInstance().SaveCurrentHint(int.MaxValue);
            UserManager.GetInstance().InitSceneFinished();
            Until(() => Scene() == "Hangar", "the hangar");
        }
        Until(() => Engine.Find("Canvas/Profile") != null, "the hangar's objects");
    }

    /// <summary>
    /// Ends the session and clears what a new process would not have: the managers kept across
    /// resets (localization, reminders, the store connection) and the static flags of UserManager.
    /// </summary>
    static void Stop()
    {
        if (UserManager.GetInstance() != null)
            UserManager.GetInstance().Stop();
        NetworkManager.GetInstance()?.Stop();
        UserManager.ResetLockScreenCount();
        SetStatic(typeof(UserManager), "IsGoogleAccount", false);
        LocalizationManager.Instance = null;
        SetStatic(typeof(UserManager).Assembly.GetType("AndroidNotificationsPlugin.PendingEventsManager"), "Instance", null);
        IAPManager.Instance = null;
        SetStatic(typeof(IAPManager), "m_StoreController", null);
        SetStatic(typeof(IAPManager), "m_StoreExtensionProvider", null);
    }

    static void SetStatic(System.Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    public void Dispose()
    {
        Quit();
        Server.Stop();
        foreach (string dir in new[] { ServerDir, ClientDir })
        {
            try
            {
                Directory.Delete(dir, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
