/*
 * Fills a scrolling list with one short-info item per friend and keeps it in step with friend
 * additions and deletions reported by UserManager. Once logged in, either at Start or on the later
 * login event, it subscribes to friend events and requests the friends list. When the list arrives
 * it asks for each friend's short info, and each GetShortInfo callback creates that friend's item
 * the first time. In Squad mode only online friends who are not in a squad stay visible. Update
 * picks the empty-state text from the item count and the NoFriendsShown flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendsListPanel : MonoBehaviour
{
	public GameObject ShortInfoPrefab;
	public GameObject Content;
	public Text NoFriendsText;
	/// <summary>
	/// Ids of current friends. GetShortInfo ignores info for ids not in this set, so short info for
	/// other users never creates items.
	/// </summary>
	private HashSet<int> FriendsList = new HashSet<int>();
	/// <summary>
	/// Created in Start. It maps a friend id to its item, so each friend gets at most one item and
	/// deletions can find it.
	/// </summary>
	private Dictionary<int, GameObject> ShortInfoInstances;
	private FriendsWndController.WindowMode Mode;
	/// <summary>
	/// True while no item is visible in the current mode. Update reads it to choose whether to show
	/// the empty-state text.
	/// </summary>
	private bool NoFriendsShown = true;

	public void SetMode(FriendsWndController.WindowMode mode)
	{
		Mode = mode;
		// Cleared below when an item is shown in the new mode.
		NoFriendsShown = true;
		// Before Start there are no items to filter. Only Mode and the flag are stored, and later
		// GetShortInfo calls apply them.
		if (ShortInfoInstances == null)
		{
			return;
		}
		foreach (var pair in ShortInfoInstances)
		{
            ShortUserInfo? info = UserManager.GetInstance().GetUserShortInfo(pair.Key);
			// Outside Squad mode every item is shown. In Squad mode an item stays visible only if
			// its info is available, the friend is online, and the friend is not in a squad.
			if(mode != FriendsWndController.WindowMode.Squad || 
				(info != null && info.Value.IsOnline == true && UserManager.GetInstance().IsInSquad(info.Value.Id) == false))
			{
				NoFriendsShown = false;
				pair.Value.gameObject.SetActive(true);
            }
			else
			{
				pair.Value.gameObject.SetActive(false);
			}
		}
	}
	void Start()
	{
		ShortInfoInstances = new Dictionary<int, GameObject>();
		if (UserManager.GetInstance().IsLogged())
		{
			LoadFriendsAndSubscribe();
		}
		else
		{
			UserManager.GetInstance().OnLoginSucceded += OnLogin;
		}
	}

	private void OnDestroy()
	{
		UserManager.GetInstance().OnLoginSucceded -= OnLogin;
		UserManager.GetInstance().OnAddFriendEvent -= FriendAdded;
		UserManager.GetInstance().OnDeleteFriendEvent -= FriendDeleted;
		UserManager.GetInstance().OnGetShortInfo -= GetShortInfo;
		UserManager.GetInstance().OnFriendsLoaded -= FriendsLoaded;
	}

	private void OnLogin()
	{
		UserManager.GetInstance().OnLoginSucceded -= OnLogin;
		LoadFriendsAndSubscribe();
	}

	private void LoadFriendsAndSubscribe()
	{
		UserManager.GetInstance().OnAddFriendEvent += FriendAdded;
		UserManager.GetInstance().OnDeleteFriendEvent += FriendDeleted;
		UserManager.GetInstance().OnGetShortInfo += GetShortInfo;
		UserManager.GetInstance().OnFriendsLoaded += FriendsLoaded;
		UserManager.GetInstance().LoadFriendsList();
	}

	private void FriendsLoaded(QueryStatusCode status)
	{
        if (status == QueryStatusCode.Ok)
        {
            // The handler stays subscribed after a failure, so a later load result is still
            // handled.
            UserManager.GetInstance().OnFriendsLoaded -= FriendsLoaded;
            FriendsList = new HashSet<int>(UserManager.GetInstance().GetFriendsList());
            foreach (int friendId in FriendsList)
            {
                // The return value is unused. Items are created when the info arrives through
                // OnGetShortInfo into GetShortInfo.
                UserManager.GetInstance().GetUserShortInfo(friendId);
            }
        }
        else
        {
            UserManager.GetInstance().ShowReconnectMb();
        }
    }

    private void GetShortInfo(ShortUserInfo info)
	{
		if (FriendsList.Contains(info.Id) &&
			ShortInfoInstances.ContainsKey(info.Id) == false)
		{
			GameObject instance =  Instantiate(ShortInfoPrefab, Content.transform);
			PlayerShortInfoItem item = instance.GetComponentInChildren<PlayerShortInfoItem>(true);
			item.SetShortInfo(info, true, true, false);
			item.isSquadMode = Mode == FriendsWndController.WindowMode.Squad;
			ShortInfoInstances.Add(info.Id, instance);
			if (Mode == FriendsWndController.WindowMode.Squad)
			{
				// Hidden items are still stored in the map, so a later SetMode can show them
				// again.
				if (info.IsOnline == false || UserManager.GetInstance().IsInSquad(info.Id))
				{ 
					instance.gameObject.SetActive(false); 
				}
				else
				{
					NoFriendsShown = false;
				}
			}
			else
			{
				NoFriendsShown = false;
			}
		}
	}

	private void FriendAdded(int friend_id, RelationCode code)
	{
		if(code == RelationCode.Friend)
		{
			FriendsList.Add(friend_id);
			UserManager.GetInstance().GetUserShortInfo(friend_id);
		}
	}

	private void FriendDeleted(int friend_id)
	{
		// Removing an absent id does nothing. If an item exists, it is destroyed and dropped from
		// the map.
		FriendsList.Remove(friend_id);
		if (ShortInfoInstances.ContainsKey(friend_id))
		{
			Destroy(ShortInfoInstances[friend_id]);
			ShortInfoInstances.Remove(friend_id);
		}
	}

	private void Update()
	{
		// With no items at all, the generic no-friends text is shown whatever the mode.
		if (ShortInfoInstances.Count == 0)
		{
			NoFriendsText.gameObject.SetActive(true);
			NoFriendsText.text = LocalizationManager.GetInstance().GetText("NO_FRIENDS_TEXT");
			return;
		}
		if (NoFriendsShown)
		{
			if (Mode == FriendsWndController.WindowMode.Squad)
			{
				NoFriendsText.gameObject.SetActive(true);
				NoFriendsText.text = LocalizationManager.GetInstance().GetText("NO_FRIENDS_FOR_SQUAD_TEXT");
            }
			else
			{
				NoFriendsText.gameObject.SetActive(true);
				NoFriendsText.text = LocalizationManager.GetInstance().GetText("NO_FRIENDS_TEXT");
			}
		}
		else
		{
			NoFriendsText.gameObject.SetActive(false);
		}
	}
}
