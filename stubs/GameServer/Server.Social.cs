// Stand-in for the game's server: friends, user info, chat messages and squads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Server
    {
        //==============================
        // Friends
        //==============================

        public RelationCode Relation(Account account, int other_id)
        {
            if (account.Id == other_id)
            {
                return RelationCode.Me;
            }
            if (account.Friends.Contains(other_id))
            {
                return RelationCode.Friend;
            }
            if (account.PendingIn.Contains(other_id))
            {
                return RelationCode.PendingIn;
            }
            if (account.PendingOut.Contains(other_id))
            {
                return RelationCode.PendingOut;
            }
            return RelationCode.None;
        }

        void Handle(Session s, CGetFriendsList cmd)
        {
            Account account = FindAccount(s.AccountId);
            s.Send(new SUpdateFriends
            {
                Status = QueryStatusCode.Ok,
                Friends = new HashSet<int>(account.Friends),
                PendingIn = new HashSet<int>(account.PendingIn),
                PendingOut = new HashSet<int>(account.PendingOut)
            });
        }

        /// <summary>
        /// A request to someone who asked us first makes both friends; otherwise it waits as
        /// pending on both sides. The other side is told at once when online (else it reads its
        /// lists at its next login).
        /// </summary>
        void Handle(Session s, CAddFriend cmd)
        {
            Account account = FindAccount(s.AccountId);
            Account other = FindAccount(cmd.FriendId);
            if (other == null || other.Id == account.Id)
            {
                s.Send(new SAddFriendResponse { Status = QueryStatusCode.Fail, FriendId = cmd.FriendId });
                return;
            }
            if (account.Friends.Contains(other.Id))
            {
                s.Send(new SAddFriendResponse { Status = QueryStatusCode.Ok, FriendId = other.Id });
                return;
            }
            if (account.PendingIn.Contains(other.Id))
            {
                account.PendingIn.Remove(other.Id);
                other.PendingOut.Remove(account.Id);
                account.Friends.Add(other.Id);
                other.Friends.Add(account.Id);
                s.Send(new SAddFriendResponse { Status = QueryStatusCode.Ok, FriendId = other.Id });
                SendTo(other.Id, new SIncomingAddFriendRequest { FriendId = account.Id, Code = RelationCode.Friend });
                AddAchievementProgress(account, Catalogue.AchievementAddFriends, 1);
                AddAchievementProgress(other, Catalogue.AchievementAddFriends, 1);
                return;
            }
            account.PendingOut.Add(other.Id);
            other.PendingIn.Add(account.Id);
            s.Send(new SAddFriendResponse { Status = QueryStatusCode.Ok, FriendId = other.Id });
            SendTo(other.Id, new SIncomingAddFriendRequest { FriendId = account.Id, Code = RelationCode.PendingIn });
        }

        void Handle(Session s, CDeleteFriend cmd)
        {
            Account account = FindAccount(s.AccountId);
            Account other = FindAccount(cmd.FriendId);
            if (other == null)
            {
                s.Send(new SDeleteFriendResponse { Status = QueryStatusCode.Fail, FriendId = cmd.FriendId });
                return;
            }
            bool was_related = account.Friends.Remove(other.Id) | account.PendingIn.Remove(other.Id) | account.PendingOut.Remove(other.Id);
            other.Friends.Remove(account.Id);
            other.PendingIn.Remove(account.Id);
            other.PendingOut.Remove(account.Id);
            s.Send(new SDeleteFriendResponse { Status = QueryStatusCode.Ok, FriendId = other.Id });
            if (was_related)
            {
                SendTo(other.Id, new SIncomingDeleteFriendRequest { FriendId = account.Id });
            }
        }

        void Handle(Session s, CFindUserAndStatus cmd)
        {
            Account account = FindAccount(s.AccountId);
            Account found = string.IsNullOrEmpty(cmd.Name) ? null : FindAccountByName(cmd.Name.Trim());
            if (found == null)
            {
                s.Send(new SFindUserResp { Id = 0, Code = RelationCode.None });
                return;
            }
            s.Send(new SFindUserResp { Id = found.Id, Code = Relation(account, found.Id) });
        }

        //==============================
        // User info
        //==============================

        void Handle(Session s, CGetUserShortInfo cmd)
        {
            Account other = FindAccount(cmd.UserId);
            if (other == null)
            {
                s.Send(new SShortUserInfo { Info = new ShortUserInfo(0, string.Empty, 0, QueryStatusCode.Fail, 0, 0, 0, 0xFF, false) });
                return;
            }
            s.Send(new SShortUserInfo
            {
                Info = new ShortUserInfo(other.Id, other.Name, other.Level, QueryStatusCode.Ok, other.AvatarId, other.Score,
                    LeaderBoardPosition(other.Id), other.CallsignId, IsOnline(other.Id))
            });
        }

        void Handle(Session s, CGetUserExtendedInfo cmd)
        {
            Account other = FindAccount(cmd.UserId);
            if (other == null)
            {
                s.Send(new SExtendedUserInfo { Id = 0 });
                return;
            }
            s.Send(new SExtendedUserInfo
            {
                Id = other.Id,
                UserCurrentShipId = other.CurrentShip,
                UserFlightsStats = other.Flights,
                UserKillsStats = other.Kills,
                UserDeathsStats = other.Deaths
            });
        }

        void Handle(Session s, CGetUserOnlineStatus cmd)
        {
            s.Send(new SUserOnlineStatus { UserId = cmd.UserId, IsOnline = IsOnline(cmd.UserId) });
        }

        //==============================
        // Messages
        //==============================

        /// <summary>
        /// Only friends can be written to. Delivered at once when the friend is online, otherwise
        /// kept in the friend's account until it asks with CRecieveUserMessage.
        /// </summary>
        void Handle(Session s, CSendUserMessage cmd)
        {
            Account account = FindAccount(s.AccountId);
            Account other = FindAccount(cmd.RecieverId);
            if (other == null || !account.Friends.Contains(other.Id) || string.IsNullOrEmpty(cmd.Message))
            {
                Log("message from " + account.Id + " to " + cmd.RecieverId + " refused");
                return;
            }
            DateTime time = DateTime.UtcNow;
            if (!SendTo(other.Id, new SUserMessage { SenderId = account.Id, Time = time, Message = cmd.Message }))
            {
                other.Messages.Add(new StoredMessage { SenderId = account.Id, Time = time, Text = cmd.Message });
            }
        }

        void Handle(Session s, CRecieveUserMessage cmd)
        {
            Account account = FindAccount(s.AccountId);
            foreach (StoredMessage message in account.Messages)
            {
                s.Send(new SUserMessage { SenderId = message.SenderId, Time = message.Time, Message = message.Text });
            }
            account.Messages.Clear();
        }

        //==============================
        // Squads (kept in memory only: a squad ends with its leader's connection)
        //==============================

        public const int MaxSquadSize = 5;

        public class Squad
        {
            public int LeaderId;
            /// <summary>
            /// Every member's status, the leader's included (Leader, or WaitingSquadBattle /
            /// InSquadBattle once the battle is called).
            /// </summary>
            public Dictionary<int, SquadMemberStatus> Members = new Dictionary<int, SquadMemberStatus>();
        }

        public readonly List<Squad> Squads = new List<Squad>();

        /// <summary>
        /// The squad the account leads, belongs to or is invited to; null when none.
        /// </summary>
        public Squad FindSquad(int account_id)
        {
            return Squads.Find(squad => squad.Members.ContainsKey(account_id));
        }

        private ushort CurrentShipOf(int account_id)
        {
            Account account = FindAccount(account_id);
            return account == null ? (ushort)0 : account.CurrentShip;
        }

        /// <summary>
        /// Tells every member of the squad (the invited too) the status of one member.
        /// </summary>
        public void BroadcastSquadMember(Squad squad, int user_id, SquadMemberStatus status)
        {
            SSquadMemberInfo message = new SSquadMemberInfo { UserId = user_id, Status = status, ShipId = CurrentShipOf(user_id) };
            foreach (int member in squad.Members.Keys.ToList())
            {
                SendTo(member, message);
            }
        }

        void Handle(Session s, CInviteSquad cmd)
        {
            Squad squad = FindSquad(s.AccountId);
            if (squad != null && squad.LeaderId != s.AccountId)
            {
                // Only a leader invites; the client checks this too.
                return;
            }
            Account invited = FindAccount(cmd.UserId);
            bool is_new_squad = squad == null;
            if (is_new_squad)
            {
                squad = new Squad();
                squad.LeaderId = s.AccountId;
                squad.Members[s.AccountId] = SquadMemberStatus.Leader;
                Squads.Add(squad);
                s.Send(new SSquadMemberInfo { UserId = s.AccountId, Status = SquadMemberStatus.Leader, ShipId = CurrentShipOf(s.AccountId) });
            }

            SquadMemberStatus refusal = SquadMemberStatus.None;
            if (invited == null || invited.Id == s.AccountId || !IsOnline(invited.Id))
            {
                refusal = SquadMemberStatus.Offline;
            }
            else if (FindSquad(invited.Id) != null || squad.Members.Count >= MaxSquadSize)
            {
                refusal = SquadMemberStatus.Declined;
            }
            if (refusal != SquadMemberStatus.None)
            {
                s.Send(new SSquadMemberInfo { UserId = cmd.UserId, Status = refusal, ShipId = 0 });
                if (is_new_squad)
                {
                    DisbandSquad(squad);
                }
                return;
            }

            squad.Members[invited.Id] = SquadMemberStatus.Invited;
            BroadcastSquadMember(squad, invited.Id, SquadMemberStatus.Invited);
            SendTo(invited.Id, new SJoinSquadRequest { LeaderId = squad.LeaderId });
        }

        void Handle(Session s, CJoinSquad cmd)
        {
            Squad squad = FindSquad(s.AccountId);
            if (squad == null || squad.Members[s.AccountId] != SquadMemberStatus.Invited)
            {
                s.Send(new SSquadMemberInfo { UserId = s.AccountId, Status = SquadMemberStatus.None, ShipId = 0 });
                return;
            }
            if (cmd.Status != QueryStatusCode.Ok)
            {
                BroadcastSquadMember(squad, s.AccountId, SquadMemberStatus.Declined);
                RemoveFromSquad(squad, s.AccountId);
                return;
            }
            squad.Members[s.AccountId] = SquadMemberStatus.Active;
            // The new member hears about everyone already there, then everyone hears about it.
            foreach (KeyValuePair<int, SquadMemberStatus> member in squad.Members.ToList())
            {
                if (member.Key != s.AccountId)
                {
                    s.Send(new SSquadMemberInfo { UserId = member.Key, Status = member.Value, ShipId = CurrentShipOf(member.Key) });
                }
            }
            BroadcastSquadMember(squad, s.AccountId, SquadMemberStatus.Active);
        }

        /// <summary>
        /// Own id: leave (a leader leaving ends the squad). Another id, from the leader: remove.
        /// </summary>
        void Handle(Session s, CLeaveSquad cmd)
        {
            Squad squad = FindSquad(s.AccountId);
            if (squad == null)
            {
                s.Send(new SSquadMemberInfo { UserId = s.AccountId, Status = SquadMemberStatus.None, ShipId = 0 });
                return;
            }
            if (cmd.UserId != s.AccountId && squad.LeaderId != s.AccountId)
            {
                return;
            }
            if (!squad.Members.ContainsKey(cmd.UserId))
            {
                return;
            }
            if (cmd.UserId == squad.LeaderId)
            {
                DisbandSquad(squad);
                return;
            }
            BroadcastSquadMember(squad, cmd.UserId, SquadMemberStatus.None);
            RemoveFromSquad(squad, cmd.UserId);
        }

        /// <summary>
        /// Takes a member out; a squad left with its leader alone ends.
        /// </summary>
        private void RemoveFromSquad(Squad squad, int user_id)
        {
            squad.Members.Remove(user_id);
            if (squad.Members.Count <= 1)
            {
                DisbandSquad(squad);
            }
        }

        public void DisbandSquad(Squad squad)
        {
            foreach (int member in squad.Members.Keys.ToList())
            {
                if (member != squad.LeaderId)
                {
                    BroadcastSquadMember(squad, member, SquadMemberStatus.None);
                }
            }
            SendTo(squad.LeaderId, new SSquadMemberInfo { UserId = squad.LeaderId, Status = SquadMemberStatus.None, ShipId = 0 });
            squad.Members.Clear();
            Squads.Remove(squad);
        }

        void Handle(Session s, CSquadMessage cmd)
        {
            Squad squad = FindSquad(s.AccountId);
            if (squad == null || squad.Members[s.AccountId] == SquadMemberStatus.Invited || string.IsNullOrEmpty(cmd.Message))
            {
                return;
            }
            SSquadMessage message = new SSquadMessage { SenderId = s.AccountId, Time = DateTime.UtcNow, Message = cmd.Message };
            foreach (KeyValuePair<int, SquadMemberStatus> member in squad.Members)
            {
                if (member.Key != s.AccountId && member.Value > SquadMemberStatus.Invited)
                {
                    SendTo(member.Key, message);
                }
            }
        }

        /// <summary>
        /// The leader's Ok calls the squad to battle (WaitingSquadBattle), its Fail calls it off;
        /// a member's Ok answers the call (WaitingSquadBattle), its Fail stays out (Active). The
        /// battle itself is started by the battle handlers from the waiting members.
        /// </summary>
        void Handle(Session s, CJoinSquadBattle cmd)
        {
            Squad squad = FindSquad(s.AccountId);
            if (squad == null || squad.Members[s.AccountId] == SquadMemberStatus.Invited)
            {
                return;
            }
            SquadMemberStatus status;
            if (s.AccountId == squad.LeaderId)
            {
                status = cmd.Status == QueryStatusCode.Ok ? SquadMemberStatus.WaitingSquadBattle : SquadMemberStatus.Leader;
                if (status == SquadMemberStatus.Leader)
                {
                    foreach (int member in squad.Members.Keys.ToList())
                    {
                        if (member != squad.LeaderId && squad.Members[member] == SquadMemberStatus.WaitingSquadBattle)
                        {
                            squad.Members[member] = SquadMemberStatus.Active;
                            BroadcastSquadMember(squad, member, SquadMemberStatus.Active);
                        }
                    }
                }
            }
            else
            {
                if (squad.Members[squad.LeaderId] != SquadMemberStatus.WaitingSquadBattle)
                {
                    return;
                }
                status = cmd.Status == QueryStatusCode.Ok ? SquadMemberStatus.WaitingSquadBattle : SquadMemberStatus.Active;
            }
            squad.Members[s.AccountId] = status;
            BroadcastSquadMember(squad, s.AccountId, status);
        }

        /// <summary>
        /// A member going offline leaves its squad; a leader going offline ends it.
        /// </summary>
        void OnSessionClosedSocial(Session s)
        {
            Squad squad = FindSquad(s.AccountId);
            if (squad == null)
            {
                return;
            }
            if (squad.LeaderId == s.AccountId)
            {
                DisbandSquad(squad);
            }
            else
            {
                BroadcastSquadMember(squad, s.AccountId, SquadMemberStatus.Offline);
                RemoveFromSquad(squad, s.AccountId);
            }
        }
    }
}
