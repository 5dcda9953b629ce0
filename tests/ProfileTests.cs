/*
 * Drives the hangar's profile, achievement, daily-bonus, market and settings windows through
 * clicks, typed text, slider moves and taps, and checks both the labels on screen and the server's
 * Account for the client's id. Some tests change server state directly (achievement progress,
 * experience, an extra account) and then wait for the client to catch up. Purchase tests turn on
 * accepted test payments only inside a try/finally block, so every other test sees payments
 * declined. The small helpers at the end read the current account under Server.Sync, read labels,
 * pick list items by index, and tap items that a path cannot single out.
 */
using System;
using System.IO;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 10 to 14: profile, achievements, daily bonus, market, settings. A fresh account starts the
/// hangar tutorial; the tests finish it the way the game resumes it (the saved hint step past the
/// last hint, then a restart), so every control and the daily bonus are open.
/// </summary>
public class ProfileTests
{
    [Fact]
    public void Profile_ShowsLevel_RenamesAndChoosesCallsignAndAvatar()
    {
        using var game = new Game();
        Hangar(game);
        // A fresh account starts at level 1 with 0 of 500 experience, no flights, and the server's
        // name on screen.
        Assert.Equal("1", Label("Canvas/Profile/Level"));
        Assert.Equal("0/500", Label("Canvas/Profile/ExpText"));
        Assert.Equal("0", Label("Canvas/Profile/FlightsCountText"));
        Assert.Equal(Srv(game, a => a.Name), Label("Canvas/Profile/NickName"));

        Rename(game, "Maverick");
        // Both the server and the label must show the new name. The name window stays open
        // afterwards.
        game.Until(() => Srv(game, a => a.Name) == "Maverick" && Label("Canvas/Profile/NickName") == "Maverick", "the new name");

        // Callsign 12 comes with a top-10000 place, which every account has.
        Tap(Item("NameWnd(Clone)/CallsignsRoot", 13).transform.Find("SelectButton").gameObject);
        Assert.True(Item("NameWnd(Clone)/CallsignsRoot", 13).transform.Find("SelectedMark").gameObject.activeSelf);
        game.Click("NameWnd(Clone)/CloseBtn");
        // The callsign is saved on the server when the window closes, and the label shows the
        // localized text for that id.
        game.Until(() => Srv(game, a => a.CallsignId) == 12 && Label("Canvas/Profile/Callsign") == L("CS_12"), "the callsign");

        game.Click("Canvas/Profile/ChangeAvatarBtn");
        // In the regular avatar list, child 3 gives avatar id 3.
        Tap(Item("AvatarSelectWnd(Clone)/Scroll/ScrollContent", 3));
        game.Click("AvatarSelectWnd(Clone)/CloseBtn");
        game.Until(() => Srv(game, a => a.AvatarId) == 3 && UserManager.GetInstance().GetMyAvatarID() == 3, "the avatar");

        game.Click("Canvas/Profile/ChangeAvatarBtn");
        game.Click("AvatarSelectWnd(Clone)/BonusTab");
        game.Click("AvatarSelectWnd(Clone)/Scroll/ScrollContent/AvatarItem(Clone)/BuyAvatarBtn");
        // Test payments are declined here, so buying a bonus avatar only shows the error and adds
        // nothing to the server's non-consumables.
        game.Until(() => game.Shows(L("IAP_ERR_PAYMENT_DECLINED")), "the unpaid purchase message");
        Assert.Empty(Srv(game, a => a.Nonconsumables));
    }

    [Fact]
    public void Achievements_ListProgress_ClaimReward_Badge()
    {
        using var game = new Game();
        Hangar(game);
        // Srv serves only to hand over the current account. Its return value is not used. Progress
        // on achievement 3 is set to 14 on the server.
        Srv(game, a => { game.Server.SetAchievementProgress(a, 3, 14); return 0; });
        // The 15th battle, left at once, brings "Fly battles" to its goal.
        BattleTests.Join(game);
        game.Click("Canvas/Controls/ControlPanel/LeaveBtn");
        // Shows searches the screen text, which lists object paths as well as quoted labels, so a
        // path works here as an on-screen check.
        game.Until(() => game.Shows("ResultWnd/ToHangarBtn"), "the result window");
        game.Click("Canvas/ResultWnd/ToHangarBtn");
        game.Until(() => Engine.Find("Canvas/Avatar/NewEventsIcon") != null && Engine.Find("Canvas/Avatar/NewEventsIcon").activeInHierarchy, "the badge");

        game.Click("Canvas/Avatar/AvatarBtn");
        // The achievement reads 15 of 15, and the counter shows one reward waiting.
        game.Until(() => game.Shows("\"15/15\"") && game.Shows(string.Format(L("ACHIVMENTS_COUNTER_TEXT"), 1)), "the achievement with its reward");
        uint exp = Srv(game, a => a.Exp);
        game.Click("GetRewardBtn");
        game.Until(() => game.Shows("\"" + L("ACHIVMENTS_TEXT") + "\"") && !game.Shows("GetRewardBtn"), "the reward taken");
        // Gold goes from the starting 50 to 60, so the reward is 10 gold plus 50 experience.
        Assert.Equal(60, Srv(game, a => a.Gold));
        Assert.Equal(exp + 50, Srv(game, a => a.Exp));
    }

    [Fact]
    public void DailyBonus_ShowsDay_ClaimsAndShowsReward()
    {
        using var game = new Game();
        Hangar(game);
        // The daily bonus window opens by itself on the first day, with no click needed.
        game.Until(() => Commands.Find("Canvas/DailyBonus/Window").activeInHierarchy, "the daily bonus");
        Assert.Equal("1", Label("Canvas/DailyBonus/Window/DayText"));
        game.Click("Canvas/DailyBonus/Window/ClaimButton");
        game.Until(() => game.Shows("RewardPanel/CreditsText \"500\""), "the reward");
        Assert.Equal("2", Label("Canvas/DailyBonus/Window/RewardPanel/GoldText"));
        Assert.EndsWith(" x1", Label("Canvas/DailyBonus/Window/RewardPanel/LootText"));
        // 5000 starting credits plus the 500 bonus gives 5500, together with one unit of loot id
        // 0.
        Assert.Equal(5500, Srv(game, a => a.Credits));
        Assert.Equal(1, Srv(game, a => a.GetLoot(0)));
        game.Until(() => Label("Canvas/Balance/CreditsAmountText") == "5500", "the balance");
        game.Click("Canvas/DailyBonus/Window/CloseButton");
        // After the close button, no path under the window is left on screen.
        Assert.False(game.Shows("DailyBonus/Window"));
    }

    [Fact]
    public void Market_ExchangesGold_UnpaidAndPaidGoldPurchase()
    {
        using var game = new Game();
        Hangar(game);
        game.Click("Canvas/Balance/BuyCreditsBtn");
        game.Until(() => game.Shows("MarketWnd(Clone)/ExchangePanel"), "the market");
        // The first exchange offer costs 10 gold for 1000 credits at level 1, as its confirmation
        // message states.
        Tap(Item("MarketWnd(Clone)/ExchangePanel/Content", 0));
        Assert.True(game.Shows(string.Format(L("IAP_EX_MESSAGE"), 10, 1000)));
        game.Click("MessageBox/Window/Yes");
        // 50 − 10 = 40 gold and 5000 + 1000 = 6000 credits, on screen and on the server.
        game.Until(() => Label("Canvas/Balance/GoldAmountText") == "40" && Label("Canvas/Balance/CreditsAmountText") == "6000", "the exchange");
        Assert.Equal(6000, Srv(game, a => a.Credits));

        game.Click("Canvas/Balance/BuyGoldBtn");
        Tap(Item("MarketWnd(Clone)/IAPPanel/Content", 0));
        game.Until(() => game.Shows(L("IAP_ERR_PAYMENT_DECLINED")), "the unpaid purchase message");
        game.Click("MessageBox/Window/No");
        // The declined purchase leaves gold at 40.
        Assert.Equal(40, Srv(game, a => a.Gold));

        UnityPurchasing.TestPaymentsAccepted = true;
        try
        {
            Tap(Item("MarketWnd(Clone)/IAPPanel/Content", 0));
            // The accepted purchase adds 100 gold (40 → 140). The pending transactions must also
            // drain, so that the purchase has been completed and not just shown.
            game.Until(() => Label("Canvas/Balance/GoldAmountText") == "140" && IAPManager.PendingProductTransactions.Count == 0, "the paid gold");
            Assert.Equal(140, Srv(game, a => a.Gold));
        }
        finally
        {
            // Turned back off even if the test fails, because later tests rely on payments being
            // declined.
            UnityPurchasing.TestPaymentsAccepted = false;
        }
    }

    [Fact]
    public void Settings_Volume_GoogleRefused_SupportMail_Language()
    {
        using var game = new Game();
        Hangar(game);
        game.Click("Canvas/Settings/SettingsBtn");
        Commands.Slide("SettingsWnd(Clone)/MusicVolumeSlider", 0.25f);
        // Moving the slider stores the volume at once, with no confirm button.
        Assert.Equal(0.25f, UserManager.GetInstance().GetMusicVolume());

        // Google sign-in is refused and shows an error message that must be dismissed.
        game.Click("SettingsWnd(Clone)/GoogleSignInBtn");
        game.Until(() => game.Shows(L("GOOGLE_SIGN_IN_ERROR_MESSAGE")), "the sign-in error");
        game.Click("MessageBox/Window/Ok");

        // The support button opens a mail address. OpenURL prints it, so the printed line is
        // checked.
        string output = game.ClickPrinting("SettingsWnd(Clone)/Help/SupportBtn");
        Assert.Contains("OpenURL: mailto:" + L("EMAIL_ADDRESS") + "?subject=", output);
        // The subject carries the user id URL-encoded: "UserID: " becomes UserID%3A%20.
        Assert.Contains("UserID%3A%20" + UserManager.GetInstance().GetId(), output);

        // The callsign "none" text is saved in English so the switch to Russian can be seen to
        // change it.
        string english = L("CS_NONE");
        game.Click("SettingsWnd(Clone)/LanguageBtn");
        game.Click("SettingsWnd(Clone)/LanguageWnd/Panel/Russian");
        // Picking a language restarts the game from the Loading scene.
        game.Until(() => game.Scene() == "Loading", "the game reset");
        game.ToHangar();
        game.Click("Canvas/Profile/ChangeNameBtn");
        Assert.NotEqual(english, L("CS_NONE"));
        Assert.True(game.Shows("\"" + L("CS_NONE") + "\""));
    }

    [Fact]
    public void Rename_EmptyAndTakenNamesAreRefused_OldNameComesBack()
    {
        using var game = new Game();
        lock (game.Server.Sync)
            game.Server.State.Accounts[1] = new Account { Id = 1, Name = "Taken" };
        Hangar(game);
        string old = Label("Canvas/Profile/NickName");

        Rename(game, "Taken");
        game.Until(() => game.Shows(L("CHANGE_NAME_STATUS_ALREADY_EXISTS")), "the taken-name message");
        // After refusal the input field goes back to the old name, and so does the profile label.
        Assert.Equal(old, Commands.Find("NameWnd(Clone)/NicknameInput").GetComponent<InputField>().text);
        Assert.Equal(old, Label("Canvas/Profile/NickName"));
        game.Click("MessageBox/Window/Ok");

        Rename(game, "");
        // The empty name is checked straight after the click, with no wait. The server's name
        // stays the old one.
        Assert.True(game.Shows(L("CHANGE_NAME_STATUS_EMPTY")));
        Assert.Equal(old, Label("Canvas/Profile/NickName"));
        Assert.Equal(old, Srv(game, a => a.Name));
    }

    [Fact]
    public void Rename_NameOver20CharactersIsCut()
    {
        using var game = new Game();
        Hangar(game);
        Rename(game, "ABCDEFGHIJKLMNOPQRSTUVWXY");
        // 25 letters are cut to the first 20, both on screen and on the server.
        game.Until(() => Label("Canvas/Profile/NickName") == "ABCDEFGHIJKLMNOPQRST", "the cut name");
        Assert.Equal("ABCDEFGHIJKLMNOPQRST", Srv(game, a => a.Name));
    }

    [Fact]
    public void Callsign_LockedOneCannotBeChosen()
    {
        using var game = new Game();
        Hangar(game);
        game.Click("Canvas/Profile/ChangeNameBtn");
        GameObject locked = Item("NameWnd(Clone)/CallsignsRoot", 1);
        // Child 1 is a locked callsign. Tapping it leaves child 0, the no-callsign entry,
        // selected, and the id stays 0xFF on both sides.
        Assert.True(locked.transform.Find("LockedMark").gameObject.activeSelf);
        Tap(locked.transform.Find("SelectButton").gameObject);
        Assert.False(locked.transform.Find("SelectedMark").gameObject.activeSelf);
        Assert.True(Item("NameWnd(Clone)/CallsignsRoot", 0).transform.Find("SelectedMark").gameObject.activeSelf);
        game.Click("NameWnd(Clone)/CloseBtn");
        Assert.Equal(0xFF, UserManager.GetInstance().GetCallsignId());
        Assert.Equal(0xFF, Srv(game, a => a.CallsignId));
    }

    [Fact]
    public void BonusAvatar_UnlocksWhenItsAchievementReachesItsValue()
    {
        using var game = new Game();
        Hangar(game);
        game.Click("Canvas/Profile/ChangeAvatarBtn");
        game.Click("AvatarSelectWnd(Clone)/BonusTab");
        // With no progress, the first bonus avatar is unavailable.
        Assert.True(Item("AvatarSelectWnd(Clone)/Scroll/ScrollContent", 0).transform.Find("UnavailablePanel").gameObject.activeSelf);
        game.Click("AvatarSelectWnd(Clone)/CloseBtn");

        // One step of progress on achievement 3 is enough to unlock the first bonus avatar but not
        // the second.
        Srv(game, a => { game.Server.SetAchievementProgress(a, 3, 1); return 0; });
        game.Until(() => GameEntryManager.GetInstance().GetAchievementProgress(3) == 1, "the achievement progress");
        game.Click("Canvas/Profile/ChangeAvatarBtn");
        game.Click("AvatarSelectWnd(Clone)/BonusTab");
        Assert.True(Item("AvatarSelectWnd(Clone)/Scroll/ScrollContent", 1).transform.Find("UnavailablePanel").gameObject.activeSelf);
        GameObject unlocked = Item("AvatarSelectWnd(Clone)/Scroll/ScrollContent", 0);
        Assert.False(unlocked.transform.Find("UnavailablePanel").gameObject.activeSelf);
        Tap(unlocked);
        game.Click("AvatarSelectWnd(Clone)/CloseBtn");
        // The first bonus avatar has id 31.
        game.Until(() => Srv(game, a => a.AvatarId) == 31 && UserManager.GetInstance().GetMyAvatarID() == 31, "the bonus avatar");
    }

    [Fact]
    public void DailyBonus_CannotBeClaimedTwice()
    {
        using var game = new Game();
        Hangar(game);
        game.Until(() => game.Shows("DailyBonus/Window/ClaimButton"), "the daily bonus");
        game.Click("Canvas/DailyBonus/Window/ClaimButton");
        game.Until(() => game.Shows("RewardPanel/CreditsText"), "the reward");

        // A new run of the game on the same account, after the bonus was claimed.
        game.Start();
        game.ToHangar();
        // The daily bonus status waits for the server's answer. One more frame then lets the
        // window react before the check.
        game.Until(() => UserManager.GetInstance().GetDailyBonusAvailableStatus() == DailyEventsStatus.WaitingAvailability, "the server's answer");
        Engine.Frame();
        Assert.False(game.Shows("DailyBonus/Window"));
        // 5500 credits means only the one claim was paid.
        Assert.Equal(5500, Srv(game, a => a.Credits));
    }

    [Fact]
    public void Exchange_ForMoreGoldThanHeld_ShowsMessageAndSendsNothing()
    {
        using var game = new Game();
        Hangar(game);
        game.Click("Canvas/Balance/BuyCreditsBtn");
        // The third offer costs more than the 50 gold held. Its error's Yes button switches to the
        // gold purchase panel, and the balances do not change.
        Tap(Item("MarketWnd(Clone)/ExchangePanel/Content", 2));
        Assert.True(game.Shows(L("IAP_EX_ERR_MESSAGE")));
        game.Click("MessageBox/Window/Yes");
        Assert.True(game.Shows("MarketWnd(Clone)/IAPPanel"));
        Assert.False(game.Shows("MarketWnd(Clone)/ExchangePanel"));
        Assert.Equal(50, Srv(game, a => a.Gold));
        Assert.Equal(5000, Srv(game, a => a.Credits));
    }

    [Fact]
    public void Exchange_CreditMultiplierFollowsTheLevel()
    {
        using var game = new Game();
        Hangar(game);
        // 500 + 750 + 1000 + 1250 = 3500 experience takes a new account from level 1 to level 5.
        Srv(game, a => { game.Server.AddExperience(a, 500 + 750 + 1000 + 1250); return 0; });
        game.Until(() => Label("Canvas/Profile/Level") == "5", "level 5");
        int credits = Srv(game, a => a.Credits);
        game.Click("Canvas/Balance/BuyCreditsBtn");
        GameObject item = Item("MarketWnd(Clone)/ExchangePanel/Content", 0);
        // The first offer, worth 1000 credits at level 1, is worth 3000 at level 5.
        Assert.Equal("3000", item.transform.Find("InGameValueText").GetComponent<Text>().text);
        Tap(item);
        game.Click("MessageBox/Window/Yes");
        game.Until(() => Srv(game, a => a.Credits) == credits + 3000, "the exchange at level 5");
    }

    [Fact]
    public void Settings_VolumesAndLanguageSurviveRestart()
    {
        using var game = new Game();
        Hangar(game);
        game.Click("Canvas/Settings/SettingsBtn");
        Commands.Slide("SettingsWnd(Clone)/MusicVolumeSlider", 0.3f);
        Commands.Slide("SettingsWnd(Clone)/SoundsVolumeSlider", 0.6f);
        game.Click("SettingsWnd(Clone)/LanguageBtn");
        game.Click("SettingsWnd(Clone)/LanguageWnd/Panel/Russian");
        game.Until(() => game.Scene() == "Loading", "the game reset");

        // A fresh run, so the values read afterwards come from saved data.
        game.Start();
        game.ToHangar();
        game.Click("Canvas/Settings/SettingsBtn");
        // Slider values are compared to three decimals.
        Assert.Equal(0.3f, Commands.Find("SettingsWnd(Clone)/MusicVolumeSlider").GetComponent<Slider>().value, 3);
        Assert.Equal(0.6f, Commands.Find("SettingsWnd(Clone)/SoundsVolumeSlider").GetComponent<Slider>().value, 3);
        Assert.Equal(SystemLanguage.Russian, LocalizationManager.GetInstance().GetCurrentLanguage());
    }

    /// <summary>To the hangar with the hangar tutorial finished.</summary>
    static void Hangar(Game game)
    {
        game.ToHangar();
        HintController hints = UnityEngine.Object.FindObjectOfType<HintController>();
        // Only a fresh account is still in the tutorial. Its step is saved past the last hint, and
        // a restart resumes with the tutorial done.
        if (hints != null && UserManager.GetInstance().GetHangarCurrentHint() < hints.hangarHints.Length)
        {
            UserManager.GetInstance().SaveCurrentHint(hints.hangarHints.Length);
            game.Start();
            game.ToHangar();
        }
    }

    static void Rename(Game game, string name)
    {
        // The name window stays open after a rename, so it is opened only when it is not already
        // on screen.
        if (!game.Shows("NameWnd(Clone)"))
            game.Click("Canvas/Profile/ChangeNameBtn");
        // Editing must be enabled before the field accepts typing. The new name is sent only on
        // confirm.
        game.Click("NameWnd(Clone)/ChangeNicknameBtn");
        game.Type("NameWnd(Clone)/NicknameInput", name);
        game.Click("NameWnd(Clone)/ConfirmBtn");
    }

    static T Srv<T>(Game game, Func<Account, T> read)
    {
        // Reads the account with the client's current id while holding Server.Sync.
        lock (game.Server.Sync)
            return read(game.Server.FindAccount(UserManager.GetInstance().GetId()));
    }

    static string L(string key)
    {
        // Returns the text in the current language, so results change after a language switch.
        return LocalizationManager.GetInstance().GetText(key);
    }

    static string Label(string path)
    {
        return Commands.Find(path).GetComponent<Text>().text;
    }

    static GameObject Item(string list, int index)
    {
        // The item at that position among the list's children.
        return Commands.Find(list).transform.GetChild(index).gameObject;
    }

    /// <summary>A tap on one object of a list whose items share a name.</summary>
    static void Tap(GameObject target)
    {
        // A frame first, so that newly opened list items have run Start. The item's click handlers
        // are then called directly, because the items share a name and a path could not pick one
        // of them.
        Engine.Frame();
        foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        Engine.Frame();
    }
}
