/*
 * Drives a whole client against a test server through start-up: first registration and language
 * choice, logging in again with the saved account, a changed saved password, a too-old client
 * version, a lost connection, the lock screen, queued message boxes, hangar info and reminders.
 * Each test makes its own Game in a using block. Most reach the hangar with ToHangar, then restart
 * or quit to check what is kept in user.xml, the server's accounts and PlayerPrefs. User reads
 * whichever UserManager GetInstance returns for the running client.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 5: start and sign in, lock screen, message boxes, hangar info, reminders.</summary>
public class StartTests
{
    /// <summary>
    /// PlayerPrefs key under which reminders are stored as JSON events joined by '|'; Reminders
    /// reads them back the same way, and the reload test appends to the key directly.
    /// </summary>
    const string ReminderKey = "PendingEventsManager.Events";

    static UserManager User => UserManager.GetInstance();

    /// <summary>
    /// user.xml in the client directory holds the saved account; the tests read its Id and rewrite
    /// its Password.
    /// </summary>
    static string UserFile(Game game) => Path.Combine(game.ClientDir, "user.xml");

    [Fact]
    public void FirstRunRegistersAsksTheLanguageAndGoesToTraining()
    {
        using var game = new Game();
        // After the language window appears, three more seconds pass to show that the scene stays
        // on Loading until a language is picked.
        game.Until(() => game.Has("LanguageWnd/Panel"), "the language window");
        Engine.RunSeconds(3);
        Assert.Equal("Loading", game.Scene());
        int id = User.GetId();
        // A freshly registered id is expected to be 1000 or above, and the same id must be written
        // to user.xml and known to the server under the same name.
        Assert.True(id >= 1000);
        Assert.Equal(id.ToString(), XDocument.Load(UserFile(game)).Descendants("Id").Single().Value);
        Assert.Equal(game.Server.State.Accounts[id].Name, User.GetName());

        // Picking Russian both moves on to the training scene and sets the language that User
        // reports.
        game.Click("LanguageWnd/Panel/Russian");
        game.Until(() => game.Scene() == "Controller", "the training scene");
        Assert.Equal(SystemLanguage.Russian, User.GetCurrentLanguage());

        // Marking the initial scene finished by hand skips the training, so the hangar comes next,
        // where the name and balance must show and the id must be unchanged.
        User.InitSceneFinished();
        game.Until(() => game.Scene() == "Hangar" && game.Has("Balance"), "the hangar");
        game.Until(() => game.Shows(User.GetName()) && game.Shows(User.GetMoney().ToString()), "the name and balance");
        Assert.Equal(id, User.GetId());
        Assert.False(game.Has("LanguageWnd/Panel"));
    }

    [Fact]
    public void SecondStartLogsInWithTheSavedAccount()
    {
        using var game = new Game();
        game.ToHangar();
        int id = User.GetId();
        // Starting again in the same Game keeps user.xml, so the client should log in instead of
        // registering.
        game.Start();
        bool asked = false;
        // asked is combined with |= so that a language window seen on any poll stays recorded,
        // even if it has closed by the time the hangar loads.
        game.Until(() => (asked |= game.Has("LanguageWnd/Panel")) || game.Scene() == "Hangar", "the hangar");
        Assert.False(asked);
        Assert.Equal(id, User.GetId());
        Assert.True(User.IsLogged());
        // Still one server account: the second start made no new registration.
        Assert.Single(game.Server.State.Accounts);
    }

    [Fact]
    public void WrongSavedPasswordDoesNotReachTheHangar()
    {
        using var game = new Game();
        game.ToHangar();
        game.Quit();
        XDocument user = XDocument.Load(UserFile(game));
        XElement password = user.Descendants("Password").Single();
        // The saved password is parsed as a long and raised by one (41 becomes 42), so the next
        // login sends a value the server doesn't have.
        password.Value = (long.Parse(password.Value) + 1).ToString();
        user.Save(UserFile(game));

        game.Start();
        game.Until(() => game.Scene() == "Loading", "the loading screen");
        // Within the limit of 5, the client must neither leave Loading nor fall back to the
        // language window that a new registration would show; RunUntil returning false means the
        // condition never held.
        Assert.False(Engine.RunUntil(() => game.Scene() != "Loading" || game.Has("LanguageWnd/Panel"), 5));
        Assert.False(User.IsLogged());
        Assert.Single(game.Server.State.Accounts);
    }

    [Fact]
    public void UnsupportedClientVersionGetsTheStorePrompt()
    {
        using var game = new Game(false);
        // The server requires one version more than the client has, for example a minimum of 8
        // against client 7. It is set before Start, so the very first contact already fails.
        game.Server.MinClientVersion = NetworkManager.CLIENT_VERSION + 1;
        game.Start();
        game.Until(() => game.Shows(Game.Text("UNSUPPORTED_CLIENT_VERSION_HEADER")), "the store prompt");
        Assert.True(game.Shows(Game.Text("GO_TO_PLAYSTORE_BTN")));
        // No account is created for an unsupported client.
        Assert.Empty(game.Server.State.Accounts);

        // Yes prints an OpenURL line for the store page, but the prompt then shows again and the
        // scene stays Loading, so there is no way past it.
        string output = game.ClickPrinting("MessageBox/Window/Yes");
        Assert.Contains("OpenURL: https://play.google.com/", output);
        game.Until(() => game.Shows(Game.Text("UNSUPPORTED_CLIENT_VERSION_HEADER")), "the prompt again");
        Assert.Equal("Loading", game.Scene());
    }

    [Fact]
    public void LostConnectionShowsTheReconnectBoxThatResetsTheGame()
    {
        using var game = new Game();
        game.ToHangar();
        int id = User.GetId();
        // Stopping the server under a running hangar must bring up the connection error box. The
        // server is restarted before Yes so that the reset can log in again.
        game.Server.Stop();
        game.Until(() => game.Shows(Game.Text("CONNECTION_ERROR_MESSAGE")), "the reconnect box");
        game.RestartServer();

        game.Click("MessageBox/Window/Yes");
        // Yes drops back to Loading at once, and the reset logs in with the same saved id.
        Assert.Equal("Loading", game.Scene());
        game.Until(() => game.Scene() == "Hangar" && User.IsLogged(), "the hangar again");
        Assert.Equal(id, User.GetId());
        Assert.False(game.Shows(Game.Text("CONNECTION_ERROR_MESSAGE")));
    }

    [Fact]
    public void LockedRequestShowsTheLockScreenUntilAnswered()
    {
        using var game = new Game();
        game.ToHangar();
        // Holding the server's Sync lock keeps the ChangeCallsign request unanswered while the
        // block runs, and the test expects the lock screen to stay up for that time.
        lock (game.Server.Sync)
        {
            User.ChangeCallsign(0xFF);
            game.Until(() => game.Has("LockCanvas/LockScreen"), "the lock screen");
            // Half of LockRestartTime passes without the screen going away, so the screen must
            // last at least that long.
            Engine.RunSeconds(Scenes.LockRestartTime / 2);
            Assert.True(game.Has("LockCanvas/LockScreen"));
        }
        // Once the lock is released, the answer arrives, the screen goes and the new callsign is
        // read back in the hangar.
        game.Until(() => !game.Has("LockCanvas/LockScreen"), "the unlock");
        Assert.Equal("Hangar", game.Scene());
        Assert.Equal(0xFF, User.GetCallsignId());
    }

    [Fact]
    public void LockScreenTimeoutResetsTheGame()
    {
        using var game = new Game();
        game.ToHangar();
        lock (game.Server.Sync)
        {
            User.ChangeCallsign(0xFF);
            game.Until(() => game.Has("LockCanvas/LockScreen"), "the lock screen");
            // Still holding the lock, the wait runs past LockRestartTime until the client resets
            // to Loading by itself.
            game.Until(() => game.Scene() == "Loading", "the reset");
        }
        // Neither the Loading scene after the reset nor a fresh hangar may keep a leftover lock
        // screen.
        Assert.False(game.Has("LockCanvas/LockScreen"));
        game.ToHangar();
        Assert.False(game.Has("LockCanvas/LockScreen"));
    }

    [Fact]
    public void MessageBoxesQueuePerSceneAndShowOneAtATime()
    {
        using var game = new Game();
        game.ToHangar();
        // answer collects which callbacks ran, so a second yes or a stray no would show up in the
        // string.
        string answer = string.Empty;
        User.ShowMessage("Trade", "Sell the ship?", true, true, false, "Sell", "Keep", "",
            () => answer += "yes", () => answer += "no", null);
        // An empty header means no header element is shown, as checked once this box appears.
        User.ShowMessage(string.Empty, "Sold.");
        // This box is bound to the Loading scene and must never appear in the hangar.
        User.ShowMessage("Elsewhere", "For the loading screen", SceneName: "Loading");

        // Only the first box shows: it has the custom header, the Sell and Keep labels and no Ok
        // button, and the second text is held back.
        game.Until(() => game.Shows("Sell the ship?"), "the first box");
        Assert.True(game.Shows("Window/Header \"Trade\""));
        Assert.True(game.Shows("Window/Yes/Text \"Sell\"") && game.Shows("Window/No/Text \"Keep\""));
        Assert.False(game.Has("MessageBox/Window/Ok"));
        Assert.False(game.Shows("Sold."));

        // Yes runs the yes callback once and brings up the queued second box, which has only an Ok
        // button with the default label.
        game.Click("MessageBox/Window/Yes");
        game.Until(() => game.Shows("Sold."), "the second box");
        Assert.Equal("yes", answer);
        Assert.False(game.Has("MessageBox/Window/Header"));
        Assert.False(game.Has("MessageBox/Window/Yes"));
        Assert.True(game.Shows("Window/Ok/Text \"" + Game.Text("MB_DEFAULT_WHATEVER_BTN") + "\""));

        game.Click("MessageBox/Window/Ok");
        // After Ok the hangar's queue is empty, and answer is still just yes, so Ok runs neither
        // callback.
        game.Until(() => !game.Has("MessageBox/Window"), "the box to close");
        Assert.False(game.Shows("For the loading screen"));
        Assert.Equal("yes", answer);
    }

    [Fact]
    public void HangarInfoShowsTheUserIdAndVersion()
    {
        using var game = new Game();
        game.ToHangar();
        // The info text is "User ID: " followed by the id, and the version line joins VersionName
        // and VersionCode with " bundle ".
        game.Until(() => game.Shows("Info/UserIDText \"User ID: " + User.GetId() + "\""), "the user id");
        Assert.True(game.Shows("Info/VersionText \"" + AndroidNativeFunctions.VersionName + " bundle " + AndroidNativeFunctions.VersionCode + "\""));
    }

    [Fact]
    public void RemindersAreKeptInPlayerPrefsAndReloaded()
    {
        using var game = new Game();
        game.ToHangar();
        long now = Utils.EpochTimeFromDateTime(DateTime.UtcNow);
        // Reaching the hangar leaves exactly one reminder, of the next-day kind, due one day after
        // now: 24 * 3600 = 86400 seconds, with a minute allowed either way.
        PendingEvent reminder = Reminders().Single();
        Assert.Equal(PendingEventType.NextDayReminder, reminder.EventType);
        Assert.InRange(reminder.UTCEventFireTime, now + 24 * 3600 - 60, now + 24 * 3600 + 60);

        // Claiming the daily bonus adds a DailyBonus reminder due more than a day from now.
        User.ClaimDailyBonusRequest();
        game.Until(() => Reminders().Any(e => e.EventType == PendingEventType.DailyBonus), "the daily-bonus reminder");
        PendingEvent bonus = Reminders().Single(e => e.EventType == PendingEventType.DailyBonus);
        Assert.True(bonus.UTCEventFireTime > now + 24 * 3600);
        game.Quit();
        // With the client stopped, a second DailyBonus event that is already an hour past is
        // appended in the same '|'-joined JSON format.
        PlayerPrefs.SetString(ReminderKey, PlayerPrefs.GetString(ReminderKey) + "|" +
            JsonUtility.ToJson(new PendingEvent(PendingEventType.DailyBonus, DateTime.UtcNow.AddHours(-1))));

        game.Start();
        game.Until(() => game.Scene() == "Hangar", "the hangar");
        var reloaded = Reminders();
        // After the reload there are two reminders, and the only DailyBonus keeps the earlier fire
        // time, so the appended past event must not survive as a second entry.
        Assert.Equal(2, reloaded.Count);
        Assert.Equal(bonus.UTCEventFireTime, reloaded.Single(e => e.EventType == PendingEventType.DailyBonus).UTCEventFireTime);
        Assert.Single(reloaded, e => e.EventType == PendingEventType.NextDayReminder);
    }

    /// <summary>
    /// Splits the stored string on '|', drops empty pieces such as the one an unset key yields, and
    /// parses each remaining piece as a PendingEvent.
    /// </summary>
    static System.Collections.Generic.List<PendingEvent> Reminders()
    {
        return PlayerPrefs.GetString(ReminderKey).Split('|').Where(e => e != string.Empty)
            .Select(e => JsonUtility.FromJson<PendingEvent>(e)).ToList();
    }
}
