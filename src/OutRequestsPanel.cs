/*
 * Lists the outgoing friend requests that are still pending. Start subscribes at once if the user
 * is logged in, and otherwise waits for login. LoadFriendsAndSubscribe hooks the friend events and
 * asks for the friend list. On a successful load, the pending-out ids go into PendingOutList and a
 * short-info request is sent for each one. OnGetShortInfo then creates one row per id. FriendAdded
 * and FriendDeleted keep the set and the rows in step, and every change refreshes the empty-list
 * label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OutRequestsPanel : MonoBehaviour
{
    public GameObject                   ShortInfoPrefab;
    public GameObject                   Content;
    /// <summary>
    /// Holds the ids of users this player has sent requests to. Rows are created only for ids in
    /// this set.
    /// </summary>
    private HashSet<int>                PendingOutList = new HashSet<int>();
    /// <summary>
    /// Maps a user id to its row object, so short info that arrives twice for one id does not add a
    /// second row.
    /// </summary>
    private Dictionary<int, GameObject> ShortInfoInstances;
    public Text                         NoOutgoingText;

    // Use this for initialization
    void Start()
    {
        ShortInfoInstances = new Dictionary<int, GameObject>();

        if (UserManager.GetInstance().IsLogged())
        {
            LoadFriendsAndSubscribe();
        }
        else
            UserManager.GetInstance().OnLoginSucceded += OnLogin;
    }

    void OnEnable()
    {
        UpdateEmptyListText();
    }

    void OnDestroy()
    {
        // Removing a handler that was never attached does nothing, so all five can be removed
        // whatever state the panel reached.
        UserManager.GetInstance().OnLoginSucceded -= OnLogin;
        UserManager.GetInstance().OnAddFriendEvent -= FriendAdded;
        UserManager.GetInstance().OnDeleteFriendEvent -= FriendDeleted;
        UserManager.GetInstance().OnGetShortInfo -= OnGetShortInfo;
        UserManager.GetInstance().OnFriendsLoaded -= FriendsLoaded;
    }

    private void OnLogin()
    {
        // OnLogin detaches itself so that a later login does not attach the friend handlers a
        // second time.
        UserManager.GetInstance().OnLoginSucceded -= OnLogin;
        LoadFriendsAndSubscribe();
    }

    void LoadFriendsAndSubscribe()
    {
        UserManager.GetInstance().OnAddFriendEvent += FriendAdded;
        UserManager.GetInstance().OnDeleteFriendEvent += FriendDeleted;
        UserManager.GetInstance().OnGetShortInfo += OnGetShortInfo;
        UserManager.GetInstance().OnFriendsLoaded += FriendsLoaded;
        UserManager.GetInstance().LoadFriendsList();
    }

    void FriendsLoaded(QueryStatusCode status)
    {
        if (status == QueryStatusCode.Success)
        {
            // The handler is removed only on success. After a failure it stays attached, so a
            // later list load still reaches this method.
            UserManager.GetInstance().OnFriendsLoaded -= FriendsLoaded;
            // The set is replaced as a whole, and ids added earlier by FriendAdded are dropped if
            // the list lacks them.
            PendingOutList = new HashSet<int>(UserManager.GetInstance().GetPendingOutFriendsList());

            foreach (int i in PendingOutList)
            {
                UserManager.GetInstance().GetUserShortInfo(i);
            }
        }
        else
        {
            UserManager.GetInstance().ShowReconnectMb();
        }

        UpdateEmptyListText();
    }
   
    void OnGetShortInfo(ShortUserInfo info)
    {
        RelationCode ShortInfoCode = RelationCode.None;

        // Short-info events fire for every user that anyone requests, so ids outside
        // PendingOutList leave the code at None and are ignored.
        if (PendingOutList.Contains(info.Id))
            ShortInfoCode = RelationCode.PendingOut;

        if ((ShortInfoCode != RelationCode.None) && !ShortInfoInstances.ContainsKey(info.Id))
        {
            GameObject NewInstance = Instantiate(ShortInfoPrefab, Content.transform);
            PlayerShortInfoItem ShortInfoScript = NewInstance.GetComponentInChildren<PlayerShortInfoItem>();
            ShortInfoScript.SetShortInfo(info, true, true, false);
            ShortInfoInstances.Add(info.Id, NewInstance);
        }
    }

    void FriendAdded(int friend_id, RelationCode code)
    {
        // An accepted request drops the row and the id.
        if (code == RelationCode.Friend)
        {
            if(ShortInfoInstances.ContainsKey(friend_id))
            {
                Destroy(ShortInfoInstances[friend_id]);
                ShortInfoInstances.Remove(friend_id);
            }
            PendingOutList.Remove(friend_id);
        }
        else if (code == RelationCode.PendingOut)
        {
            // A new outgoing request is recorded at once, but its row appears only when the
            // requested short info arrives. An id that is already known is not requested again.
            if (!PendingOutList.Contains(friend_id))
            {
                PendingOutList.Add(friend_id);
                UserManager.GetInstance().GetUserShortInfo(friend_id);
            }
        }

        UpdateEmptyListText();
    }

    void FriendDeleted(int friend_id)
    {
        // A deletion clears the row and the id whether or not they exist.
        if (ShortInfoInstances.ContainsKey(friend_id))
        {
            Destroy(ShortInfoInstances[friend_id]);
            ShortInfoInstances.Remove(friend_id);
        }
        PendingOutList.Remove(friend_id);
        UpdateEmptyListText();
    }

    void UpdateEmptyListText()
    {
        // PendingOutList stays empty until the first successful load.
        if (PendingOutList == null || PendingOutList.Count <= 0)
        {
            NoOutgoingText.gameObject.SetActive(true);
        }
        else
        {
            NoOutgoingText.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
