// Stand-in for the game's server: registration, login and everything a login sends, profile and economy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Server
    {
        //==============================
        // Registration and login
        //==============================

        void Handle(Session s, CRegister cmd)
        {
            if (s.AccountId != 0)
            {
                return;
            }
            if (cmd.ClientVersion < MinClientVersion)
            {
                s.Send(new SRegistrationData { Status = QueryStatusCode.UnsupportedClientVersion, Name = string.Empty, Id = 0 });
                return;
            }

            Account account = new Account();
            account.Id = Math.Max(State.NextId, FirstAccountId);
            State.NextId = account.Id + 1;
            account.Password = cmd.Password;
            account.Name = UniqueStartName(account.Id);
            account.Level = 1;
            account.Exp = 0;
            account.Credits = Catalogue.StartCredits;
            account.Gold = Catalogue.StartGold;
            OwnedShip ship = new OwnedShip();
            ship.AvailabilityTime = Now();
            account.Ships[Catalogue.StartShip] = ship;
            account.CurrentShip = Catalogue.StartShip;
            State.Accounts[account.Id] = account;
            Save();
            Log("registered " + account.Id + " " + account.Name);

            LogIn(s, account);
            SendShipCatalogue(s);
            s.Send(new SRegistrationData { Status = QueryStatusCode.Ok, Name = account.Name, Id = account.Id });
            SendLoginData(s, account, false);
        }

        private string UniqueStartName(int id)
        {
            string name = "Pilot" + id;
            int suffix = 1;
            while (FindAccountByName(name) != null)
            {
                name = "Pilot" + id + "_" + suffix;
                ++suffix;
            }
            return name;
        }

        void Handle(Session s, CLogin cmd)
        {
            if (s.AccountId != 0)
            {
                return;
            }
            if (cmd.ClientVersion < MinClientVersion)
            {
                s.Send(new SLogged { Status = QueryStatusCode.UnsupportedClientVersion });
                return;
            }
            Account account = FindAccount(cmd.Id);
            if (account == null || account.Password != cmd.Password)
            {
                Log("login refused for " + cmd.Id);
                s.Send(new SLogged { Status = QueryStatusCode.Fail });
                return;
            }

            LogIn(s, account);
            SendShipCatalogue(s);
            s.Send(new SLogged { Status = QueryStatusCode.Ok });
            SendLoginData(s, account, true);
        }

        /// <summary>
        /// Google accounts cannot be checked by the stand-in: the login is refused.
        /// </summary>
        void Handle(Session s, CLoginWithGoogle cmd)
        {
            if (s.AccountId != 0)
            {
                return;
            }
            if (cmd.ClientVersion < MinClientVersion)
            {
                s.Send(new SGoogleLogin { Status = QueryStatusCode.UnsupportedClientVersion });
                return;
            }
            s.Send(new SGoogleLogin { Status = QueryStatusCode.Fail });
        }

        /// <summary>
        /// Linking to Google is refused too; the answer releases the client's lock.
        /// </summary>
        void Handle(Session s, CGoogleSignIn cmd)
        {
            s.Send(new SUnLockScreen());
        }

        private void LogIn(Session s, Account account)
        {
            // A second login of the same account closes the older connection.
            Session old = FindSession(account.Id);
            if (old != null && old != s)
            {
                old.Close();
            }
            s.AccountId = account.Id;
        }

        /// <summary>
        /// What a client waits for after SLogged / SRegistrationData (UserManager's init count; the
        /// ship catalogue batch goes just before that answer, see SShipData):
        /// profile values, achievements then SAchievementDataLoaded,
        /// SStartShipsModulesInit(n) with n SUserShipData each closed by SGameDataLoadDone, the
        /// current ship, and for a login (not a registration) the tutorial and rating steps, each
        /// closed by SGameDataLoadDone. The leaderboard and non-consumables come on request.
        /// </summary>
        private void SendLoginData(Session s, Account account, bool is_login)
        {
            s.Send(new SServerTime { Time = Now() });
            SendBalance(s, account);
            s.Send(new SLvlInfo { Level = account.Level, NextLevelExp = Catalogue.NextLevelExp(account.Level) });
            s.Send(new SUserStatistics { Flights = account.Flights, Kills = account.Kills, Deaths = account.Deaths });
            s.Send(new SAvatarData { AvatarId = account.AvatarId });
            s.Send(new SCallsign { CallsignId = account.CallsignId });
            SendLoot(s, account);

            UpdateRatingAchievements(account);
            foreach (Achievement info in Catalogue.Achievements.Values)
            {
                SendAchievement(s, account, info.Id);
            }
            s.Send(new SAchievementDataLoaded());

            s.Send(new SStartShipsModulesInit { TotalCount = account.Ships.Count });
            foreach (ushort ship_id in account.Ships.Keys)
            {
                SendUserShip(s, account, ship_id);
                s.Send(new SGameDataLoadDone());
            }
            s.Send(new SCurrentShip { ShipId = account.CurrentShip });

            if (is_login)
            {
                if (account.TrainingDone)
                {
                    s.Send(new STrainingBattleDoneConfirmed());
                }
                s.Send(new SGameDataLoadDone());

                int position = LeaderBoardPosition(account.Id);
                s.Send(new SUserRating { Score = account.Score, Position = position });
                s.Send(new SGameDataLoadDone());
            }

            SendDailyBonusState(s, account);
            RunLoggedInHooks(s);
        }

        private void SendShipCatalogue(Session s)
        {
            foreach (Catalogue.Ship ship in Catalogue.Ships)
            {
                SShipData message = new SShipData();
                message.ShipId = ship.Id;
                message.Credits = ship.Credits;
                message.Boost = ship.Boost;
                message.DeliveryTime = ship.DeliveryTime;
                message.BR = ship.BR;
                message.TotalShipsCount = Catalogue.Ships.Count;
                message.Version = Catalogue.ShipDataVersion;
                foreach (Catalogue.Module module in ship.Modules)
                {
                    SShipData.Module price = new SShipData.Module();
                    price.Id = module.Id;
                    price.Credits = module.Credits;
                    price.Boost = module.Boost;
                    price.DeliveryTime = module.DeliveryTime;
                    price.Loot = new Dictionary<byte, int>(module.Loot);
                    message.Modules.Add(price);
                }
                s.Send(message);
            }
        }

        public void SendUserShip(Session s, Account account, ushort ship_id)
        {
            OwnedShip ship;
            if (!account.Ships.TryGetValue(ship_id, out ship))
            {
                return;
            }
            s.Send(new SUserShipData { ShipId = ship_id, AvailabilityTime = ship.AvailabilityTime, Modules = new Dictionary<byte, long>(ship.Modules) });
        }

        public void SendBalance(Session s, Account account)
        {
            s.Send(new SBalance { Money = account.Credits, Gold = account.Gold, Expirience = account.Exp });
        }

        public void SendLoot(Session s, Account account)
        {
            s.Send(new SLoot { Loot = new Dictionary<byte, int>(account.Loot) });
        }

        public void SendAchievement(Session s, Account account, byte id)
        {
            AchievementState state = account.GetAchievement(id);
            s.Send(new SAchievementUpdate
            {
                Id = id,
                Progress = state.Progress,
                Level = state.Level,
                GoldRewardWaiting = (uint)state.GoldWaiting,
                ExpRewardWaiting = (uint)state.ExpWaiting
            });
        }

        //==============================
        // Experience, levels and achievements (also for the battle and crafting handlers)
        //==============================

        /// <summary>
        /// Adds experience, raising the level (with its credits and gold reward, told by
        /// SNewLevel) as often as it fills; then sends the balance when the account is online.
        /// </summary>
        public void AddExperience(Account account, uint exp)
        {
            Session s = FindSession(account.Id);
            account.Exp += exp;
            uint next = Catalogue.NextLevelExp(account.Level);
            while (next != 0 && account.Exp >= next)
            {
                account.Exp -= next;
                account.Level++;
                int credits = Catalogue.LevelCreditsReward(account.Level);
                int gold = Catalogue.LevelGoldReward(account.Level);
                account.Credits += credits;
                account.Gold += gold;
                next = Catalogue.NextLevelExp(account.Level);
                if (s != null)
                {
                    s.Send(new SNewLevel { Level = account.Level, MoneyReward = credits, GoldReward = gold, NextLevelExp = next });
                }
            }
            if (s != null)
            {
                SendBalance(s, account);
            }
        }

        /// <summary>
        /// Moves an achievement's progress to value (when higher); reaching the goal the first
        /// time raises its level and puts its reward waiting. Tells the account when online.
        /// </summary>
        public void SetAchievementProgress(Account account, byte id, uint value)
        {
            Achievement info;
            if (!Catalogue.Achievements.TryGetValue(id, out info))
            {
                return;
            }
            AchievementState state = account.GetAchievement(id);
            if (value <= state.Progress)
            {
                return;
            }
            state.Progress = value;
            if (state.Level == 0 && state.Progress >= info.EndVal)
            {
                state.Level = 1;
                state.GoldWaiting += (int)info.GoldReward;
                state.ExpWaiting += (int)info.ExpReward;
            }
            Session s = FindSession(account.Id);
            if (s != null)
            {
                SendAchievement(s, account, id);
            }
        }

        public void AddAchievementProgress(Account account, byte id, uint delta)
        {
            SetAchievementProgress(account, id, account.GetAchievement(id).Progress + delta);
        }

        private void UpdateRatingAchievements(Account account)
        {
            int position = LeaderBoardPosition(account.Id);
            if (position <= 10000) SetAchievementProgress(account, Catalogue.AchievementTop10000, 1);
            if (position <= 1000) SetAchievementProgress(account, Catalogue.AchievementTop1000, 1);
            if (position <= 100) SetAchievementProgress(account, Catalogue.AchievementTop100, 1);
            if (position <= 10) SetAchievementProgress(account, Catalogue.AchievementTop10, 1);
        }

        void Handle(Session s, CGetAchievementReward cmd)
        {
            Account account = FindAccount(s.AccountId);
            AchievementState state;
            if (!account.Achievements.TryGetValue(cmd.AchievementId, out state) || (state.GoldWaiting == 0 && state.ExpWaiting == 0))
            {
                SendAchievement(s, account, cmd.AchievementId);
                return;
            }
            int gold = state.GoldWaiting;
            uint exp = (uint)state.ExpWaiting;
            state.GoldWaiting = 0;
            state.ExpWaiting = 0;
            account.Gold += gold;
            SendAchievement(s, account, cmd.AchievementId);
            AddExperience(account, exp);
        }

        //==============================
        // Leaderboard
        //==============================

        /// <summary>
        /// Accounts by score (highest first, then by id); positions start at 1.
        /// </summary>
        public List<Account> RankedAccounts()
        {
            return State.Accounts.Values.OrderByDescending(a => a.Score).ThenBy(a => a.Id).ToList();
        }

        public int LeaderBoardPosition(int account_id)
        {
            List<Account> ranked = RankedAccounts();
            int index = ranked.FindIndex(a => a.Id == account_id);
            return index + 1;
        }

        public const int LeaderBoardSize = 100;

        void Handle(Session s, CGetLeaderBoard cmd)
        {
            List<Account> ranked = RankedAccounts();
            SLeaderBoard message = new SLeaderBoard();
            for (int i = 0; i < ranked.Count; ++i)
            {
                if (i < LeaderBoardSize || ranked[i].Id == s.AccountId)
                {
                    message.Rows.Add(new SLeaderBoard.Row { UserId = ranked[i].Id, Score = ranked[i].Score, Position = i + 1 });
                }
            }
            s.Send(message);
        }

        //==============================
        // Profile
        //==============================

        public const int MaxNameLength = 20;

        void Handle(Session s, CChangeUserName cmd)
        {
            Account account = FindAccount(s.AccountId);
            string name = cmd.Name == null ? string.Empty : cmd.Name.Trim();
            if (name.Length == 0 || name.Length > MaxNameLength)
            {
                s.Send(new SUpdateName { Status = QueryStatusCode.Fail });
                return;
            }
            Account other = FindAccountByName(name);
            if (other != null && other.Id != account.Id)
            {
                s.Send(new SUpdateName { Status = QueryStatusCode.UniqueConstraintFail });
                return;
            }
            account.Name = name;
            s.Send(new SUpdateName { Status = QueryStatusCode.Ok });
        }

        void Handle(Session s, CChangeUserAvatar cmd)
        {
            Account account = FindAccount(s.AccountId);
            AvatarResourceDescription avatar = AvatarResources_Constants.AvatarResources.Find(a => a.ID == cmd.AvatarId);
            bool available = false;
            if (avatar != null)
            {
                switch (avatar.AvatarType)
                {
                    case AvatarType.Default:
                        available = true;
                        break;
                    case AvatarType.Level:
                        available = avatar.AvatarAvailableLevel <= account.Level;
                        break;
                    case AvatarType.Bonus:
                        available = account.GetAchievement(avatar.AchievementId).Progress >= avatar.AchievementValue
                            || (!string.IsNullOrEmpty(avatar.ProductID) && account.Nonconsumables.Contains(avatar.ProductID));
                        break;
                }
            }
            if (!available)
            {
                s.Send(new SChangeAvatarResp { Status = QueryStatusCode.Fail });
                return;
            }
            account.AvatarId = cmd.AvatarId;
            s.Send(new SChangeAvatarResp { Status = QueryStatusCode.Ok });
        }

        void Handle(Session s, CChangeCallsign cmd)
        {
            Account account = FindAccount(s.AccountId);
            bool available = cmd.CallsignId == 0xFF;
            if (!available)
            {
                Callsign_Constants.CallsignEntry entry = Callsign_Constants.CallsignsItems.Find(c => c.ID == cmd.CallsignId);
                available = entry != null && account.GetAchievement(entry.achivement_id).Progress >= entry.ach_value;
            }
            if (!available)
            {
                s.Send(new SUnLockScreen());
                return;
            }
            account.CallsignId = cmd.CallsignId;
            s.Send(new SCallsignChangeConfirmed());
        }

        void Handle(Session s, CTrainingDone cmd)
        {
            Account account = FindAccount(s.AccountId);
            if (!account.TrainingDone)
            {
                // The training battle's reward: what its result window shows (FreeFight).
                SLoot loot = new SLoot();
                foreach (byte id in new byte[] { 0, 2, 3 })
                    loot.Loot[id] = account.Loot[id] = account.GetLoot(id) + 50;
                s.Send(loot);
                account.Credits += 200;
                account.Score += 10;
                AddExperience(account, 50);
                s.Send(new SUserRating { Score = account.Score, Position = LeaderBoardPosition(account.Id) });
            }
            account.TrainingDone = true;
            s.Send(new STrainingBattleDoneConfirmed());
        }

        //==============================
        // Daily bonus
        //==============================

        /// <summary>
        /// The bonus comes a day after the last claim (at once for a new account).
        /// </summary>
        private long DailyBonusAvailableTime(Account account)
        {
            return account.DailyBonusClaimTime == 0 ? 0 : account.DailyBonusClaimTime + Catalogue.DailyBonusPeriod;
        }

        private byte CurrentDailyBonusId(Account account)
        {
            // A bonus left unclaimed for more than a day after it came starts the week over.
            long available = DailyBonusAvailableTime(account);
            if (available != 0 && Now() > available + Catalogue.DailyBonusPeriod)
            {
                return 0;
            }
            return (byte)(account.DailyBonusNextId % Catalogue.DailyBonusCount);
        }

        private void SendDailyBonusState(Session s, Account account)
        {
            long available = DailyBonusAvailableTime(account);
            bool is_available = available <= Now();
            s.Send(new SCheckDailyBonusResp
            {
                BonusId = CurrentDailyBonusId(account),
                AlreadyAvailable = is_available ? (byte)1 : (byte)0,
                AvailableTime = available == 0 ? Now() : available
            });
        }

        void Handle(Session s, CCheckDailyBonus cmd)
        {
            SendDailyBonusState(s, FindAccount(s.AccountId));
        }

        void Handle(Session s, CClaimDailyBonus cmd)
        {
            Account account = FindAccount(s.AccountId);
            if (DailyBonusAvailableTime(account) > Now())
            {
                SendDailyBonusState(s, account);
                return;
            }
            byte id = CurrentDailyBonusId(account);
            int credits = Catalogue.DailyBonusCredits(id);
            int gold = Catalogue.DailyBonusGold(id);
            Dictionary<byte, int> loot = Catalogue.DailyBonusLoot(id);
            account.Credits += credits;
            account.Gold += gold;
            foreach (KeyValuePair<byte, int> item in loot)
            {
                account.Loot[item.Key] = account.GetLoot(item.Key) + item.Value;
            }
            account.DailyBonusClaimTime = Now();
            account.DailyBonusNextId = (byte)((id + 1) % Catalogue.DailyBonusCount);
            SendBalance(s, account);
            SendLoot(s, account);
            s.Send(new SClaimDailyBonusResp { Credits = credits, Gold = gold, Loot = loot });
        }

        //==============================
        // Ships and modules
        //==============================

        private static bool HasLoot(Account account, Dictionary<byte, int> price)
        {
            foreach (KeyValuePair<byte, int> item in price)
            {
                if (account.GetLoot(item.Key) < item.Value)
                {
                    return false;
                }
            }
            return true;
        }

        private static void SpendLoot(Account account, Dictionary<byte, int> price)
        {
            foreach (KeyValuePair<byte, int> item in price)
            {
                account.Loot[item.Key] = account.GetLoot(item.Key) - item.Value;
            }
        }

        void Handle(Session s, CBuyShip cmd)
        {
            Account account = FindAccount(s.AccountId);
            Catalogue.Ship ship = Catalogue.FindShip(cmd.ShipId);
            if (ship == null || account.Ships.ContainsKey(cmd.ShipId) || account.Credits < ship.Credits)
            {
                s.Send(new SUnLockScreen());
                return;
            }
            account.Credits -= (int)ship.Credits;
            OwnedShip owned = new OwnedShip();
            owned.AvailabilityTime = Now() + ship.DeliveryTime;
            account.Ships[cmd.ShipId] = owned;
            SendBalance(s, account);
            SendUserShip(s, account, cmd.ShipId);
            s.Send(new SUnLockScreen());
            AddAchievementProgress(account, Catalogue.AchievementBuyShips, 1);
        }

        void Handle(Session s, CBuyShipModule cmd)
        {
            Account account = FindAccount(s.AccountId);
            Catalogue.Ship ship = Catalogue.FindShip(cmd.ShipId);
            Catalogue.Module module = ship == null ? null : ship.Modules.Find(m => m.Id == cmd.ModuleId);
            OwnedShip owned;
            if (module == null || !account.Ships.TryGetValue(cmd.ShipId, out owned) || owned.Modules.ContainsKey(cmd.ModuleId)
                || account.Credits < module.Credits || !HasLoot(account, module.Loot))
            {
                s.Send(new SUnLockScreen());
                return;
            }
            account.Credits -= (int)module.Credits;
            SpendLoot(account, module.Loot);
            owned.Modules[cmd.ModuleId] = Now() + module.DeliveryTime;
            SendBalance(s, account);
            if (module.Loot.Count > 0)
            {
                SendLoot(s, account);
            }
            SendUserShip(s, account, cmd.ShipId);
            s.Send(new SUnLockScreen());
            AddAchievementProgress(account, Catalogue.AchievementBuyModules, 1);
        }

        /// <summary>
        /// The gold price of finishing a delivery now, as the client's ModuleItem shows it:
        /// Boost * (time left / delivery time) + 1; 0 when already delivered.
        /// </summary>
        public static uint BoostPrice(Catalogue.Module module, long delivery_end, long now)
        {
            if (delivery_end <= now)
            {
                return 0;
            }
            double left = module.DeliveryTime > 0 ? (double)(delivery_end - now) / module.DeliveryTime : 0;
            if (left > 1)
            {
                left = 1;
            }
            return (uint)(module.Boost * left + 1);
        }

        void Handle(Session s, CBoostShipModuleDelivery cmd)
        {
            Account account = FindAccount(s.AccountId);
            Catalogue.Ship ship = Catalogue.FindShip(cmd.ShipId);
            Catalogue.Module module = ship == null ? null : ship.Modules.Find(m => m.Id == cmd.ModuleId);
            OwnedShip owned;
            long delivery_end;
            if (module == null || !account.Ships.TryGetValue(cmd.ShipId, out owned) || !owned.Modules.TryGetValue(cmd.ModuleId, out delivery_end))
            {
                s.Send(new SUnLockScreen());
                return;
            }
            long now = Now();
            uint price = BoostPrice(module, delivery_end, now);
            if (price == 0 || account.Gold < price)
            {
                SendUserShip(s, account, cmd.ShipId);
                s.Send(new SUnLockScreen());
                return;
            }
            account.Gold -= (int)price;
            owned.Modules[cmd.ModuleId] = now;
            SendBalance(s, account);
            SendUserShip(s, account, cmd.ShipId);
            s.Send(new SUnLockScreen());
        }

        void Handle(Session s, CSetCurrentShip cmd)
        {
            Account account = FindAccount(s.AccountId);
            OwnedShip owned;
            bool ok = account.Ships.TryGetValue(cmd.ShipId, out owned) && owned.AvailabilityTime <= Now();
            if (ok)
            {
                account.CurrentShip = cmd.ShipId;
            }
            s.Send(new SConfirmPendingShip { IsSuccess = ok });
        }

        //==============================
        // Market and store purchases
        //==============================

        /// <summary>
        /// Credits for an exchange item at the user's level, as MarketExchangeItemScript shows it.
        /// </summary>
        public static int ExchangeCredits(MarketItems_Constants.MarketExchangeItem item, byte level)
        {
            byte mult = 1;
            if (MarketItems_Constants.MarketCreditsMult.ContainsKey(level))
            {
                mult = MarketItems_Constants.MarketCreditsMult[level];
            }
            else if (level > MarketItems_Constants.MAX_MULT_LEVEL)
            {
                mult = MarketItems_Constants.MarketCreditsMult[MarketItems_Constants.MAX_MULT_LEVEL];
            }
            return item.InGameValue * mult;
        }

        void Handle(Session s, CBuyCredits cmd)
        {
            Account account = FindAccount(s.AccountId);
            MarketItems_Constants.MarketExchangeItem item = MarketItems_Constants.MarketExchangetems.Find(i => i.Price == cmd.Gold);
            if (item != null && account.Gold >= item.Price)
            {
                account.Gold -= item.Price;
                account.Credits += ExchangeCredits(item, account.Level);
                SendBalance(s, account);
            }
            s.Send(new SUnLockScreen());
        }

        void Handle(Session s, CIAP cmd)
        {
            Account account = FindAccount(s.AccountId);
            string product = IAPManager.ConsumableProducts_Gold.FirstOrDefault(p => p.Value == cmd.ProductId).Key;
            MarketItems_Constants.MarketIAPItem item = product == null ? null : MarketItems_Constants.MarketIAPItems.Find(i => i.ProductId == product);
            if (item == null)
            {
                s.Send(new SUnLockScreen());
                return;
            }
            // A transaction already granted is only confirmed again, so the store can close it.
            string transaction = cmd.TransactionId ?? string.Empty;
            if (!account.Transactions.Contains(transaction))
            {
                account.Transactions.Add(transaction);
                account.Gold += item.InGameValue;
                SendBalance(s, account);
                SetAchievementProgress(account, Catalogue.AchievementPurchase, 1);
            }
            s.Send(new SConfirmPendingProduct { ProductId = product });
            s.Send(new SUnLockScreen());
        }

        void Handle(Session s, CAddNonconsumableIAP cmd)
        {
            Account account = FindAccount(s.AccountId);
            string product = IAPManager.NonConsumableProducts.FirstOrDefault(p => p.Value == cmd.ProductId).Key;
            if (product == null)
            {
                s.Send(new SUnLockScreen());
                return;
            }
            if (!string.IsNullOrEmpty(cmd.TransactionId))
            {
                account.Transactions.Add(cmd.TransactionId);
            }
            if (account.Nonconsumables.Add(product))
            {
                SetAchievementProgress(account, Catalogue.AchievementPurchase, 1);
            }
            s.Send(new SConfirmPendingProduct { ProductId = product });
            s.Send(new SUnLockScreen());
        }

        void Handle(Session s, CGetNonconsumableIAPs cmd)
        {
            Account account = FindAccount(s.AccountId);
            s.Send(new SNonconsumables { Products = new HashSet<string>(account.Nonconsumables) });
        }
    }
}
