// Stand-in for the game's server: what it keeps for one account.
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>
    /// One account as saved in state.json. Other developers add fields in their own
    /// partial class Account files (stubs/GameServer/Account.Area.cs).
    /// </summary>
    public partial class Account
    {
        public int Id;
        public long Password;
        public string Name = string.Empty;

        public byte Level = 1;
        /// <summary>
        /// Experience within the current level (the client shows Exp / NextLevelExp).
        /// </summary>
        public uint Exp = 0;
        public int Credits = 0;
        public int Gold = 0;
        public int Score = 0;

        public byte AvatarId = 0;
        public byte CallsignId = 0xFF;

        public Dictionary<byte, int> Loot = new Dictionary<byte, int>(Catalogue.StartLoot);

        public Dictionary<ushort, OwnedShip> Ships = new Dictionary<ushort, OwnedShip>();
        public ushort CurrentShip = 0;

        public Dictionary<byte, AchievementState> Achievements = new Dictionary<byte, AchievementState>();

        public uint Flights = 0;
        public uint Kills = 0;
        public uint Deaths = 0;
        public uint WinsInARow = 0;

        public bool TrainingDone = false;

        /// <summary>
        /// Daily bonus: epoch seconds of the last claim (0 never) and the id of the next bonus.
        /// </summary>
        public long DailyBonusClaimTime = 0;
        public byte DailyBonusNextId = 0;

        /// <summary>
        /// Store product ids owned (non-consumables) and store transactions already granted.
        /// </summary>
        public HashSet<string> Nonconsumables = new HashSet<string>();
        public HashSet<string> Transactions = new HashSet<string>();

        public HashSet<int> Friends = new HashSet<int>();
        public HashSet<int> PendingIn = new HashSet<int>();
        public HashSet<int> PendingOut = new HashSet<int>();

        /// <summary>
        /// Chat messages that arrived while the account was offline, kept until CRecieveUserMessage.
        /// </summary>
        public List<StoredMessage> Messages = new List<StoredMessage>();

        public int GetLoot(byte id)
        {
            int value;
            return Loot.TryGetValue(id, out value) ? value : 0;
        }

        public AchievementState GetAchievement(byte id)
        {
            AchievementState state;
            if (!Achievements.TryGetValue(id, out state))
            {
                state = new AchievementState();
                Achievements[id] = state;
            }
            return state;
        }
    }

    public class OwnedShip
    {
        /// <summary>
        /// Epoch seconds when the ship is (or was) delivered.
        /// </summary>
        public long AvailabilityTime;
        /// <summary>
        /// Module id to the epoch seconds of its delivery.
        /// </summary>
        public Dictionary<byte, long> Modules = new Dictionary<byte, long>();
    }

    public class AchievementState
    {
        public uint Progress;
        public byte Level;
        public int GoldWaiting;
        public int ExpWaiting;
    }

    public class StoredMessage
    {
        public int SenderId;
        public System.DateTime Time;
        public string Text;
    }
}
