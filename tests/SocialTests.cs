/*
 * Tests friends, private chat, squads and the leaderboard by driving the game's UI while second
 * players, the Player objects, connect to the same in-process server by its port. The players send
 * the protocol's C packets and wait for the S packets the server pushes to them. The game's side
 * is checked through its UserManager and its UI, and the server's side through accounts and squads
 * read under game.Server.Sync, because the server runs on its own thread. Each test starts from
 * Hangar, which saves the tutorial as done and logs in again so no hint is in the way.
 */
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 6 to 9: friends, chat, squad and leaderboard, with a second player over the protocol.</summary>
public class SocialTests
{
    /// <summary>
    /// Path prefix of the message box window, used for its Yes and Ok buttons.
    /// </summary>
    internal const string Box = "Canvas/MessageBox/Window/";

    internal static string T(string key)
    {
        // Expected texts go through the game's localization, so the checks match whatever language
        // is loaded.
        return LocalizationManager.GetInstance().GetText(key);
    }

    static int MyId()
    {
        return UserManager.GetInstance().GetId();
    }

    static Account Account(Game game, int id)
    {
        // Reads the account under the server's lock, because the server changes it on its own
        // thread.
        lock (game.Server.Sync)
            return game.Server.FindAccount(id);
    }

    /// <summary>Taps a button a frame after it shows, as Commands.Click does, then runs a frame.</summary>
    static void Press(Button button)
    {
        // Runs a frame first so a button that has only just appeared is fully set up; the
        // assertion then fails with the button's path if it is hidden or locked.
        Engine.Frame();
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, Commands.PathOf(button.transform) + " cannot be pressed");
        var data = new PointerEventData(EventSystem.current);
        foreach (IPointerClickHandler handler in button.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(data);
        Engine.Frame();
    }

    /// <summary>The shown player row under the panel whose nickname is name, or null.</summary>
    static PlayerShortInfoItem Row(string panel, string name)
    {
        // The row's path must contain "/panel/", so the same nickname can be looked for separately
        // in Search, Outgoing or FriendsList; the row is null until the list has drawn it.
        return Object.FindObjectsOfType<PlayerShortInfoItem>().FirstOrDefault(row => row.gameObject.activeInHierarchy
            && Commands.PathOf(row.transform).Contains("/" + panel + "/")
            && row.AvatarNicknamePrefab.GetComponent<AvatarNicknameScript>().NickName.text == name);
    }

    internal static void Confirm(Game game, string key)
    {
        // Waits for the box to show the localized text for the key before pressing Yes, so the
        // right question is the one answered.
        game.Until(() => game.Shows(T(key)), "the box " + key);
        game.Click(Box + "Yes");
    }

    static void Search(Game game, string name)
    {
        game.Type("Search/Input", name);
        game.Click("Search/Find");
    }

    /// <summary>The player asks, the game accepts through its own path: both are friends.</summary>
    static void Befriend(Game game, Player player)
    {
        // The player's request makes the game see the relationship as PendingIn; the game then
        // accepts through its own AddFriend, and the wait ends only once the server has the
        // friendship.
        player.Send(new CAddFriend(MyId()));
        game.Until(() => UserManager.GetInstance().GetUserFriendshipStatus(player.Id) == RelationCode.PendingIn, "the request of " + player.Name);
        UserManager.GetInstance().AddFriend(player.Id);
        game.Until(() => Account(game, MyId()).Friends.Contains(player.Id), "the friendship on the server");
    }

    /// <summary>A new account in the hangar with its tutorial done (the step the game saves).</summary>
    static Game Hangar()
    {
        // The first login creates the account, so the hint can be saved as past the last (done)
        // and the game logged in again without the tutorial.
        var game = new Game();
        game.ToHangar();
        UserManager.GetInstance().SaveCurrentHint(int.MaxValue);
        game.Start();
        game.ToHangar();
        return game;
    }

    [Fact]
    public void FriendsAreFoundAddedAcceptedShownAndRemoved()
    {
        using Game game = Hangar();
        using Player bravo = Player.Named(game.Server.Port, "Bravo");
        using Player charlie = Player.Named(game.Server.Port, "Charlie");
        // Gives Bravo 7 kills on the server, so the full profile later shows a value that was set
        // here.
        lock (game.Server.Sync)
            game.Server.FindAccount(bravo.Id).Kills = 7;

        // Opening the avatar opens the friends window, which is closed again at once, before the
        // list is opened from the squad panel.
        game.Click("Canvas/Avatar/AvatarBtn");
        game.Click("FriendsWnd(Clone)/Close");
        game.Click("Canvas/SquadPanel/Friends/Button");
        game.Until(() => game.Shows(T("NO_FRIENDS_TEXT")), "the empty friend list");
        // Searched in lower case, yet the row shown is "Bravo".
        Search(game, "bravo");
        game.Until(() => Row("Search", "Bravo") != null, "Bravo found");
        Assert.True(game.Shows(T("SEARCH_RESULT")));
        Press(Row("Search", "Bravo").AddButton);
        game.Until(() => Row("Outgoing", "Bravo") != null, "Bravo in the outgoing list");
        // After the request is sent, the server keeps it among Bravo's incoming requests.
        Assert.Contains(MyId(), Account(game, bravo.Id).PendingIn);

        // Bravo sending his own request back makes the two of them friends: the row moves from
        // Outgoing to FriendsList.
        bravo.Send(new CAddFriend(MyId()));
        game.Until(() => Row("FriendsList", "Bravo") != null && Row("Outgoing", "Bravo") == null, "Bravo a friend");

        charlie.Send(new CAddFriend(MyId()));
        // Charlie's unanswered request shows a count of 1 on the incoming badge.
        game.Until(() => Engine.Find("Canvas/SquadPanel/Friends/Incoming/Count").activeInHierarchy && game.Shows("Canvas/SquadPanel/Friends/Incoming/Count \"1\""), "the incoming badge");
        Search(game, "Charlie");
        game.Until(() => Row("Search", "Charlie") != null, "Charlie found");
        // Pressing Add on someone who has already asked accepts the request, and the incoming
        // badge goes away.
        Press(Row("Search", "Charlie").AddButton);
        game.Until(() => Row("FriendsList", "Charlie") != null, "Charlie accepted");
        Assert.Contains(charlie.Id, Account(game, MyId()).Friends);
        game.Until(() => !Engine.Find("Canvas/SquadPanel/Friends/Incoming").activeSelf, "the badge gone");

        // Pressing the nickname opens the friend's full profile, where the 7 kills set above and 0
        // flights appear.
        Press(Row("FriendsList", "Bravo").AvatarNicknamePrefab.GetComponent<Button>());
        game.Until(() => game.Shows("PlayerFullInfo(Clone)/Kills \"7\""), "Bravo's stats");
        Assert.True(game.Shows("PlayerFullInfo(Clone)/Flights \"0\""));
        game.Click("PlayerFullInfo(Clone)/Close");

        Press(Row("FriendsList", "Bravo").RemoveButton);
        Confirm(game, "DELETE_FRIEND_CONFIRMATION_MSG");
        game.Until(() => Row("FriendsList", "Bravo") == null, "Bravo removed");
        // Removing a friend clears the friendship on both accounts on the server.
        game.Until(() => !Account(game, MyId()).Friends.Contains(bravo.Id) && !Account(game, bravo.Id).Friends.Contains(MyId()), "the friendship gone on the server");

        Search(game, "Bravo");
        // Once the friendship is gone, Bravo's search row shows the Add button again.
        game.Until(() => Row("Search", "Bravo") != null && Row("Search", "Bravo").AddButton.gameObject.activeSelf, "Bravo found again");
        Press(Row("Search", "Bravo").AddButton);
        game.Until(() => Row("Outgoing", "Bravo") != null, "the new request");
        // Removing a row from Outgoing cancels the request, and the server no longer holds it for
        // Bravo.
        Press(Row("Outgoing", "Bravo").RemoveButton);
        Confirm(game, "DELETE_FRIEND_CONFIRMATION_MSG");
        game.Until(() => Row("Outgoing", "Bravo") == null && !Account(game, bravo.Id).PendingIn.Contains(MyId()), "the request cancelled");
    }

    [Fact]
    public void TheFriendsWindowOpenedAsSquadNewsArrivesListsItsFriends()
    {
        using Game game = Hangar();
        using Player bravo = Player.Named(game.Server.Port, "Bravo");
        // Bravo becomes a friend, then invites the game to his squad.
        Befriend(game, bravo);
        bravo.Send(new CInviteSquad(MyId()));
        game.Until(() => game.Shows(string.Format(T("SQ_JOIN_MESSAGE"), "Bravo")), "the join prompt");
        // One frame after the join prompt shows, the Yes button is pressed through Commands.Click,
        // which here runs no further frame.
        Engine.Frame();
        Commands.Click(Box + "Yes");
        // The squad's news is in (its members' names wait for the next frame) when the friends
        // window opens for the first time, with no frame between.
        Assert.True(SpinWait.SpinUntil(() => UserManager.GetInstance().GetThisPlayerSquadStatus() == SquadMemberStatus.Active, 20000), "joined Bravo's squad");
        // The console is redirected so that anything the game writes during the two frames can be
        // searched for "Exception"; the finally block puts the console back even if the click
        // fails.
        TextWriter console = System.Console.Out;
        var output = new StringWriter();
        System.Console.SetOut(output);
        try
        {
            Commands.Click("Canvas/SquadPanel/Friends/Button");
            Engine.Frame();
            Engine.Frame();
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.False(output.ToString().Contains("Exception"), output.ToString());
        game.Until(() => Row("FriendsList", "Bravo") != null, "Bravo's row");
    }

    [Fact]
    public void AnEmptySearchAndANameNobodyHasShowTheirMessages()
    {
        using Game game = Hangar();
        game.Click("Canvas/SquadPanel/Friends/Button");
        // An empty query and a name no account has each show their own localized message.
        Search(game, "");
        game.Until(() => game.Shows(T("FIND_USER_INPUT")), "the empty query message");
        Search(game, "Nobody");
        game.Until(() => game.Shows(T("SEARCH_RESULT_NOT_FOUND")), "the not-found message");
    }

    static void OpenFriends(Game game)
    {
        game.Click("Canvas/SquadPanel/Friends/Button");
    }

    static MessageItemScript Message(string text)
    {
        // Finds the active chat message whose text matches exactly, or null while it is not shown.
        return Object.FindObjectsOfType<MessageItemScript>().FirstOrDefault(item => item.gameObject.activeInHierarchy && item.MessageText.text == text);
    }

    static void Write(Game game, string text)
    {
        // A frame first lets the chat input that has just opened take the typed text.
        Engine.Frame();
        game.Type("ChatWnd(Clone)/ChatPanel/Input/Text", text);
        game.Click("ChatWnd(Clone)/ChatPanel/Input/Send");
    }

    [Fact]
    public void ChatWithAFriendKeepsMessagesCountsUnreadAndDeletes()
    {
        using Game game = Hangar();
        using Player bravo = Player.Named(game.Server.Port, "Bravo");
        Befriend(game, bravo);
        OpenFriends(game);
        game.Until(() => Row("FriendsList", "Bravo") != null, "Bravo's row");
        Press(Row("FriendsList", "Bravo").MessageButton);
        // The chat is ready once its input is active and the NoMessages placeholder is hidden.
        game.Until(() => Engine.Find("Canvas/ChatWnd(Clone)/ChatPanel/Input").activeInHierarchy && !Engine.Find("Canvas/ChatWnd(Clone)/ChatPanel/NoMessages").activeSelf, "the chat with Bravo");
        Write(game, "Hello");
        // The message goes through the server to Bravo as an SUserMessage.
        Assert.Equal("Hello", bravo.WaitFor<SUserMessage>().Message);
        game.Until(() => Message("Hello") != null, "my message shown");

        bravo.Send(new CSendUserMessage(MyId(), "Hi there"));
        // Bravo's reply appears in the chat and also as the summary's preview.
        game.Until(() => Message("Hi there") != null && game.Shows("Preview \"Hi there\""), "Bravo's answer and its summary");
        Assert.Equal("Bravo", Message("Hi there").Nickname.text);
        game.Click("ChatWnd(Clone)/Back");

        // A message that arrives while the chat is closed raises the unread badge to 1.
        bravo.Send(new CSendUserMessage(MyId(), "Later"));
        game.Until(() => game.Shows("Canvas/SquadPanel/Chat/Unread/Count \"1\""), "the unread badge");
        game.Click("Canvas/SquadPanel/Chat/Button");
        game.Until(() => Message("Later") != null && !Engine.Find("Canvas/SquadPanel/Chat/Unread").activeSelf, "the chat read");
        // The history keeps all three messages of the conversation: Hello, Hi there and Later.
        Assert.Equal(3, UserManager.GetInstance().GetUserChatHistory(bravo.Id).Count);

        game.Click("ChatWnd(Clone)/ChatPanel/DeleteChat");
        Confirm(game, "DELETE_CHAT_MB_TEXT");
        // Deleting the chat brings back the NoMessages placeholder, removes the summaries and
        // empties the history.
        game.Until(() => Engine.Find("Canvas/ChatWnd(Clone)/ChatPanel/NoMessages").activeSelf && Object.FindObjectsOfType<MessageSummaryItem>().Length == 0, "the chat deleted");
        Assert.Empty(UserManager.GetInstance().GetUserChatHistory(bravo.Id));
    }

    [Fact]
    public void AMessageToSomeoneNoLongerAFriendIsRefused()
    {
        using Game game = Hangar();
        using Player bravo = Player.Named(game.Server.Port, "Bravo");
        Befriend(game, bravo);
        // The first message is sent while the two are still friends, so the old chat still shows
        // it after the friendship ends.
        bravo.Send(new CSendUserMessage(MyId(), "Bye"));
        bravo.Send(new CDeleteFriend(MyId()));
        game.Until(() => UserManager.GetInstance().GetUserFriendshipStatus(bravo.Id) == RelationCode.None, "the friendship ended");
        game.Click("Canvas/SquadPanel/Chat/Button");
        game.Until(() => Message("Bye") != null, "the old chat");
        Write(game, "Wait");
        game.Until(() => game.Shows(T("USER_NOT_FRIEND_TEXT")), "the refusal");
        // The message to the former friend is refused and is not added to the history.
        Assert.DoesNotContain(UserManager.GetInstance().GetUserChatHistory(bravo.Id), m => m.Text == "Wait");
        bravo.Send(new CSendUserMessage(MyId(), "Still there?"));
        // The friends list reply only arrives after the server has handled that request; a second
        // of frames then follows before the checks.
        bravo.Send(new CGetFriendsList());
        bravo.WaitFor<SUpdateFriends>();
        Engine.RunSeconds(1);
        Assert.Null(bravo.Find<SUserMessage>());
        Assert.Null(Message("Still there?"));
        // The message from someone who is no longer a friend reaches neither Bravo nor the game,
        // and is not kept on the server for later.
        Assert.Empty(Account(game, MyId()).Messages);
    }

    [Fact]
    public void AMessageSentWhileOfflineArrivesAtTheNextLogin()
    {
        using Game game = Hangar();
        using Player bravo = Player.Named(game.Server.Port, "Bravo");
        Befriend(game, bravo);
        int me = MyId();
        // Stopping both managers takes the game offline, which the server shows through IsOnline.
        UserManager.GetInstance().Stop();
        NetworkManager.GetInstance().Stop();
        game.Until(() => !game.Server.IsOnline(me), "the game offline");
        bravo.Send(new CSendUserMessage(me, "While you were away"));
        // While the game is offline, the server keeps the message in the account's message list.
        game.Until(() => Account(game, me).Messages.Count == 1, "the message kept by the server");

        game.Start();
        game.ToHangar();
        // At the next login the kept message arrives with an unread count of 1, and the server's
        // list is emptied.
        game.Until(() => game.Shows("Canvas/SquadPanel/Chat/Unread/Count \"1\""), "the unread badge");
        Assert.Equal("While you were away", UserManager.GetInstance().GetUserChatHistory(bravo.Id)[0].Text);
        Assert.Empty(Account(game, me).Messages);
    }

    [Fact]
    public void ASquadIsJoinedChattedCalledToBattleAndLeft()
    {
        using Game game = Hangar();
        using Player bravo = Player.Named(game.Server.Port, "Bravo");
        using Player charlie = Player.Named(game.Server.Port, "Charlie");
        Befriend(game, bravo);
        OpenFriends(game);
        // The squad button only becomes interactable once Bravo is shown as online in the list.
        game.Until(() => Row("FriendsList", "Bravo") != null && Row("FriendsList", "Bravo").SquadButton.interactable, "Bravo online in the list");
        Press(Row("FriendsList", "Bravo").SquadButton);
        // The invite reaches Bravo with the game's own id as the leader.
        Assert.Equal(me(), bravo.WaitFor<SJoinSquadRequest>().LeaderId);
        bravo.Send(new CJoinSquad(QueryStatusCode.Ok));
        game.Until(() => UserManager.GetInstance().GetSquadMemberInfo(bravo.Id)?.status == SquadMemberStatus.Active, "Bravo in my squad");
        game.Until(() => Engine.Find("Canvas/LeaveSquad").activeSelf, "the leave button");
        game.Click("FriendsWnd(Clone)/Close");

        bravo.Send(new CSquadMessage("Go team"));
        game.Click("Canvas/SquadPanel/Chat/Button");
        game.Until(() => Message("Go team") != null, "the squad chat");
        // The squad chat has a single summary, with the default squad header as its title and no
        // callsign.
        AvatarNicknameScript squadChat = Object.FindObjectsOfType<MessageSummaryItem>().Single().AvatarNicknamePrefab.GetComponent<AvatarNicknameScript>();
        Assert.Equal(T("SQUAD_MESSAGE_HEADER_DEFAULT"), squadChat.NickName.text);
        Assert.False(squadChat.Callsign.gameObject.activeSelf);
        Write(game, "Ready");
        Assert.Equal("Ready", bravo.WaitFor<SSquadMessage>().Message);
        game.Click("ChatWnd(Clone)/Back");

        game.Click("Canvas/LeaveSquad");
        Confirm(game, "SQ_MB_LEAVE_SQUAD");
        // Leaving a squad of two ends it: the server no longer finds a squad for the game, and the
        // game shows its no-squad message.
        game.Until(() => game.Server.FindSquad(me()) == null && game.Shows(T("SQ_MB_NO_SQUAD")), "the squad ended");
        game.Click(Box + "Ok");

        bravo.Send(new CInviteSquad(me()));
        game.Until(() => game.Shows(string.Format(T("SQ_JOIN_MESSAGE"), "Bravo")), "the join prompt");
        game.Click(Box + "Yes");
        game.Until(() => UserManager.GetInstance().GetThisPlayerSquadStatus() == SquadMemberStatus.Active, "joined Bravo's squad");
        // Charlie never answers the call, so it waits out its time instead of flying once I answer.
        bravo.Send(new CInviteSquad(charlie.Id));
        charlie.WaitFor<SJoinSquadRequest>();
        charlie.Send(new CJoinSquad(QueryStatusCode.Ok));
        game.Until(() => Squad(game).Members.TryGetValue(charlie.Id, out SquadMemberStatus status) && status == SquadMemberStatus.Active, "Charlie in the squad");
        bravo.Send(new CJoinSquadBattle(QueryStatusCode.Ok));
        Confirm(game, "SQ_MB_LEADER_INIT_BATTLE");
        // The countdown shows while the game waits for the squad battle, and the server records
        // the game's answer as WaitingSquadBattle.
        game.Until(() => Engine.Find("Canvas/SquadBattleTimer").activeSelf && game.Shows("SquadBattleTimer \"00:"), "the countdown");
        game.Until(() => Squad(game).Members[me()] == SquadMemberStatus.WaitingSquadBattle, "my answer on the server");
        // Clearing Bravo's packets means the member info awaited next is the one that follows
        // leaving, not an earlier one.
        bravo.Clear();
        game.Click("Canvas/LeaveSquad");
        Confirm(game, "SQ_MB_LEAVE_SQUAD");
        // Leaving during the countdown tells the leader that the game's status is now None.
        Assert.Equal(SquadMemberStatus.None, bravo.WaitFor<SSquadMemberInfo>(m => m.UserId == me()).Status);
    }

    static int me()
    {
        return MyId();
    }

    static Server.Squad Squad(Game game)
    {
        // Reads under the server's lock the squad that the server finds for the game's id.
        lock (game.Server.Sync)
            return game.Server.FindSquad(MyId());
    }

    [Fact]
    public void AFullSquadAndARepeatedInviteAreRefused()
    {
        using Game game = Hangar();
        // Five friends are needed: four fill the squad with the leader, and the fifth is refused.
        var players = Enumerable.Range(0, 5).Select(i => Player.Named(game.Server.Port, "Wing" + i)).ToList();
        try
        {
            foreach (Player player in players)
                Befriend(game, player);
            OpenFriends(game);
            for (int i = 0; i < 5; i++)
            {
                string name = "Wing" + i;
                game.Until(() => Row("FriendsList", name) != null && Row("FriendsList", name).SquadButton.interactable, name + " online");
                Press(Row("FriendsList", name).SquadButton);
                if (i == 0)
                {
                    // After the first invite the squad info counts 2, the leader and Wing0, and
                    // Wing0's squad button is locked.
                    game.Until(() => UserManager.GetInstance().GetSquadInfo().Count() == 2, "Wing0 invited");
                    Assert.False(Row("FriendsList", "Wing0").SquadButton.interactable);
                    // Calls InviteToSquad again for Wing0 directly, past the locked button, so the
                    // repeated invite is refused with the already-in-squad message.
                    UserManager.GetInstance().InviteToSquad(players[0].Id);
                    game.Until(() => game.Shows(string.Format(T("SQ_ALREADY_IN_SQUAD_ERR"), "Wing0")), "the repeated invite refused");
                    game.Click(Box + "Ok");
                }
                if (i == 3)
                    game.Until(() => UserManager.GetInstance().GetSquadInfo().Count() == 5, "four invited and the leader");
            }
            game.Until(() => game.Shows(T("SQ_SQUAD_FULL_ERR")), "the full squad refused");
            // The game counts its invites before the server answers; the server's squad follows.
            game.Until(() => Squad(game)?.Members.Count == 5, "the leader and four invited on the server");
            // The server's squad has 5 members and never lists Wing4.
            Assert.False(Squad(game).Members.ContainsKey(players[4].Id));
            game.Until(() => players[0].Count<SJoinSquadRequest>() > 0, "Wing0's invite");
            // The repeated invite was not sent on, so Wing0 got exactly one join request.
            Assert.Equal(1, players[0].Count<SJoinSquadRequest>());
        }
        finally
        {
            players.ForEach(player => player.Dispose());
        }
    }

    [Fact]
    public void TheLeaderboardOrdersByPositionAndMarksMyRow()
    {
        using Game game = Hangar();
        // Four players score 50, 30, 20 and 10, and the game's account scores 15; logging in again
        // makes the hangar load the new scores.
        int[] scores = { 50, 30, 20, 10 };
        var players = scores.Select((score, i) => Player.Named(game.Server.Port, "Ace" + i)).ToList();
        try
        {
            lock (game.Server.Sync)
            {
                for (int i = 0; i < scores.Length; i++)
                    game.Server.FindAccount(players[i].Id).Score = scores[i];
                game.Server.FindAccount(MyId()).Score = 15;
            }
            game.Start();
            game.ToHangar();
            game.Click("Canvas/Profile/RaitingBtn");
            // The top three places show Ace0, Ace1 and Ace2, by score.
            game.Until(() => game.Shows("Leaderboard(Clone)/Top3/AvatarNickname/NickName \"Ace2\""), "the top three");
            Assert.True(game.Shows("Top1/AvatarNickname/NickName \"Ace0\""));
            Assert.True(game.Shows("Top2/AvatarNickname/NickName \"Ace1\""));
            Transform rows = Commands.Find("Leaderboard(Clone)/Scroll/Rows").transform;
            // The scroll list holds the two rows after the top three: the game's own row and then
            // Ace3.
            game.Until(() => rows.childCount == 2 && rows.GetChild(1).gameObject.activeSelf && rows.GetChild(0).gameObject.activeSelf, "the other rows");
            Assert.Equal(UserManager.GetInstance().GetName(), rows.GetChild(0).GetComponentInChildren<AvatarNicknameScript>().NickName.text);
            // With 15, the game's account comes fourth, between 20 and 10, and only its row shows
            // the Me mark.
            Assert.Equal("4", rows.GetChild(0).Find("Position").GetComponent<Text>().text);
            Assert.True(rows.GetChild(0).Find("Me").gameObject.activeSelf);
            Assert.Equal("Ace3", rows.GetChild(1).GetComponentInChildren<AvatarNicknameScript>().NickName.text);
            Assert.Equal("10", rows.GetChild(1).Find("Score").GetComponent<Text>().text);
            Assert.False(rows.GetChild(1).Find("Me").gameObject.activeSelf);
            Assert.False(Engine.Find("Canvas/Leaderboard(Clone)/Top1/Me").activeSelf);
            game.Click("Leaderboard(Clone)/Close");
            // Closing the leaderboard removes its cloned window from the scene.
            Assert.False(game.Has("Leaderboard(Clone)"));
        }
        finally
        {
            players.ForEach(player => player.Dispose());
        }
    }
}
