// Stand-in for the game's server: online battles (join, moves, damage, results) with AI players.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GameServer
{
    public partial class Server
    {
        public class BattlePlayer
        {
            public int Id;
            public byte TeamId;
            public ushort ShipId;
            public int RespIdx;
            public bool IsAI;
            public List<byte> Modules = new List<byte>();
            public float MaxHealth;
            public float Health;
            public float Damage;
            public float DamageTaken;
            public byte Kills;
            public bool FirstHit;
            public bool Ready;
            public bool MoveIn;
            public bool DamageIn;
            /// <summary>The player's part is over (result sent, or it left).</summary>
            public bool Done;
            public bool Left;
            /// <summary>Gone to the hangar or offline: it no longer watches the battle.</summary>
            public bool Gone;
        }

        public enum BattlePhase { Ready, Moves, Damage }

        public class BattleRoom
        {
            public byte MapId;
            public Battle.State State = Battle.State.WaitingPlayers;
            public BattlePhase Phase = BattlePhase.Ready;
            public List<BattlePlayer> Players = new List<BattlePlayer>();
            public List<CPlayerMove.Move> Moves = new List<CPlayerMove.Move>();
            public int MovesLeft;
            public int MovesPlayed;
            /// <summary>Index of the human whose client steers the AI ships this move: the first still playing.</summary>
            public int AIHost;
            public long Deadline;
            /// <summary>Crits reported, as (player index, effect).</summary>
            public List<KeyValuePair<byte, byte>> Crits = new List<KeyValuePair<byte, byte>>();
        }

        public static readonly byte[] OnlineMaps = { 0, 1, 3 };
        public const int TeamSize = 2;
        public const int MovesLimitNotice = 5;
        /// <summary>Real seconds the server waits for readiness, moves or damage reports.</summary>
        public int BattleTimeout = 30;
        public int BattleMovesLimit = 20;
        public const int SquadCallSeconds = 30;

        public readonly List<BattleRoom> Battles = new List<BattleRoom>();
        /// <summary>The last result granted to each account.</summary>
        public readonly Dictionary<int, Battle.Result> LastResults = new Dictionary<int, Battle.Result>();
        private readonly Dictionary<Squad, long> SquadCalls = new Dictionary<Squad, long>();
        private readonly Random BattleRandom = new Random();
        private Timer BattleTicker;
        private int NextAIId = 2;
        static readonly string[] AINames = { "Vega", "Orion", "Lyra", "Draco", "Cygnus", "Auriga", "Hydra", "Perseus" };

        public BattleRoom FindBattle(int account_id)
        {
            return Battles.Find(b => b.Players.Any(p => p.Id == account_id && !p.IsAI && !p.Gone));
        }

        /// <summary>Health of a ship with its installed modules, as the ship prefabs have it.</summary>
        public static float ShipHealth(ushort ship_id, List<byte> modules)
        {
            int tier = ship_id / 3;
            int type = ship_id % 3;
            float health = (type == 1 ? 160f : type == 2 ? 110f : 100f) + 30f * tier;
            if (modules.Contains(3))
                health += 20f + 20f * tier;
            return health;
        }

        void OnLoggedInBattle(Session s)
        {
            if (BattleTicker == null)
                BattleTicker = new Timer(_ => OnBattleTick(), null, 250, 250);
        }

        void OnBattleTick()
        {
            lock (Sync)
            {
                try
                {
                    BattleTick();
                }
                catch (Exception ex)
                {
                    Log("battle tick failed: " + ex);
                }
            }
        }

        void Handle(Session s, CJoin cmd)
        {
            if (FindBattle(s.AccountId) == null)
                MakeBattle(new List<int> { s.AccountId });
        }

        BattlePlayer NewPlayer(int id, byte team, int resp, bool is_ai, ushort ship, List<byte> modules)
        {
            BattlePlayer p = new BattlePlayer { Id = id, TeamId = team, RespIdx = resp, IsAI = is_ai, ShipId = ship, Modules = modules };
            p.MaxHealth = p.Health = ShipHealth(ship, modules);
            return p;
        }

        void MakeBattle(List<int> humans)
        {
            BattleRoom battle = new BattleRoom();
            battle.MapId = OnlineMaps[BattleRandom.Next(OnlineMaps.Length)];
            battle.MovesLeft = BattleMovesLimit;
            long now = Now();
            foreach (int id in humans)
            {
                Account account = FindAccount(id);
                OwnedShip ship;
                List<byte> modules = account.Ships.TryGetValue(account.CurrentShip, out ship)
                    ? ship.Modules.Where(m => m.Value <= now).Select(m => m.Key).OrderBy(m => m).ToList() : new List<byte>();
                battle.Players.Add(NewPlayer(id, 0, battle.Players.Count, false, account.CurrentShip, modules));
            }
            int size = Math.Max(TeamSize, humans.Count);
            for (byte team = 0; team < 2; team++)
            {
                for (int resp = battle.Players.Count(p => p.TeamId == team); resp < size; resp++)
                {
                    int id = NextAIId;
                    NextAIId = NextAIId >= 999 ? 2 : NextAIId + 1;
                    ushort ship = (ushort)BattleRandom.Next(Catalogue.Ships.Count);
                    battle.Players.Add(NewPlayer(id, team, resp, true, ship, new List<byte> { 1, 3 }));
                }
            }
            Battles.Add(battle);
            battle.Deadline = Now() + BattleTimeout;

            SBattleStart start = new SBattleStart();
            start.MapId = battle.MapId;
            start.PlayerTeamId = 0;
            start.Players = battle.Players.Select(p => new SBattleStart.Player
            {
                Id = p.Id, TeamId = p.TeamId, ShipId = p.ShipId, RespIdx = p.RespIdx, IsAI = p.IsAI,
                ShipHealth = p.Health, InstalledModules = p.Modules.ToArray()
            }).ToArray();
            foreach (int id in humans)
            {
                foreach (BattlePlayer ai in battle.Players.Where(p => p.IsAI))
                {
                    SendTo(id, new SShortUserInfo
                    {
                        Info = new ShortUserInfo(ai.Id, AINames[ai.Id % AINames.Length], (byte)(1 + ai.Id % 10), QueryStatusCode.Ok,
                            (byte)(ai.Id % 10), 0, 0, 0xFF, true)
                    });
                }
                SendTo(id, start);
            }
        }

        IEnumerable<BattlePlayer> ActiveHumans(BattleRoom battle)
        {
            return battle.Players.Where(p => !p.IsAI && !p.Done && IsOnline(p.Id));
        }

        void Broadcast(BattleRoom battle, object message)
        {
            foreach (BattlePlayer p in battle.Players.Where(p => !p.IsAI && !p.Gone))
                SendTo(p.Id, message);
        }

        BattlePlayer FindPlayer(BattleRoom battle, int id)
        {
            return battle.Players.Find(p => p.Id == id);
        }

        void Handle(Session s, CReadyForBattleCmd cmd)
        {
            BattleRoom battle = FindBattle(s.AccountId);
            if (battle == null || battle.State != Battle.State.WaitingPlayers)
                return;
            FindPlayer(battle, s.AccountId).Ready = true;
            if (ActiveHumans(battle).All(p => p.Ready))
                BeginBattle(battle);
        }

        void BeginBattle(BattleRoom battle)
        {
            battle.State = Battle.State.InProgress;
            battle.Phase = BattlePhase.Moves;
            battle.Deadline = Now() + BattleTimeout;
            Broadcast(battle, new SBattleState { State = Battle.State.InProgress });
        }

        void Handle(Session s, CPlayerMove cmd)
        {
            BattleRoom battle = FindBattle(s.AccountId);
            if (battle == null || battle.Phase != BattlePhase.Moves || battle.State != Battle.State.InProgress)
                return;
            BattlePlayer sender = FindPlayer(battle, s.AccountId);
            if (sender.Done || sender.MoveIn)
                return;
            sender.MoveIn = true;
            foreach (CPlayerMove.Move move in cmd.Moves ?? new CPlayerMove.Move[0])
            {
                if (move == null || move.Idx >= battle.Players.Count)
                    continue;
                BattlePlayer mover = battle.Players[move.Idx];
                if ((mover == sender || mover.IsAI) && mover.Health > 0f)
                {
                    battle.Moves.RemoveAll(m => m.Idx == move.Idx);
                    battle.Moves.Add(move);
                }
            }
            if (ActiveHumans(battle).All(p => p.MoveIn))
                StartBattleMove(battle);
        }

        void StartBattleMove(BattleRoom battle)
        {
            foreach (BattlePlayer p in battle.Players)
            {
                p.MoveIn = false;
                p.DamageIn = false;
            }
            battle.Phase = BattlePhase.Damage;
            battle.Deadline = Now() + BattleTimeout;
            battle.AIHost = battle.Players.FindIndex(p => !p.IsAI && !p.Done);
            Broadcast(battle, new SMoveStart { Moves = battle.Moves.ToArray(), AIHostIdx = (byte)battle.AIHost });
            battle.Moves.Clear();
        }

        void Handle(Session s, CBattleDamage cmd)
        {
            BattleRoom battle = FindBattle(s.AccountId);
            if (battle == null || battle.Phase != BattlePhase.Damage)
                return;
            BattlePlayer sender = FindPlayer(battle, s.AccountId);
            if (sender.DamageIn)
                return;
            sender.DamageIn = true;
            bool is_ai_host = battle.AIHost == battle.Players.IndexOf(sender);
            foreach (CBattleDamage.Damage damage in cmd.Damages ?? new CBattleDamage.Damage[0])
            {
                if (damage == null || damage.Target >= battle.Players.Count || damage.Owner >= battle.Players.Count)
                    continue;
                BattlePlayer owner = battle.Players[damage.Owner];
                BattlePlayer target = battle.Players[damage.Target];
                // A ship whose player left or was destroyed deals no more damage.
                if ((owner == sender ? sender.Done : !(owner.IsAI && is_ai_host)) || target.Health <= 0f)
                    continue;
                if (damage.Value < 0f)
                {
                    if (owner == target)
                        target.Health = Math.Min(target.MaxHealth, target.Health - damage.Value);
                    continue;
                }
                target.Health -= damage.Value;
                target.DamageTaken += damage.Value;
                if (owner.TeamId != target.TeamId)
                {
                    owner.FirstHit |= !battle.Players.Any(p => p.FirstHit);
                    owner.Damage += damage.Value;
                    if (target.Health <= 0f)
                        owner.Kills++;
                }
            }
            if (ActiveHumans(battle).All(p => p.DamageIn))
                FinishBattleMove(battle);
        }

        void FinishBattleMove(BattleRoom battle)
        {
            Broadcast(battle, new SBattleUpdate
            {
                ShipHealth = battle.Players.Select(p => p.Health).ToArray(),
                Damage = battle.Players.Select(p => p.Damage / 10f).ToArray(),
                Kills = battle.Players.Select(p => p.Kills).ToArray()
            });
            foreach (BattlePlayer p in battle.Players.Where(p => !p.IsAI && !p.Done && p.Health <= 0f))
                GiveResult(battle, p);

            battle.MovesPlayed++;
            battle.MovesLeft--;
            if (battle.MovesLeft <= MovesLimitNotice)
                Broadcast(battle, new SMovesLimit { MovesLeft = (byte)Math.Max(0, battle.MovesLeft) });

            bool team_gone = battle.Players.Select(p => p.TeamId).Distinct().Any(t => battle.Players.All(p => p.TeamId != t || p.Health <= 0f));
            if (team_gone || battle.MovesLeft <= 0 || !ActiveHumans(battle).Any())
            {
                EndBattle(battle);
                return;
            }
            battle.Phase = BattlePhase.Moves;
            battle.Deadline = Now() + BattleTimeout;
        }

        /// <summary>
        /// Ends a player's part: its result is granted on the account, then sent.
        /// </summary>
        void GiveResult(BattleRoom battle, BattlePlayer player)
        {
            player.Done = true;
            Account account = FindAccount(player.Id);
            bool alive = player.Health > 0f && !player.Left;
            Battle.Result result = new Battle.Result();
            result.kills = player.Kills;
            result.dmg = player.Damage / 10f;
            result.health = player.Left ? 0f : player.Health;
            result.money = 200 + (int)(player.Damage * 2f) + 300 * player.Kills + (alive ? 500 : 0);
            result.exp = 100 + (int)player.Damage + 100 * player.Kills + (alive ? 200 : 0);
            result.score_diff = alive ? 10 + 5 * player.Kills : Math.Max(player.Left ? -10 : -5, -account.Score);
            if (!player.Left)
                result.loot = new LootCount[] { new LootCount { id = (byte)BattleRandom.Next(4), value = 1 + player.Kills } };
            LastResults[player.Id] = result;
            if (account == null)
                return;

            account.Credits += result.money;
            account.Score += result.score_diff;
            account.Flights++;
            account.Kills += player.Kills;
            if (player.Health <= 0f)
                account.Deaths++;
            foreach (LootCount loot in result.loot)
                account.Loot[loot.id] = account.GetLoot(loot.id) + loot.value;
            GiveBattleAchievements(account, player, alive);
            AddExperience(account, (uint)result.exp);
            Save();
            Session s = FindSession(player.Id);
            if (s == null || player.Left && s.IsClosed)
                return;
            SendLoot(s, account);
            s.Send(new SUserRating { Score = account.Score, Position = LeaderBoardPosition(account.Id) });
            s.Send(new SBattleResult { Result = result });
        }

        void GiveBattleAchievements(Account account, BattlePlayer player, bool won)
        {
            Squad squad = Squads.Find(q => q.Members.TryGetValue(player.Id, out SquadMemberStatus status) && status == SquadMemberStatus.InSquadBattle);
            account.WinsInARow = won ? account.WinsInARow + 1 : 0;
            AddAchievementProgress(account, Catalogue.AchievementFlights, 1);
            AddAchievementProgress(account, Catalogue.AchievementKills, player.Kills);
            AddAchievementProgress(account, Catalogue.AchievementDamage, (uint)player.Damage);
            SetAchievementProgress(account, Catalogue.AchievementMostKills, player.Kills);
            SetAchievementProgress(account, Catalogue.AchievementWinsInARow, account.WinsInARow);
            if (player.FirstHit)
                AddAchievementProgress(account, Catalogue.AchievementFirstHits, 1);
            if (squad != null && squad.LeaderId == player.Id)
                AddAchievementProgress(account, Catalogue.AchievementSquadLeader, 1);
            if (!won)
                return;
            AddAchievementProgress(account, Catalogue.AchievementWins, 1);
            if (squad != null)
                AddAchievementProgress(account, Catalogue.AchievementSquadWins, 1);
            if (player.DamageTaken <= 0f)
                AddAchievementProgress(account, Catalogue.AchievementWinsWithoutDamage, 1);
            if ((ShipInfo.Type)(player.ShipId % 3) == ShipInfo.Type.HeavyFighter)
                AddAchievementProgress(account, Catalogue.AchievementHeavyFighterWins, 1);
            if (player.Health <= 0.1f * player.MaxHealth)
                AddAchievementProgress(account, Catalogue.AchievementWinsWithLowHealth, 1);
        }

        void EndBattle(BattleRoom battle)
        {
            foreach (BattlePlayer p in battle.Players.Where(p => !p.IsAI && !p.Done))
                GiveResult(battle, p);
            battle.State = Battle.State.Finished;
            Broadcast(battle, new SBattleEnd());
            Battles.Remove(battle);
            foreach (Squad squad in Squads.ToList())
            {
                foreach (int id in squad.Members.Keys.ToList())
                {
                    if (squad.Members[id] == SquadMemberStatus.InSquadBattle && battle.Players.Any(p => p.Id == id))
                    {
                        squad.Members[id] = id == squad.LeaderId ? SquadMemberStatus.Leader : SquadMemberStatus.Active;
                        BroadcastSquadMember(squad, id, squad.Members[id]);
                    }
                }
            }
        }

        /// <summary>
        /// The player leaves: before its part ended it is a defeat, and it still watches to the
        /// battle's end; after that (the hangar) or with its session closed it is gone. The others
        /// go on without it.
        /// </summary>
        void LeaveBattle(int account_id, bool closed)
        {
            BattleRoom battle = FindBattle(account_id);
            if (battle == null)
                return;
            BattlePlayer player = FindPlayer(battle, account_id);
            player.Gone = player.Done || closed;
            if (!player.Done)
            {
                player.Left = true;
                GiveResult(battle, player);
            }
            if (!ActiveHumans(battle).Any())
                EndBattle(battle);
            else if (battle.Phase == BattlePhase.Moves && ActiveHumans(battle).All(p => p.MoveIn))
                StartBattleMove(battle);
            else if (battle.Phase == BattlePhase.Damage && ActiveHumans(battle).All(p => p.DamageIn))
                FinishBattleMove(battle);
        }

        void Handle(Session s, CBattleEnd cmd)
        {
            LeaveBattle(s.AccountId, false);
        }

        void OnSessionClosedBattle(Session s)
        {
            LeaveBattle(s.AccountId, true);
        }

        void Handle(Session s, CCriticalEffect cmd)
        {
            BattleRoom battle = FindBattle(s.AccountId);
            if (battle == null || battle.State != Battle.State.InProgress || cmd.PlayerIdx >= battle.Players.Count)
                return;
            BattlePlayer ship = battle.Players[cmd.PlayerIdx];
            if ((ship.Id != s.AccountId && !ship.IsAI) || ship.Health <= 0f)
                return;
            battle.Crits.Add(new KeyValuePair<byte, byte>(cmd.PlayerIdx, cmd.Effect));
            Broadcast(battle, new SCriticalEffect { PlayerIdx = cmd.PlayerIdx, Effect = cmd.Effect });
        }

        /// <summary>
        /// Timeouts (a missing readiness, move or damage report goes on without it) and squad calls:
        /// the waiting members fly once all answered or the call's time is up.
        /// </summary>
        void BattleTick()
        {
            if (Sessions.Count == 0 && Battles.Count == 0)
            {
                BattleTicker?.Dispose();
                BattleTicker = null;
                return;
            }
            long now = Now();
            foreach (BattleRoom battle in Battles.ToList())
            {
                if (now < battle.Deadline)
                    continue;
                if (battle.State == Battle.State.WaitingPlayers)
                    BeginBattle(battle);
                else if (battle.Phase == BattlePhase.Moves)
                    StartBattleMove(battle);
                else
                    FinishBattleMove(battle);
            }

            foreach (Squad squad in Squads.ToList())
            {
                if (squad.Members[squad.LeaderId] != SquadMemberStatus.WaitingSquadBattle)
                {
                    SquadCalls.Remove(squad);
                    continue;
                }
                if (!SquadCalls.ContainsKey(squad))
                    SquadCalls[squad] = now;
                List<int> waiting = squad.Members.Where(m => m.Value == SquadMemberStatus.WaitingSquadBattle).Select(m => m.Key).ToList();
                if (waiting.Count < squad.Members.Count && now - SquadCalls[squad] < SquadCallSeconds)
                    continue;
                SquadCalls.Remove(squad);
                foreach (int id in waiting)
                {
                    squad.Members[id] = SquadMemberStatus.InSquadBattle;
                    BroadcastSquadMember(squad, id, SquadMemberStatus.InSquadBattle);
                }
                waiting = waiting.Where(IsOnline).ToList();
                if (waiting.Count != 0)
                    MakeBattle(waiting);
            }
        }
    }
}
