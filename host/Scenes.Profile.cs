// The hangar's profile windows (name and callsign, avatars, achievements), the daily bonus, the
// market, the settings window and the rate prompt, with the prefabs they instantiate.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Shows or hides Target: the host's stand-in for a button joined in the inspector to
    /// GameObject.SetActive. Its target is a component, so Instantiate aims the copy at the copy.
    /// </summary>
    public class ProfileSwitch : MonoBehaviour
    {
        public GameObject Target;
        public bool Show;

        /// <summary>
        /// Turns Target on or off; when showing it, Target is also moved to the end of its
        /// siblings, which makes Unity UI draw it above them.
        /// </summary>
        public void Apply()
        {
            Target.SetActive(Show);
            if (Show)
                Target.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Fills the profile, lobby and avatar parts of an already built hangar; those parts must exist
    /// before this runs, because their badges and prefab fields are read and written here.
    /// </summary>
    static partial void AddProfile(HangarParts hangar)
    {
        // Each badge gets the word "new" as its Text, so Commands.Screen lists it while it is
        // active.
        foreach (GameObject badge in new[] { hangar.Avatar.NewEventsIcon, hangar.Profile.NewAvatarsIcon, hangar.Profile.NewNicknameIcon })
            badge.AddComponent<Text>().text = "new";
        // These are stored as prefabs: the scripts instantiate copies of them when they open a
        // window.
        hangar.Profile.ChangeNameWndPrefab = ProfileArea.NameWindow().transform;
        hangar.Profile.AvatarSelectWndPrefab = ProfileArea.AvatarWindow().gameObject;
        hangar.Lobby.MarketPrefab = ProfileArea.MarketWindow().transform;
        ProfileArea.Achievements(hangar);
        ProfileArea.DailyBonus(hangar.Canvas);
        // The settings window is stored as a prefab, so the window on screen is a copy; that is
        // why its close button is a ProfileSwitch aimed at the window's own root.
        SettingsButtonScript settings = Ui.Add<SettingsButtonScript>("Settings", hangar.Canvas);
        settings.SettingsButton = Ui.Button("SettingsBtn", settings.transform);
        settings.SettingsPrefab = ProfileArea.SettingsWindow();
        settings.Canvas = hangar.Canvas;
        ProfileArea.RateUs(hangar.Canvas);
    }

    static class ProfileArea
    {
        /// <summary>
        /// Sets a public or non-public instance field by name; GetField returns null for a name it
        /// cannot find, and the SetValue call on that null then throws.
        /// </summary>
        static void Set(object script, string field, object value)
        {
            script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
        }

        /// <summary>A button under parent that shows (or hides) target.</summary>
        internal static Button Switch(string name, Transform parent, GameObject target, bool show)
        {
            // The ProfileSwitch sits on the button's own object, so a copy of a prefab holding
            // this button switches its own copy of target.
            Button button = Ui.Button(name, parent);
            ProfileSwitch action = button.gameObject.AddComponent<ProfileSwitch>();
            action.Target = target;
            action.Show = show;
            button.onClick.AddListener(action.Apply);
            return button;
        }

        /// <summary>A child with a Text, used as a mark that shows a word while active.</summary>
        static GameObject Mark(string name, Transform parent, string word, bool active = true)
        {
            // The word shows only while the mark is active, and active defaults to true.
            GameObject mark = Ui.Text(name, parent, word).gameObject;
            mark.SetActive(active);
            return mark;
        }

        /// <summary>A button on the prefab root joined to a handler of its script, as the inspector does.</summary>
        static void RootButton(Component script, UnityEngine.Events.UnityAction onClick)
        {
            // The Button is added to the script's own object, so clicking a copy of the prefab
            // calls the handler of that copy.
            script.gameObject.AddComponent<Button>().onClick.AddListener(onClick);
        }

        public static NameWnd NameWindow()
        {
            NameWnd window = Ui.Prefab<NameWnd>("NameWnd");
            Ui.Button("CloseBtn", window.transform, window.CloseWnd);

            CallsignItem item = Engine.MakePrefab("CallsignItem").AddComponent<CallsignItem>();
            item.SelectedMark = Mark("SelectedMark", item.transform, "selected");
            item.LockedMark = Mark("LockedMark", item.transform, "locked");
            Ui.Fill(item);
            // CallsignItemPrefab is set by reflection, which reaches the field whether it is
            // public or not.
            Set(window, "CallsignItemPrefab", item);
            return window;
        }

        public static AvatarSelectWndScript AvatarWindow()
        {
            AvatarSelectWndScript window = Engine.MakePrefab("AvatarSelectWnd").AddComponent<AvatarSelectWndScript>();
            window.ContentScrollRect = Ui.Add<ScrollRect>("Scroll", window.transform);
            window.ScrollContent = Ui.Obj("ScrollContent", window.ContentScrollRect.transform).transform;
            // NewAvatarsIcon is a Mark reading "new", so Commands.Screen lists it only while the
            // icon is active.
            window.NewAvatarsIcon = Mark("NewAvatarsIcon", window.transform, "new");
            Ui.Fill(window);
            // The two tabs are joined to the window's own handlers for default avatars and custom
            // avatars.
            Ui.Button("DefaultTab", window.transform, window.ShowDefaultAvatars);
            Ui.Button("BonusTab", window.transform, window.ShowCustomAvatars);

            AvatarWndItemScript item = Engine.MakePrefab("AvatarItem").AddComponent<AvatarWndItemScript>();
            RootButton(item, item.ItemClicked);
            item.UnavailablePanel = Mark("UnavailablePanel", item.transform, "locked");
            // The level text is a child of UnavailablePanel, so it hides whenever the locked mark
            // hides.
            item.AvailableLevelText = Ui.Text("AvailableLevelText", item.UnavailablePanel.transform);
            item.SelectedIconPanel = Mark("SelectedIconPanel", item.transform, "selected");
            item.BonusHintPanel = Ui.Obj("BonusHintPanel", item.transform);
            item.BonusHintText = Ui.Text("BonusHintText", item.BonusHintPanel.transform);
            item.BuyAvatarBtn = Ui.Button("BuyAvatarBtn", item.transform);
            // The buy button's label is the Text that Ui.Button made inside it, kept so the item
            // can change its wording.
            item.BuyAvatarBtnText = item.BuyAvatarBtn.GetComponentInChildren<Text>();
            Ui.Fill(item);
            window.AvatarItemPrefab = item.gameObject;
            return window;
        }

        public static MarketWnd MarketWindow()
        {
            MarketWnd market = Engine.MakePrefab("MarketWnd").AddComponent<MarketWnd>();
            market.IAPPanel = Ui.Obj("IAPPanel", market.transform);
            market.ExchangePanel = Ui.Obj("ExchangePanel", market.transform);
            market.IAPScrollContent = Ui.Obj("Content", market.IAPPanel.transform).transform;
            market.ExchangeScrollContent = Ui.Obj("Content", market.ExchangePanel.transform).transform;
            Ui.Fill(market);
            // The group keeps IAPToggle and ExchangeToggle exclusive, and each toggle's value
            // drives its own panel's SetActive, so switching tabs shows one panel and hides the
            // other.
            ToggleGroup tabs = market.gameObject.AddComponent<ToggleGroup>();
            market.IAPToggle.group = tabs;
            market.ExchangeToggle.group = tabs;
            market.IAPToggle.onValueChanged.AddListener(market.IAPPanel.SetActive);
            market.ExchangeToggle.onValueChanged.AddListener(market.ExchangePanel.SetActive);
            // Closing hides the market's root object instead of destroying it.
            Switch("CloseBtn", market.transform, market.gameObject, false);

            MarketIAPItemScript gold = Ui.Prefab<MarketIAPItemScript>("GoldItem");
            RootButton(gold, gold.OnItemClicked);
            market.IAPItemPrefab = gold;
            MarketExchangeItemScript exchange = Ui.Prefab<MarketExchangeItemScript>("ExchangeItem");
            RootButton(exchange, exchange.OnItemClicked);
            market.ExchangeItemPrefab = exchange;
            return market;
        }

        /// <summary>
        /// The achievements are one of the player's own panels that the avatar opens (the avatar
        /// carries their badge): a panel of the social window's normal mode. Without that window
        /// the panel hangs on the canvas, opened by its own button.
        /// </summary>
        public static void Achievements(HangarParts hangar)
        {
            // The panel goes inside the friends window prefab when the avatar has one, otherwise
            // straight onto the canvas; the third argument makes it active only in the first case.
            FriendsWndController friends = hangar.Avatar.FriendsWindowPrefab;
            Transform parent = friends != null ? friends.transform : hangar.Canvas;
            AchievementPanel panel = Ui.Add<AchievementPanel>("Achievements", parent, friends != null);
            panel.AchievementsHeaderText = Ui.Text("Header", panel.transform);
            panel.AchievementsScroll = Ui.Add<ScrollRect>("Scroll", panel.transform);
            panel.Content = Ui.Obj("Content", panel.AchievementsScroll.transform).AddComponent<RectTransform>();
            panel.AchPanel = Ui.Obj("List", panel.Content).transform;
            if (friends != null)
            {
                // A null NormalModePanels is treated as empty before the panel is appended, so the
                // friends window switches the panel together with its other normal mode panels.
                var normal = new System.Collections.Generic.List<GameObject>(friends.NormalModePanels ?? new GameObject[0]);
                normal.Add(panel.gameObject);
                friends.NormalModePanels = normal.ToArray();
            }
            else
            {
                // On the canvas, one button opens the panel and a button inside the panel closes
                // it again.
                Switch("AchievementsBtn", hangar.Canvas, panel.gameObject, true);
                Switch("CloseBtn", panel.transform, panel.gameObject, false);
            }

            AchievementItem item = Engine.MakePrefab("AchievementItem").AddComponent<AchievementItem>();
            item.gameObject.AddComponent<RectTransform>();
            item.Progress = Ui.Fill(Ui.Add<ProgressBar>("Progress", item.transform));
            // Three level images are made, named Level0 to Level2.
            item.lvlImages = new Image[3];
            for (int i = 0; i < item.lvlImages.Length; i++)
                item.lvlImages[i] = Ui.Add<Image>("Level" + i, item.transform);
            Ui.Fill(item);
            // GetRewardBtn is the button that Ui.Fill put on the item, given the label "Get".
            item.GetRewardBtn.GetComponentInChildren<Text>().text = "Get";
            panel.AchPrefab = item;
        }

        /// <summary>
        /// The daily bonus object: active in the scene, so HintController finds it and keeps it off
        /// until the hints are done; its window opens when the server has a bonus waiting.
        /// </summary>
        public static void DailyBonus(Transform canvas)
        {
            DailyBonusWnd bonus = Ui.Add<DailyBonusWnd>("DailyBonus", canvas);
            // Only Window starts hidden, and RewardPanel is hidden again inside it, so the rewards
            // stay off until they are shown.
            bonus.Window = Ui.Obj("Window", bonus.transform, false);
            Transform window = bonus.Window.transform;
            bonus.DayText = Ui.Text("DayText", window);
            bonus.ClaimButton = Ui.Button("ClaimButton", window);
            bonus.RewardPanel = Ui.Obj("RewardPanel", window, false);
            bonus.CreditsText = Ui.Text("CreditsText", bonus.RewardPanel.transform);
            bonus.GoldText = Ui.Text("GoldText", bonus.RewardPanel.transform);
            bonus.LootText = Ui.Text("LootText", bonus.RewardPanel.transform);
            bonus.CloseButton = Ui.Button("CloseButton", window);
        }

        public static GameObject SettingsWindow()
        {
            UserSettingsScript settings = Engine.MakePrefab("SettingsWnd").AddComponent<UserSettingsScript>();
            settings.AlreadySignedInPanel = Mark("AlreadySignedInPanel", settings.transform, "signed in");
            Ui.Fill(settings);
            SettingsHelpPanel help = Ui.Add<SettingsHelpPanel>("Help", settings.transform);
            Ui.Button("SupportBtn", help.transform, help.SendSupportEmail);
            // The language button shows the parent of the language script rather than the script's
            // own object, and the button sits in the settings prefab so each copy opens its own
            // language window.
            LanguageWndScript language = LanguageWindow(settings.transform, true);
            Switch("LanguageBtn", settings.transform, language.transform.parent.gameObject, true);
            Switch("CloseBtn", settings.transform, settings.gameObject, false);
            return settings.gameObject;
        }

        public static void RateUs(Transform canvas)
        {
            RateUsController rate = Ui.Add<RateUsController>("RateUs", canvas);
            // The prompt's panel starts hidden, with its text and both buttons inside it, so all
            // of them appear together.
            rate.RatePanel = Ui.Obj("RatePanel", rate.transform, false).transform;
            Ui.Text("Text", rate.RatePanel, "Rate the game?");
            rate.RateBtn = Ui.Button("RateBtn", rate.RatePanel);
            rate.NotNow = Ui.Button("NotNow", rate.RatePanel);
        }
    }
}
