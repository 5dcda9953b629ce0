// The hangar's social parts as Unity's scene and prefabs hold them: the friends button and window,
// a player's row and full info, the chat button and window, and the leaderboard.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the hangar's social interface under the hangar canvas and hands it to the hangar's
    /// scripts. Build creates one player full-info prefab first and passes it down to every
    /// builder, so the friends window, the chat window and the leaderboard all open the same
    /// full-info panel. PlayerRow, AvatarNickname and RaitingRow can either create standalone
    /// prefabs or attach children under an existing object. Scripts whose fields are not publicly
    /// exposed are filled by field name through reflection in Set.
    /// </summary>
    static partial void AddSocial(HangarParts hangar)
    {
        Social.Build(hangar);
    }

    /// <summary>The social area's builders, apart from the other areas' helpers.</summary>
    static class Social
    {
        public static void Build(HangarParts hangar)
        {
            Transform canvas = hangar.Canvas;
            // The full-info prefab must exist before any row or avatar widget is built, because
            // each of them stores it as the panel its click opens.
            PlayerFullInfoScript fullInfo = FullInfoPrefab();
            // The hangar tutorial (HintController) hides this panel until its squad hint.
            Transform panel = Ui.Obj("SquadPanel", canvas).transform;

            FriendsButtonScript friends = Ui.Add<FriendsButtonScript>("Friends", panel);
            friends.WindowCanvas = canvas;
            // The counter object gets its "Count" text right after it is created, and the chat
            // button's unread object below follows the same pattern.
            friends.FriendsWindowButton = Labelled(Ui.Button("Button", friends.transform), "Friends");
            friends.IncomingFriendsCounter = Ui.Obj("Incoming", friends.transform);
            Ui.Text("Count", friends.IncomingFriendsCounter.transform);
            friends.FriendsWindowPrefab = FriendsWindowPrefab(fullInfo);
            // The hangar avatar opens the same friends window prefab as the Friends button, so
            // both always show the same window.
            hangar.Avatar.FriendsWindowPrefab = friends.FriendsWindowPrefab;
            Labelled(Ui.Button("AvatarBtn", hangar.Avatar.transform, hangar.Avatar.OnAvatarClick), "Avatar");

            ChatButtonScript chat = Ui.Add<ChatButtonScript>("Chat", panel);
            chat.HangarUI = canvas;
            chat.ChatButton = Labelled(Ui.Button("Button", chat.transform), "Chat");
            chat.UnreadMessagesObject = Ui.Obj("Unread", chat.transform);
            Ui.Text("Count", chat.UnreadMessagesObject.transform);
            chat.ChatWindowPrefab = ChatWindowPrefab(fullInfo);

            hangar.Profile.LeaderboardPrefab = LeaderboardPrefab(fullInfo);
        }

        /// <summary>
        /// Sets the first Text found on the button or its children, then returns the button so a
        /// label can wrap the creating call.
        /// </summary>
        static Button Labelled(Button button, string label)
        {
            button.GetComponentInChildren<Text>().text = label;
            return button;
        }

        /// <summary>
        /// Used for fields these scripts do not expose publicly. It looks up only instance fields
        /// by exact name, so if a field is renamed, GetField returns null and the SetValue call
        /// throws.
        /// </summary>
        static void Set(object script, string field, object value)
        {
            script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
        }

        /// <summary>
        /// The avatar, name, level, callsign and rating icon widget (a chat's item has no rating icon);
        /// a click opens the player's full info.
        /// </summary>
        static AvatarNicknameScript AvatarNickname(Transform parent, PlayerFullInfoScript fullInfo, bool raiting = true)
        {
            AvatarNicknameScript avatar = Ui.Add<AvatarNicknameScript>("AvatarNickname", parent);
            avatar.Avatar = avatar.gameObject.AddComponent<Image>();
            avatar.OnLineImage = Ui.Add<Image>("Online", avatar.transform);
            avatar.NickName = Ui.Text("NickName", avatar.transform);
            avatar.Level = Ui.Text("Level", Ui.Obj("LevelBox", avatar.transform).transform);
            Ui.Fill(avatar);
            // A chat summary passes false. The icon is removed only after Ui.Fill, the only call
            // before this point that could have set RaitingImg. DestroyImmediate removes it from
            // the prefab at once, and nulling the field leaves the script with no reference to the
            // destroyed object.
            if (!raiting)
            {
                Object.DestroyImmediate(avatar.RaitingImg.gameObject);
                avatar.RaitingImg = null;
            }
            avatar.PlayerFullInfoPrefab = fullInfo;
            // The click handler sits on the widget's own object, so the whole widget is one click
            // area that opens PlayerFullInfoPrefab.
            avatar.gameObject.AddComponent<Button>().onClick.AddListener(avatar.OnAvatarClick);
            return avatar;
        }

        /// <summary>A player's row: the avatar widget and the friend, message and squad buttons.</summary>
        static PlayerShortInfoItem PlayerRow(Transform parent, PlayerFullInfoScript fullInfo, string name = "PlayerRow")
        {
            // With a null parent the row becomes a standalone prefab for lists to clone. Otherwise
            // it is a fixed child, like the row inside the full info or the search result.
            GameObject root = parent == null ? Engine.MakePrefab(name) : Ui.Obj(name, parent);
            PlayerShortInfoItem row = root.AddComponent<PlayerShortInfoItem>();
            row.AvatarNicknamePrefab = AvatarNickname(root.transform, fullInfo).gameObject;
            row.AddButton = Labelled(Ui.Button("Add", root.transform), "Add");
            row.RemoveButton = Labelled(Ui.Button("Remove", root.transform), "Remove");
            row.MessageButton = Labelled(Ui.Button("Message", root.transform), "Message");
            row.SquadButton = Labelled(Ui.Button("Squad", root.transform), "Squad");
            return row;
        }

        static PlayerFullInfoScript FullInfoPrefab()
        {
            GameObject root = Engine.MakePrefab("PlayerFullInfo");
            PlayerFullInfoScript full = root.AddComponent<PlayerFullInfoScript>();
            full.ShortInfoItemScript = PlayerRow(root.transform, null);
            full.ShipImage = Ui.Add<Image>("Ship", root.transform);
            full.FlightsCountText = Ui.Text("Flights", root.transform);
            full.KillsCountText = Ui.Text("Kills", root.transform);
            full.DeathsCountText = Ui.Text("Deaths", root.transform);
            full.RaitingImg = Ui.Add<Image>("RaitingImg", root.transform);
            full.PositionText = Ui.Text("Position", root.transform);
            Labelled(Ui.Button("Close", root.transform, full.OnClose), "Close");
            // This points the inner row's avatar back at the full-info prefab itself. Clicking the
            // avatar inside the full info therefore opens the same panel, and this line must come
            // after full has been created.
            full.ShortInfoItemScript.AvatarNicknamePrefab.GetComponent<AvatarNicknameScript>().PlayerFullInfoPrefab = full;
            return full;
        }

        static FriendsWndController FriendsWindowPrefab(PlayerFullInfoScript fullInfo)
        {
            GameObject root = Engine.MakePrefab("FriendsWnd");
            FriendsWndController window = root.AddComponent<FriendsWndController>();
            window.CloseButton = Labelled(Ui.Button("Close", root.transform), "Close");
            // One standalone row prefab serves both the friends list and the outgoing-requests
            // panel.
            GameObject rowPrefab = PlayerRow(null, fullInfo).gameObject;

            FriendsListPanel list = Ui.Add<FriendsListPanel>("FriendsList", root.transform);
            list.ShortInfoPrefab = rowPrefab;
            list.Content = Ui.Obj("Content", list.transform);
            list.NoFriendsText = Ui.Text("NoFriends", list.transform);
            window.FriendsList = list;

            OutRequestsPanel outgoing = Ui.Add<OutRequestsPanel>("Outgoing", root.transform);
            outgoing.ShortInfoPrefab = rowPrefab;
            outgoing.Content = Ui.Obj("Content", outgoing.transform);
            outgoing.NoOutgoingText = Ui.Text("NoOutgoing", outgoing.transform, "No outgoing requests");

            SearchUserScript search = Ui.Add<SearchUserScript>("Search", root.transform);
            search.SearchInput = Ui.Add<InputField>("Input", search.transform);
            search.SearchButton = Labelled(Ui.Button("Find", search.transform), "Find");
            search.ErrorText = Ui.Text("Result", search.transform);
            search.InfoText = Ui.Text("Info", search.transform, "Type a pilot's name");
            // Search shows a single result, so it gets a fixed child row named "Found" rather than
            // a prefab.
            search.PlayerShortInfoItemControl = PlayerRow(search.transform, fullInfo, "Found");

            // Normal mode and squad mode show only the friends list. Friends mode adds the
            // outgoing-requests and search panels.
            window.NormalModePanels = new[] { list.gameObject };
            window.FriendsModePanels = new[] { list.gameObject, outgoing.gameObject, search.gameObject };
            window.SquadModePanels = new[] { list.gameObject };
            return window;
        }

        static GameObject ChatWindowPrefab(PlayerFullInfoScript fullInfo)
        {
            GameObject root = Engine.MakePrefab("ChatWnd");
            ChatWindowScript window = root.AddComponent<ChatWindowScript>();
            window.BackButton = Labelled(Ui.Button("Back", root.transform), "Back");

            // The message item is its own prefab, which the messages script clones for each
            // message. Its vertical layout stacks the nickname, text and time.
            GameObject itemRoot = Engine.MakePrefab("Message");
            itemRoot.AddComponent<VerticalLayoutGroup>();
            MessageItemScript item = itemRoot.AddComponent<MessageItemScript>();
            item.Nickname = Ui.Text("Nickname", itemRoot.transform);
            item.MessageText = Ui.Text("Text", itemRoot.transform);
            item.MessageTime = Ui.Text("Time", itemRoot.transform);

            Transform panel = Ui.Obj("ChatPanel", root.transform).transform;
            RectTransform layout = Ui.Add<RectTransform>("Layout", panel);
            ChatMessagesScrollScript messages = Ui.Add<ChatMessagesScrollScript>("Messages", layout);
            messages.ChatMessagesLayout = layout;
            messages.MessageItemPrefab = itemRoot;
            messages.NoMessagesInfo = Ui.Text("NoMessages", panel, "No messages yet");
            messages.DeleteChatButton = Labelled(Ui.Button("DeleteChat", panel), "Delete chat");
            messages.ChatScrollBar = Ui.Add<ScrollRect>("Scroll", panel);
            messages.ChatScrollBar.content = layout;
            ChatInputPanelScript input = Ui.Add<ChatInputPanelScript>("Input", panel);
            input.MessageInput = Ui.Add<InputField>("Text", input.transform);
            input.SendMessageButton = Labelled(Ui.Button("Send", input.transform), "Send");
            // The messages view gets the input panel as a reference.
            messages.InputPanel = input;

            // Each chat in the list is a clickable summary whose avatar has no rating icon, as
            // AvatarNickname is called with false. Its unread and selected markers are text
            // objects rather than images.
            GameObject summaryRoot = Engine.MakePrefab("Chat");
            summaryRoot.AddComponent<Button>();
            MessageSummaryItem summaryItem = summaryRoot.AddComponent<MessageSummaryItem>();
            summaryItem.AvatarNicknamePrefab = AvatarNickname(summaryRoot.transform, fullInfo, false).gameObject;
            summaryItem.MessagePreview = Ui.Text("Preview", summaryRoot.transform);
            summaryItem.UnreadImage = Ui.Text("Unread", summaryRoot.transform, "new").gameObject;
            summaryItem.SelectedImage = Ui.Text("Selected", summaryRoot.transform, ">").gameObject;

            MessageSummaryScript summary = Ui.Add<MessageSummaryScript>("Chats", root.transform);
            summary.SummaryItemPrefab = summaryItem;
            summary.Content = Ui.Obj("Content", summary.transform).transform;
            // Linking the summary list to the messages view lets selecting a chat drive what the
            // messages panel shows.
            summary.ChatMessages = messages;
            // The window's root object is returned rather than the ChatWindowScript, and the chat
            // button stores it as its window prefab.
            return root;
        }

        static GameObject LeaderboardPrefab(PlayerFullInfoScript fullInfo)
        {
            GameObject root = Engine.MakePrefab("Leaderboard");
            RaitingWnd window = root.AddComponent<RaitingWnd>();
            // The Close control comes from ProfileArea.Switch, which is given the leaderboard root
            // itself and false.
            Labelled(ProfileArea.Switch("Close", root.transform, root, false), "Close");
            Set(window, "Top1", RaitingRow(root.transform, "Top1", fullInfo));
            Set(window, "Top2", RaitingRow(root.transform, "Top2", fullInfo));
            Set(window, "Top3", RaitingRow(root.transform, "Top3", fullInfo));
            ScrollRect scroll = Ui.Add<ScrollRect>("Scroll", root.transform);
            RectTransform rows = Ui.Add<RectTransform>("Rows", scroll.transform);
            scroll.content = rows;
            Set(window, "scroll", scroll);
            Set(window, "RaitingPanel", rows);
            Set(window, "RaitingItemPrefab", RaitingRow(null, "Row", fullInfo));
            return root;
        }

        static RaitingItem RaitingRow(Transform parent, string name, PlayerFullInfoScript fullInfo)
        {
            // The same split as PlayerRow applies: a null parent gives a standalone prefab, and a
            // parent gives a fixed child.
            GameObject root = parent == null ? Engine.MakePrefab(name) : Ui.Obj(name, parent);
            RaitingItem row = root.AddComponent<RaitingItem>();
            Set(row, "PositionText", Ui.Text("Position", root.transform));
            Set(row, "AvatarNickname", AvatarNickname(root.transform, fullInfo));
            Set(row, "ScoreText", Ui.Text("Score", root.transform));
            Set(row, "RaitingIcon", Ui.Add<Image>("RaitingIcon", root.transform));
            // The highlight is the "(you)" text's transform, stored in a Transform field rather
            // than as a Text.
            Set(row, "CurrentPlayerHighlight", Ui.Text("Me", root.transform, "(you)").transform);
            return row;
        }
    }
}
