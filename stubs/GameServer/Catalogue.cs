// Stand-in for the game's server: its tables (ships and modules, levels, achievements, daily bonus).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>
    /// The server's fixed tables. Ship ids are the indexes of ShpsList.ShipsPrefabls and module ids
    /// the ShipModule.ModuleId values on each ship prefab, so the scenes' ships must use these.
    /// </summary>
    public static class Catalogue
    {
        /// <summary>
        /// Version of the ship data batch (GameEntryManager keeps the highest it saw).
        /// </summary>
        public const uint ShipDataVersion = 1;

        public const int StartCredits = 5000;
        public const int StartGold = 50;
        public const ushort StartShip = 0;

        public class Module
        {
            public byte Id;
            public uint Credits;
            public uint Boost;
            public long DeliveryTime;
            public Dictionary<byte, int> Loot = new Dictionary<byte, int>();
        }

        public class Ship
        {
            public ushort Id;
            public uint Credits;
            public uint Boost;
            public long DeliveryTime;
            public byte BR;
            public List<Module> Modules = new List<Module>();
        }

        /// <summary>
        /// Loot of a new account: what the hangar tutorial's craft (loot 7) and module 2 need.
        /// </summary>
        public static readonly Dictionary<byte, int> StartLoot = new Dictionary<byte, int> { { 1, 3 }, { 2, 1 }, { 3, 2 } };

        public static readonly List<Ship> Ships = MakeShips();

        private static List<Ship> MakeShips()
        {
            List<Ship> ships = new List<Ship>();
            // Ship 0 is every account's first ship; the others cost more and take longer to come.
            uint[] prices = { 0, 3000, 6000, 10000, 15000, 25000 };
            for (ushort id = 0; id < prices.Length; ++id)
            {
                Ship ship = new Ship();
                ship.Id = id;
                ship.Credits = prices[id];
                ship.Boost = (uint)(10 * id);
                ship.DeliveryTime = 0;
                ship.BR = (byte)(id + 1);
                for (byte m = 0; m < 6; ++m)
                {
                    Module module = new Module();
                    module.Id = m;
                    module.Credits = (uint)(500 + 250 * m + 500 * id);
                    module.Boost = (uint)(5 + 5 * m + 5 * id);
                    module.DeliveryTime = 60 * (m + 1) * (id + 1);
                    // Modules 2 and up also take base loot (ids 0 to 3).
                    if (m >= 2)
                    {
                        module.Loot[(byte)(m % 4)] = 1 + id / 2;
                    }
                    // The tutorial's module 4 so takes loot 0 and 2, which the training battle gives.
                    if (m >= 4)
                    {
                        module.Loot[(byte)((m + 2) % 4)] = 1;
                    }
                    ship.Modules.Add(module);
                }
                ships.Add(ship);
            }
            // The hangar tutorial crafts loot 7 for the starter ship's module 0 (InventoryHint).
            ships[StartShip].Modules[0].Loot[7] = 1;
            return ships;
        }

        public static Ship FindShip(int id)
        {
            return Ships.Find(ship => ship.Id == id);
        }

        //==============================
        // Levels: experience needed within each level and the reward for reaching the next.
        //==============================

        public const byte MaxLevel = 20;

        /// <summary>
        /// Experience needed to go from level to level + 1; 0 at the top level.
        /// </summary>
        public static uint NextLevelExp(byte level)
        {
            if (level >= MaxLevel)
            {
                return 0;
            }
            return (uint)(500 + 250 * (level - 1));
        }

        public static int LevelCreditsReward(byte new_level)
        {
            return 1000 * new_level;
        }

        public static int LevelGoldReward(byte new_level)
        {
            return 5 * new_level;
        }

        //==============================
        // Achievements: the game's own table (GameEntryManager), ids, goals and rewards.
        //==============================

        public static readonly Dictionary<byte, Achievement> Achievements = MakeAchievements();

        private static Dictionary<byte, Achievement> MakeAchievements()
        {
            GameEntryManager table = new GameEntryManager();
            table.InitAchievements();
            return table.AchievementsAsEnumerable().ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        // Achievement ids the stand-in counts outside battles.
        public const byte AchievementAddFriends = 5;
        public const byte AchievementCraft = 14;
        public const byte AchievementBuyModules = 15;
        public const byte AchievementBuyShips = 19;
        public const byte AchievementTop10000 = 25;
        public const byte AchievementTop1000 = 26;
        public const byte AchievementTop100 = 27;
        public const byte AchievementTop10 = 28;
        public const byte AchievementPurchase = 29;

        // Achievement ids the stand-in counts after each battle. Crits (12) and rear kills (7) are
        // rolled by the clients, which report neither their dealer nor the side hit.
        public const byte AchievementMostKills = 0;
        public const byte AchievementWins = 1;
        public const byte AchievementFlights = 3;
        public const byte AchievementSquadWins = 4;
        public const byte AchievementWinsWithoutDamage = 6;
        public const byte AchievementWinsInARow = 8;
        public const byte AchievementFirstHits = 11;
        public const byte AchievementKills = 16;
        public const byte AchievementDamage = 17;
        public const byte AchievementHeavyFighterWins = 20;
        public const byte AchievementWinsWithLowHealth = 22;
        public const byte AchievementSquadLeader = 23;

        //==============================
        // Daily bonus: a week of rewards; a claim more than a day after the bonus came starts over.
        //==============================

        public const long DailyBonusPeriod = 24 * 60 * 60;
        public const byte DailyBonusCount = 7;

        public static int DailyBonusCredits(byte id)
        {
            return 500 * (id + 1);
        }

        public static int DailyBonusGold(byte id)
        {
            return id == DailyBonusCount - 1 ? 25 : 2 * (id + 1);
        }

        public static Dictionary<byte, int> DailyBonusLoot(byte id)
        {
            Dictionary<byte, int> loot = new Dictionary<byte, int>();
            loot[(byte)(id % 4)] = 1 + id / 2;
            return loot;
        }
    }
}
