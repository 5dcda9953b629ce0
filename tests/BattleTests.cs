/*
 * Runs battles end to end against the in-process server. Each test makes a Game, reaches the
 * hangar with its tutorial finished, joins a battle, and then acts through UI clicks or direct
 * ShipScript.Hit calls. Waits go through game.Until, which runs frames until a condition holds.
 * Checks read both the client's battle data and the server's rooms and accounts, the server side
 * under Server.Sync. PlayMove ties each click to the server's MovesPlayed count, so a test knows a
 * move has finished before it looks at the outcome. ProfileTests also uses Join.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// The move button serves both as the signal that the client is ready for a move (when it is
    /// interactable) and as the action that sends the move.
    /// </summary>
    const string MoveButton = "Canvas/Controls/ControlPanel/MoveButton";
    const string ResultWnd = "Canvas/ResultWnd";

    /// <summary>
    /// The client's battle data is null outside a battle, so conditions that may run before the
    /// battle starts check for null first.
    /// </summary>
    static Battle Data()
    {
        return UserManager.GetInstance().GetBattleData();
    }

    /// <summary>
    /// This is the server's room for this account, read under Server.Sync. It is null once the
    /// server has closed the battle, as the destroyed-ship test asserts, so callers must allow for
    /// null.
    /// </summary>
    static Server.BattleRoom Room(Game game)
    {
        lock (game.Server.Sync)
            return game.Server.FindBattle(UserManager.GetInstance().GetId());
    }

    /// <summary>Joins from the hangar and waits for the battle in progress with every ship on the map.</summary>
    internal static void Join(Game game)
    {
        Hangar(game);
        game.Click("Canvas/Join");
        // Leaving the hangar is not enough: the wait also needs the client's state to be
        // InProgress and every player's ship to be spawned, because the tests immediately look up
        // ships and enemies.
        game.Until(() => game.Scene() != "Hangar" && Data() != null && Data().CurrentState == Battle.State.InProgress
            && Data().Players.All(p => p.Ship != null), "the battle in progress");
        // Only once the move button is interactable can the first move be sent, so PlayMove and
        // clicks after Join do not go to a disabled button.
        game.Until(() => Engine.Find(MoveButton).GetComponent<Button>().interactable, "the move button");
    }

    /// <summary>To the hangar with the hangar tutorial finished (it locks the Join button).</summary>
    static void Hangar(Game game)
    {
        game.ToHangar();
        HintController hints = Object.FindObjectOfType<HintController>();
        // Only a fresh account is still in the hangar tutorial. The step is saved past the last
        // hint and the game is restarted, so it resumes with the tutorial done and Join unlocked.
        if (hints != null && UserManager.GetInstance().GetHangarCurrentHint() < hints.hangarHints.Length)
        {
            UserManager.GetInstance().SaveCurrentHint(hints.hangarHints.Length);
            game.Start();
            game.ToHangar();
        }
    }

    static ShipScript Ship(PlayerBattleInfo player)
    {
        // The ShipScript sits on a child of the player's ship object, not on the ship object
        // itself.
        return player.Ship.GetComponentInChildren<ShipScript>();
    }

    static PlayerBattleInfo Enemy()
    {
        // The first player on a different team from ours. First throws if the battle has no such
        // player.
        return Data().Players.First(p => p.TeamId != Data().PlayerTeamId);
    }

    /// <summary>A shell flying along the given direction.</summary>
    internal static Transform Shell(Vector3 direction)
    {
        Transform shell = new GameObject("Shell").transform;
        // LookRotation with forward as the z axis turns the shell's up axis along the given
        // direction. This matches the ships, whose heading the tests read from transform.up.
        shell.rotation = Quaternion.LookRotation(Vector3.forward, direction);
        return shell;
    }

    /// <summary>Presses the move button and waits until the move has been played.</summary>
    static void PlayMove(Game game)
    {
        // The count is taken before the click. A missing room counts as zero moves.
        int played = Room(game) == null ? 0 : Room(game).MovesPlayed;
        game.Click(MoveButton);
        // The wait also ends when the room has gone, because the move that was just played can end
        // the battle, after which FindBattle returns null.
        game.Until(() => Room(game) == null || Room(game).MovesPlayed > played, "the move played");
    }

    static bool ResultShown()
    {
        GameObject window = Engine.Find(ResultWnd);
        // Both conditions are required: the window must exist, and it must be active in the
        // hierarchy, so an inactive parent also counts as not shown.
        return window != null && window.activeInHierarchy;
    }

    [Fact]
    public void JoinFightAndBackToHangar()
    {
        using var game = new Game();
        Hangar(game);
        int id = UserManager.GetInstance().GetId();
        lock (game.Server.Sync)
            game.Server.FindAccount(id).Exp = 450;
        // Rate points are banked before the fight so that the rate prompt is due when the player
        // returns to the hangar.
        UserManager.GetInstance().BattleRatePoints(15);
        Join(game);
        Assert.NotEmpty(Engine.Find("Canvas/Controls/MapHeader/Header").GetComponent<Text>().text);
        // Moves are played until the battle ends on its own. Each round waits either for the
        // result or for the move button to become ready again, so no click is sent while a move is
        // still running.
        while (!ResultShown())
        {
            game.Until(() => ResultShown() || Engine.Find(MoveButton).GetComponent<Button>().interactable, "the next move");
            if (!ResultShown())
                PlayMove(game);
        }
        // The result window can appear before the client's state switches to Finished, so this
        // wait comes before the results are compared.
        game.Until(() => Data().CurrentState == Battle.State.Finished, "the battle's end");
        // The server keeps the last result for each account id, and the window's money label must
        // show the same number.
        Battle.Result result = game.Server.LastResults[id];
        Assert.Equal(result.money.ToString(), Engine.Find(ResultWnd + "/Money").GetComponent<Text>().text);

        game.Click(ResultWnd + "/ToHangarBtn");
        game.Until(() => game.Scene() == "Hangar" && Engine.Find("Canvas/NewLevel") != null, "the hangar");
        lock (game.Server.Sync)
            Assert.True(game.Server.FindAccount(id).Level >= 2);
        // The level-up window is expected because the account has passed level 1 on the server.
        game.Until(() => Engine.Find("Canvas/NewLevel").GetComponent<NewLevelWnd>().Panel.gameObject.activeInHierarchy, "the level-up window");
        Assert.True(game.Has("Canvas/RateUs/RatePanel"));
        // Join stays usable while the rate prompt is open.
        Assert.True(Engine.Find("Canvas/Join").GetComponent<Button>().interactable);
        // Once rated, no number of kills brings the prompt back.
        game.Click("Canvas/RateUs/RatePanel/RateBtn");
        UserManager.GetInstance().BattleRatePoints(30);
        Assert.False(UserManager.GetInstance().Need2ShowRate());
    }

    [Fact]
    public void ArmourDependsOnHitSide()
    {
        using var game = new Game();
        Join(game);
        PlayerBattleInfo enemy = Enemy();
        ShipScript ship = Ship(enemy);
        // The enemy ship faces along its up axis. Each shell below is aimed relative to that
        // heading.
        Vector3 heading = ship.transform.up;
        // Three hits on one ship, each with its own owner index (255, 254, 253), so that
        // DamageData keeps the damage from each hit apart. A shell flying against the heading
        // strikes the front, a shell flying across it (heading crossed with the z axis) strikes
        // the side, and a shell flying along the heading strikes the rear.
        ship.Hit(100f, -10f, 255, Shell(-heading));
        ship.Hit(100f, -10f, 254, Shell(Vector3.Cross(heading, Vector3.forward)));
        ship.Hit(100f, -10f, 253, Shell(heading));
        // The expected damage is 100 reduced by the armour percentage. For example, Front = 40
        // gives 100 × (1 − 0.4) = 60. Values are compared to three decimals.
        Assert.Equal(100f * (1f - ship.armor.Front / 100f), enemy.DamageData[255], 3);
        Assert.Equal(100f * (1f - ship.armor.Side / 100f), enemy.DamageData[254], 3);
        Assert.Equal(100f * (1f - ship.armor.Rear / 100f), enemy.DamageData[253], 3);
        // This rules out a pass in which every side has the same armour, which would make the
        // three checks above match whatever side was hit.
        Assert.True(ship.armor.Front > ship.armor.Rear);
    }

    [Fact]
    public void CritRolledWhileSlotFreeLandsFromServer()
    {
        using var game = new Game();
        Join(game);
        PlayerBattleInfo me = Data().GetThisPlayer();
        ShipScript ship = Ship(me);
        Vector3 heading = ship.transform.up;
        int landed = 0;
        // Counts only crit events for this player's index. Events arrive when the server's answer
        // lands, not when Hit is called.
        Data().OnCriticalEffectEvent += (idx, effect) => { if (idx == me.Idx) landed++; };

        ship.Hit(1000f, 1f, 255, Shell(-heading));
        // The wait needs both the event and a non-empty crit description on the ship.
        game.Until(() => landed == 1 && ship.CritDescription.text.Length > 0, "the first crit back from the server");
        // The length of one description is saved so the next wait can see that a second
        // description was added.
        int one = ship.CritDescription.text.Length;
        ship.Hit(1000f, 1f, 255, Shell(heading));
        game.Until(() => landed == 2 && ship.CritDescription.text.Length > one, "the second crit");
        // A third hit after two crits have landed: once the move is played, the server holds only
        // two crits for this player and no third event has arrived.
        ship.Hit(1000f, 1f, 255, Shell(heading));
        PlayMove(game);
        Assert.Equal(2, Room(game).Crits.Count(c => c.Key == me.Idx));
        Assert.Equal(2, landed);
    }

    [Fact]
    public void CritsRolledTogetherFillOnlyTheFreeSlot()
    {
        using var game = new Game();
        Join(game);
        PlayerBattleInfo me = Data().GetThisPlayer();
        ShipScript ship = Ship(me);
        Vector3 heading = ship.transform.up;
        int landed = 0;
        Data().OnCriticalEffectEvent += (idx, effect) => { if (idx == me.Idx) landed++; };

        // A light hit from the front. The wait message names the crit it gives as the weapon crit.
        ship.Hit(1f, 1f, 255, Shell(-heading));
        game.Until(() => landed == 1 && ship.CritDescription.text.Length > 0, "the weapon crit");
        // Two shells from behind in one frame, while one slot is free: this seed rolls a moving
        // crit for the first and a mobility crit for the second.
        Random.InitState(461);
        // Both shells are sent in the same frame, so both crits are rolled before either answer
        // comes back.
        ship.Hit(1f, 1f, 255, Shell(heading));
        ship.Hit(1f, 1f, 255, Shell(heading));
        // All three crit events must land. Even so, only two crit components end up enabled,
        // because only one slot was free for the pair.
        game.Until(() => landed == 3, "both crits back from the server");
        // What the last one queued runs on the next frame.
        Engine.Frame();
        // A second frame lets the queued crit actually take effect before the components are
        // inspected.
        Engine.Frame();
        ICritical[] running = ship.GetComponents<ICritical>().Where(c => c.enabled).ToArray();
        Assert.Equal(2, running.Length);
        // Each running crit must appear in the ship's crit text, and the moving crit also shows
        // its hint.
        Assert.All(running, c => Assert.Contains(c.GetDescription(), ship.CritDescription.text));
        Assert.Contains(Game.Text("MOVE_CRIT_HINT"), ship.CritDescription.text);
    }

    [Fact]
    public void DestroyedShipEndsPlayersPart()
    {
        using var game = new Game();
        Join(game);
        int id = UserManager.GetInstance().GetId();
        PlayerBattleInfo me = Data().GetThisPlayer();
        PlayerBattleInfo enemy = Enemy();
        // The player's own ship is hit from behind with overwhelming damage credited to the enemy,
        // and the move button is then clicked so the hit is played out.
        Ship(me).Hit(100000f, -10f, enemy.Idx, Shell(Ship(me).transform.up));
        game.Click(MoveButton);
        // IsGotResult turns true before the ship is removed and the window opens, so those come in
        // separate waits.
        game.Until(() => Data() != null && Data().IsGotResult(), "the result");
        game.Until(() => me.Ship == null && ResultShown(), "the ship gone and the result window");
        game.Until(() => !Engine.Find(MoveButton).activeInHierarchy, "the move button gone");
        lock (game.Server.Sync)
        {
            // The server records the destruction: health at or below zero, one death, and no
            // battle left for this account.
            Assert.True(game.Server.LastResults[id].health <= 0f);
            Assert.Equal(1u, game.Server.FindAccount(id).Deaths);
            Assert.Null(game.Server.FindBattle(id));
        }
    }

    [Fact]
    public void MovesLimitEndsBattleAndResultShowsLootAndTeams()
    {
        using var game = new Game();
        // The limit is set before Join so that the battle is created with it.
        game.Server.BattleMovesLimit = 2;
        Join(game);
        int id = UserManager.GetInstance().GetId();
        PlayMove(game);
        game.Until(() => Engine.Find("Canvas/MovesLimit").activeInHierarchy, "the moves limit notice");
        // With a limit of 2 and one move played, the notice reads 1.
        Assert.Equal("1", Engine.Find("Canvas/MovesLimitNotify").GetComponent<Text>().text);
        game.Until(() => Engine.Find(MoveButton).GetComponent<Button>().interactable, "the last move");
        // The second move reaches the limit and ends the battle, so the result window follows
        // without the ship being destroyed.
        PlayMove(game);
        game.Until(() => ResultShown(), "the result window");
        Assert.Equal(Battle.State.Finished, Data().CurrentState);

        Battle.Result result = game.Server.LastResults[id];
        Assert.True(result.health > 0f);
        Transform window = Engine.Find(ResultWnd).transform;
        // One list entry for each loot item, with the no-loot message hidden.
        Assert.Equal(result.loot.Length, window.Find("LootRoot").childCount);
        Assert.False(window.Find("NoLootMsg").gameObject.activeSelf);
        Assert.Equal(result.loot[0].value.ToString(), window.Find("LootRoot").GetChild(0).GetComponentInChildren<Text>().text);
        // Two players on each side, each shown in the window.
        Assert.Equal(2, window.Find("FriendTeam").childCount);
        Assert.Equal(2, window.Find("EnemyTeam").childCount);
        // Enemy nicknames can fill in after the window opens, so this is a wait rather than an
        // assert.
        game.Until(() => window.Find("EnemyTeam").GetComponentsInChildren<AvatarNicknameScript>().All(a => a.NickName.text.Length > 0), "the enemies' names");
        lock (game.Server.Sync)
            Assert.True(game.Server.FindAccount(id).GetLoot(result.loot[0].id) >= result.loot[0].value);
    }

    [Fact]
    public void LeavingTellsServerAndCountsDefeat()
    {
        using var game = new Game();
        Hangar(game);
        int id = UserManager.GetInstance().GetId();
        // A squad battle whose leader, the first of its players, steers the AI ships until it leaves.
        using Player leader = Player.Named(game.Server.Port, "Leader");
        // The leader invites this account. Accepting the prompt through the message box makes it
        // an active member of the squad.
        leader.Send(new CInviteSquad(id));
        game.Until(() => game.Shows(string.Format(SocialTests.T("SQ_JOIN_MESSAGE"), "Leader")), "the join prompt");
        game.Click(SocialTests.Box + "Yes");
        game.Until(() => UserManager.GetInstance().GetThisPlayerSquadStatus() == SquadMemberStatus.Active, "in the leader's squad");
        // The leader starts the squad battle. The client confirms the leader's prompt, and the
        // leader reports ready once the start message comes.
        leader.Send(new CJoinSquadBattle(QueryStatusCode.Ok));
        SocialTests.Confirm(game, "SQ_MB_LEADER_INIT_BATTLE");
        leader.WaitFor<SBattleStart>();
        leader.Send(new CReadyForBattleCmd());
        game.Until(() => Data() != null && Data().CurrentState == Battle.State.InProgress && Data().Players.All(p => p.Ship != null)
            && Engine.Find(MoveButton).GetComponent<Button>().interactable, "the squad battle in progress");
        // The leader leaves mid-battle. The server marks the first player as done.
        leader.Send(new CBattleEnd());
        game.Until(() => Room(game).Players[0].Done, "the leader gone");
        PlayMove(game);
        // The leader's received messages are cleared, so the next WaitFor sees only the move that
        // follows the click.
        leader.Clear();
        game.Click(MoveButton);
        // The AI ships play on, steered here now, and the leader's ship deals no more damage.
        Assert.Contains(leader.WaitFor<SMoveStart>().Moves, move => Data().Players[move.Idx].IsAI);
        // Damage sent by the leader after leaving must not be counted: the leader's damage stays
        // at zero after the second move.
        leader.Send(new CBattleDamage(new[] { new CBattleDamage.Damage { Target = Enemy().Idx, Owner = 0, Value = 50f } }));
        game.Until(() => Room(game).MovesPlayed == 2, "the second move played");
        Assert.Equal(0f, Room(game).Players[0].Damage);
        game.Click("Canvas/Controls/ControlPanel/LeaveBtn");
        game.Until(() => ResultShown(), "the result window");
        Assert.True(Data().LeaveBattlePressed);
        // Once the battle has finished, the spectate button is hidden even though this player left
        // it.
        game.Until(() => Data().CurrentState == Battle.State.Finished && !Engine.Find(ResultWnd + "/SpectateBtn").activeSelf, "the battle's end, seen after leaving");
        lock (game.Server.Sync)
        {
            Account account = game.Server.FindAccount(id);
            Assert.Null(game.Server.FindBattle(id));
            // Leaving is a defeat without loot. It counts as a flight, and not as a death, both on
            // the server and in the client's own flight count.
            Assert.True(game.Server.LastResults[id].score_diff <= 0);
            Assert.Empty(game.Server.LastResults[id].loot);
            Assert.Equal(1u, account.Flights);
            Assert.Equal(0u, account.Deaths);
        }
        Assert.Equal(1u, UserManager.GetInstance().GetFlightsCount());
    }
}
