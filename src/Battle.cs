using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An online battle as the server made it (SBattleStart): map, players, state, the player's
/// result, and the battle's messages both ways. Server messages arrive on the network thread;
/// the events are raised on the main thread.
/// </summary>
public class Battle
{
    public enum State
    {
        WaitingPlayers,
        InProgress,
        Finished
    }

    /// <summary>
    /// The player's result; dmg is kept at a tenth of the shown value, as the result window shows
    /// it times ten.
    /// </summary>
    public class Result
    {
        public int money;
        public int exp;
        public float dmg;
        public byte kills;
        /// <summary>
        /// The player's ship health at the end; 0 or below is a defeat.
        /// </summary>
        public float health;
        public LootCount[] loot = new LootCount[0];
        public int score_diff;
    }

    public delegate void BattleResult(Result result);
    public delegate void BattleEnd();
    public delegate void BattleMovesLimit(byte moves_left);
    public delegate void CriticalEffect(int player_idx, byte effect);
    public delegate void PlayerMoveReady();
    public delegate void MoveStart();

    public event BattleResult OnBattleResultEvent;
    public event BattleEnd OnBattleEndEvent;
    public event BattleMovesLimit OnBattleMovesLimit;
    public event CriticalEffect OnCriticalEffectEvent;
    /// <summary>
    /// The player's move was sent; the move starts when the others' are in.
    /// </summary>
    public event PlayerMoveReady OnPlayerMoveReady;
    /// <summary>
    /// The server started a move; MoveEventTriger plays it.
    /// </summary>
    public event MoveStart OnMoveStartEvent;

    public byte MapId;
    public byte PlayerTeamId;
    public List<PlayerBattleInfo> Players = new List<PlayerBattleInfo>();
    public State CurrentState = State.WaitingPlayers;
    /// <summary>
    /// The player left before the end: the result counts as a defeat.
    /// </summary>
    public bool LeaveBattlePressed;

    bool isGotResult;
    bool isMoveSent;
    /// <summary>
    /// Index of the player whose client steers the AI ships, as the last SMoveStart named it; -1
    /// before the first move.
    /// </summary>
    int aiHostIdx = -1;

    public bool IsGotResult()
    {
        return isGotResult;
    }

    public bool IsMoveSent()
    {
        return isMoveSent;
    }

    public PlayerBattleInfo GetThisPlayer()
    {
        int id = UserManager.GetInstance().GetId();
        return Players.Find(p => p.Id == id);
    }

    /// <summary>
    /// The client of the first human player still playing (the server names it in SMoveStart; the
    /// first human until then) steers the AI ships, sends their moves and reports their damage and
    /// crits.
    /// </summary>
    public bool IsAIHost()
    {
        PlayerBattleInfo host = aiHostIdx >= 0 && aiHostIdx < Players.Count ? Players[aiHostIdx] : Players.Find(p => !p.IsAI);
        return host != null && host.Id == UserManager.GetInstance().GetId();
    }

    /// <summary>
    /// True for ships whose moves, damage and crits this client reports.
    /// </summary>
    bool IsReportedHere(PlayerBattleInfo player)
    {
        return player.Id == UserManager.GetInstance().GetId() || (player.IsAI && IsAIHost());
    }

    static ShipScript GetShip(PlayerBattleInfo player)
    {
        if (player == null || player.Ship == null)
        {
            return null;
        }
        return player.Ship.GetComponentInChildren<ShipScript>();
    }

    static void Send(object cmd)
    {
        NetworkManager.GetInstance().Send(cmd, (byte)NetworkManager.ConnectionType.Control);
    }

    /// <summary>
    /// Sends the player's move (and the AI ships' when this client steers them); once per move.
    /// </summary>
    public void SendMove()
    {
        if (isMoveSent || isGotResult || CurrentState != State.InProgress)
        {
            return;
        }

        List<CPlayerMove.Move> moves = new List<CPlayerMove.Move>();
        foreach (PlayerBattleInfo player in Players)
        {
            if (!IsReportedHere(player))
            {
                continue;
            }
            ShipScript ship = GetShip(player);
            if (ship != null && ship.health > 0)
            {
                moves.Add(ship.GetMove());
            }
        }

        isMoveSent = true;
        Send(new CPlayerMove(moves.ToArray()));

        if (OnPlayerMoveReady != null)
        {
            OnPlayerMoveReady();
        }
    }

    /// <summary>
    /// After a move: reports the damage dealt by the ships this client reports for, and drops the
    /// rest, which their own clients report.
    /// </summary>
    public void SendDamage()
    {
        List<CBattleDamage.Damage> damages = new List<CBattleDamage.Damage>();
        foreach (PlayerBattleInfo target in Players)
        {
            foreach (KeyValuePair<byte, float> entry in target.DamageData)
            {
                if (entry.Key < Players.Count && IsReportedHere(Players[entry.Key]) && entry.Value != 0f)
                {
                    damages.Add(new CBattleDamage.Damage { Target = target.Idx, Owner = entry.Key, Value = entry.Value });
                }
            }
            target.DamageData.Clear();
        }

        Send(new CBattleDamage(damages.ToArray()));
    }

    public void SendCriticalData(byte effect)
    {
        PlayerBattleInfo player = GetThisPlayer();
        if (player != null)
        {
            Send(new CCriticalEffect(player.Idx, effect));
        }
    }

    /// <summary>
    /// Every client rolls the AI ships' crits; only the AI host's are sent, so each lands once.
    /// </summary>
    public void SendAICriticalData(byte player_idx, byte effect)
    {
        if (!IsAIHost())
        {
            return;
        }
        Send(new CCriticalEffect(player_idx, effect));
    }

    /// <summary>
    /// The leave button: tells the server, which answers with the result (a defeat).
    /// </summary>
    public void LeaveBattle()
    {
        if (isGotResult || LeaveBattlePressed)
        {
            return;
        }
        LeaveBattlePressed = true;
        Send(new CBattleEnd());
    }

    /// <summary>
    /// SMoveStart: places the moving points of the ships other clients steer, uses their
    /// abilities, takes the AI host for this move's reports and the next moves, and starts the move.
    /// </summary>
    public void StartMove(CPlayerMove.Move[] moves, byte ai_host_idx)
    {
        Dispatcher.instance.InvokeOnMainThread(() =>
        {
            if (moves != null)
            {
                foreach (CPlayerMove.Move move in moves)
                {
                    if (move == null || move.Idx >= Players.Count || IsReportedHere(Players[move.Idx]))
                    {
                        continue;
                    }
                    ShipScript ship = GetShip(Players[move.Idx]);
                    if (ship != null)
                    {
                        ship.SetMove(move);
                    }
                }
            }

            aiHostIdx = ai_host_idx;
            isMoveSent = false;
            if (OnMoveStartEvent != null)
            {
                OnMoveStartEvent();
            }
        });
    }

    /// <summary>
    /// SBattleUpdate: health and statistics by player index. Ships follow ShipHealth in their
    /// Update.
    /// </summary>
    public void UpdatePlayers(float[] health, float[] damage, byte[] kills)
    {
        for (int i = 0; i < Players.Count; i++)
        {
            if (health != null && i < health.Length)
            {
                Players[i].ShipHealth = health[i];
            }
            if (damage != null && i < damage.Length)
            {
                Players[i].statistics.damage = damage[i];
            }
            if (kills != null && i < kills.Length)
            {
                Players[i].statistics.kills = kills[i];
            }
        }
    }

    public void SetMovesLimit(byte moves_left)
    {
        Dispatcher.instance.InvokeOnMainThread(() =>
        {
            if (OnBattleMovesLimit != null)
            {
                OnBattleMovesLimit(moves_left);
            }
        });
    }

    public void CriticalEffectReceived(int player_idx, byte effect)
    {
        Dispatcher.instance.InvokeOnMainThread(() =>
        {
            if (OnCriticalEffectEvent != null)
            {
                OnCriticalEffectEvent(player_idx, effect);
            }
        });
    }

    /// <summary>
    /// SBattleResult: the player's part is over; moves are no longer sent.
    /// </summary>
    public void SetResult(Result result)
    {
        isGotResult = true;
        Dispatcher.instance.InvokeOnMainThread(() =>
        {
            if (OnBattleResultEvent != null)
            {
                OnBattleResultEvent(result);
            }
        });
    }

    public void EndBattle()
    {
        CurrentState = State.Finished;
        Dispatcher.instance.InvokeOnMainThread(() =>
        {
            if (OnBattleEndEvent != null)
            {
                OnBattleEndEvent();
            }
        });
    }
}
