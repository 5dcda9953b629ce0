using System.Collections.Generic;

/// <summary>
/// Keeps what the server told about other users for this session: the friend lists and each
/// user's short and extended info. Server answers fill it on the network receive thread while the
/// scripts read it on the main thread, so every access takes the lock.
/// </summary>
public class CacheManager
{
    private static CacheManager Instance = null;

    private readonly object CacheLock = new object();
    private FriendsData Friends = new FriendsData();
    private Dictionary<int, ShortUserInfo> ShortInfos = new Dictionary<int, ShortUserInfo>();
    private Dictionary<int, ExtendedUserInfo> ExtendedInfos = new Dictionary<int, ExtendedUserInfo>();

    /// <summary>
    /// The three friend lists as the server last sent them, plus the changes made since. The sets
    /// are live: UserManager edits them in place.
    /// </summary>
    public class FriendsData
    {
        private volatile bool IsValid = false;
        private HashSet<int> FriendsList = new HashSet<int>();
        private HashSet<int> PendingInFriendsList = new HashSet<int>();
        private HashSet<int> PendingOutFriendsList = new HashSet<int>();

        /// <summary>
        /// False until the server has sent the lists once.
        /// </summary>
        public bool IsDataValid()
        {
            return IsValid;
        }

        public HashSet<int> GetFriendsList()
        {
            return FriendsList;
        }

        public HashSet<int> GetPendingInFriendsList()
        {
            return PendingInFriendsList;
        }

        public HashSet<int> GetPendingOutFriendsList()
        {
            return PendingOutFriendsList;
        }

        /// <summary>
        /// New sets are put in place rather than the old ones refilled, so a reader going through
        /// the old sets on another thread is not disturbed.
        /// </summary>
        public void SetLists(HashSet<int> friends_list, HashSet<int> pending_in, HashSet<int> pending_out)
        {
            FriendsList = friends_list != null ? new HashSet<int>(friends_list) : new HashSet<int>();
            PendingInFriendsList = pending_in != null ? new HashSet<int>(pending_in) : new HashSet<int>();
            PendingOutFriendsList = pending_out != null ? new HashSet<int>(pending_out) : new HashSet<int>();
            IsValid = true;
        }
    }

    public static CacheManager GetInstance()
    {
        return Instance;
    }

    /// <summary>
    /// Starts an empty cache, replacing any earlier one (a new session may be another account).
    /// </summary>
    public static void Init()
    {
        Instance = new CacheManager();
    }

    public FriendsData GetFriendsData()
    {
        lock (CacheLock)
        {
            return Friends;
        }
    }

    public void SaveFriendLists(HashSet<int> friends_list, HashSet<int> pending_in, HashSet<int> pending_out)
    {
        lock (CacheLock)
        {
            Friends.SetLists(friends_list, pending_in, pending_out);
        }
    }

    /// <summary>
    /// A user not in the cache gives an info with Id 0.
    /// </summary>
    public ShortUserInfo GetUserShortInfo(int id)
    {
        lock (CacheLock)
        {
            ShortUserInfo info;
            if (ShortInfos.TryGetValue(id, out info))
            {
                return info;
            }
            return new ShortUserInfo();
        }
    }

    public void AddUserShortInfo(ShortUserInfo info)
    {
        // Id 0 is no user (a failed lookup); it is not kept.
        if (info.Id == 0)
            return;

        lock (CacheLock)
        {
            ShortInfos[info.Id] = info;
        }
    }

    /// <summary>
    /// A user not in the cache gives an info with Id 0.
    /// </summary>
    public ExtendedUserInfo GetUserExtendedInfo(int id)
    {
        lock (CacheLock)
        {
            ExtendedUserInfo info;
            if (ExtendedInfos.TryGetValue(id, out info))
            {
                return info;
            }
            return new ExtendedUserInfo();
        }
    }

    public void AddUserExtendedInfo(ExtendedUserInfo info)
    {
        if (info.Id == 0)
            return;

        lock (CacheLock)
        {
            ExtendedInfos[info.Id] = info;
        }
    }

    /// <summary>
    /// Only a cached user is updated; the next short info request brings the others.
    /// </summary>
    public void UpdateUserOnlineStatus(int user_id, bool is_online)
    {
        lock (CacheLock)
        {
            ShortUserInfo info;
            if (ShortInfos.TryGetValue(user_id, out info))
            {
                info.IsOnline = is_online;
                ShortInfos[user_id] = info;
            }
        }
    }
}
