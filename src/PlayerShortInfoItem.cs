/*
 * Controls one player row. SetShortInfo stores the user, decides which friend, message and squad
 * actions are allowed, passes display data to AvatarNicknameScript and sets the buttons from the
 * friendship status. Ids below 1000 are treated as AI with every action off, and battle statistics
 * rows allow squad invites to non-friends. After Start, UserManager events for short info, added
 * friends and deleted friends refresh the row when they concern the same user id. Enabling the
 * object requests fresh short info for the stored id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayerShortInfoItem : MonoBehaviour
{
    public Button AddButton;
    public Button RemoveButton;
    public Button MessageButton;
    public Button SquadButton;
    public GameObject AvatarNicknamePrefab;
    ShortUserInfo UserInfo;


    /// <summary>
    /// Gates squad invites in the PendingIn, PendingOut and None cases; friends only need
    /// showSquad.
    /// </summary>
    public bool showSquadAll;
	/// <summary>
	/// When true, a squad invite hides this whole row; otherwise only the squad button is disabled.
	/// </summary>
	public bool isSquadMode;

    private AudioSource UIAudioSource;

    /// <summary>
    /// True makes UpdateRelationStatus treat the user as RelationCode.Me, which falls to the
    /// default case and hides all four buttons.
    /// </summary>
    private bool IsAI = false;

    private bool IsBattleStatisticsItem;

    // UI states.
    public bool showAdd = true;
    public bool showRemove = true;
    public bool showMessage = true;
    public bool showSquad = true;

    /// <summary>
    /// Kept so UpdateOnlineStatusAndRelations can repeat the same AvatarNicknameScript setup that
    /// SetShortInfo did.
    /// </summary>
    bool CanShowFullInfo = true;
    bool ShowAvatarRaitingImage = true;

    // Use this for initialization
    void Awake()
    {
        // Needs an object tagged UIAudioSource with an AudioSource in the scene when this
        // component wakes.
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }

    public void PlayUISound()
    {
        UIAudioSource.Play();
    }

    /// <summary>
    /// Sets the info.
    /// </summary>
    /// <param name="info">Short info.</param>
    /// <param name="can_show_full_info">If set to <c>true</c> full info can be shown.</param>
    /// <param name="show_avatar_rating_img">If set to <c>true</c> rating image is shown.</param>
    /// <param name="is_battle_statistics">If set to <c>true</c> shown in battle statistics.</param>
    public void SetShortInfo(ShortUserInfo info, 
        bool can_show_full_info = true,
        bool show_avatar_rating_img = true,
        bool is_battle_statistics = false)
    {
        // All four buttons are made visible first because the default relation case hides them and
        // no other case reactivates MessageButton or SquadButton.
        AddButton.gameObject.SetActive(true);
        RemoveButton.gameObject.SetActive(true);
        MessageButton.gameObject.SetActive(true);
        SquadButton.gameObject.SetActive(true);

        UserInfo = info;

        CanShowFullInfo = can_show_full_info;
        ShowAvatarRaitingImage = show_avatar_rating_img;
        IsBattleStatisticsItem = is_battle_statistics;

        // Example: id 42 is below 1000, so every show flag is cleared and the row becomes AI. Id
        // 5000 in battle statistics keeps Add and Squad but loses Message and Remove, and squad
        // invites open to non-friends.
        if (info.Id < 1000)
        {
            showAdd = false;
            showRemove = false;
            showMessage = false;
            showSquad = false;
            showSquadAll = false;
            IsAI = true;
		}
		else if (is_battle_statistics)
		{
			showMessage = false;
			showRemove = false;
			showSquadAll = true;
		}

        // Full info is never offered for AI users, whatever the caller passed.
        AvatarNicknamePrefab.GetComponent<AvatarNicknameScript>().SetInfo(info, 
            can_show_full_info && !IsAI, 
            show_avatar_rating_img,
            is_battle_statistics);

        UpdateRelationStatus(UserManager.GetInstance().GetUserFriendshipStatus(UserInfo.Id));
	}

	/// <summary>
	/// Updates the online status.
	/// </summary>
	void UpdateOnlineStatusAndRelations(ShortUserInfo info)
	{
		UserInfo = info;
        AvatarNicknamePrefab.GetComponent<AvatarNicknameScript>().SetInfo(UserInfo,
            CanShowFullInfo && !IsAI, 
            ShowAvatarRaitingImage,
            IsBattleStatisticsItem);

        UpdateRelationStatus(UserManager.GetInstance().GetUserFriendshipStatus(UserInfo.Id));
    }
    
    /// <summary>
    /// Handle AddButton click.
    /// </summary>
    private void OnAddClick()
    {
        UserManager.GetInstance().AddFriend(UserInfo.Id);
        UpdateRelationStatus(UserManager.GetInstance().GetUserFriendshipStatus(UserInfo.Id));
    }
    
    /// <summary>
    /// Handle RemoveButton click.
    /// </summary>
    private void OnDeleteClick()
    {
        // The friend is deleted only in the confirmation callback, and the row then refreshes from
        // the status UserManager reports.
        UserManager.GetInstance().ShowMessage(string.Empty, LocalizationManager.GetInstance().GetText("DELETE_FRIEND_CONFIRMATION_MSG"), true, true, false, string.Empty, string.Empty, string.Empty, delegate ()
        {
            UserManager.GetInstance().DeleteFriend(UserInfo.Id);
            UpdateRelationStatus(UserManager.GetInstance().GetUserFriendshipStatus(UserInfo.Id));
        }, null, null, "Hangar", true);
        
    }

    /// <summary>
    /// Handle SquadButton click.
    /// </summary>
    private void OnSquadClicked()
    {
        UserManager.GetInstance().InviteToSquad(UserInfo.Id);
       
		if (isSquadMode) 
        {
			// View in list mode.
			this.gameObject.SetActive (false);
		} 
        else 
        {
			// View in description mode.	
			SquadButton.interactable = false;
		}
    }

    /// <summary>
    /// Handle MessageButton click.
    /// </summary>
    private void OnMessageClick()
    {
        UserManager.GetInstance().OpenChatWithUser(UserInfo.Id);
    }

    /// <summary>
    /// Updates the buttons visibility.
    /// </summary>
    private void UpdateRelationStatus(RelationCode relation)
    {
        // Forcing Me sends AI users to the default branch, which hides every button whatever
        // relation was passed.
        if (IsAI)
        {
            relation = RelationCode.Me;
        }

        switch (relation)
        {
            case RelationCode.Friend:
                {
                    AddButton.gameObject.SetActive(false);
                    RemoveButton.gameObject.SetActive(true);
                    RemoveButton.interactable = showRemove;
                    MessageButton.interactable = showMessage;
                    // A friend can be invited only while online, with showSquad on and not already
                    // in the squad; messaging depends on showMessage alone.
                    SquadButton.interactable = (UserInfo.IsOnline &&
                        showSquad &&
                        (!UserManager.GetInstance().IsInSquad(UserInfo.Id)));
                }
                break;
            case RelationCode.PendingIn:
                {
                    AddButton.gameObject.SetActive(true);
                    RemoveButton.gameObject.SetActive(true);
                    AddButton.interactable = showAdd;
                    RemoveButton.interactable = showRemove;
                    MessageButton.interactable = false;
					// Non-friends also need showSquadAll, which SetShortInfo turns on only for
					// battle statistics rows.
					SquadButton.interactable = (showSquad && showSquadAll &&
						(!UserManager.GetInstance().IsInSquad(UserInfo.Id)));
                }
                break;
            case RelationCode.PendingOut:
                {
                    AddButton.gameObject.SetActive(false);
                    RemoveButton.gameObject.SetActive(true);
                    RemoveButton.interactable = showRemove;
                    MessageButton.interactable = false;
					SquadButton.interactable = (showSquad && showSquadAll &&
						(!UserManager.GetInstance().IsInSquad(UserInfo.Id)));
                }
                break;
            case RelationCode.None:
                {
                    AddButton.gameObject.SetActive(true);
                    RemoveButton.gameObject.SetActive(false);
                    AddButton.interactable = showAdd;
                    MessageButton.interactable = false;
					SquadButton.interactable = (showSquad &&
						showSquadAll &&
						(!UserManager.GetInstance().IsInSquad(UserInfo.Id)));
                }
                break;
            default:
                {
                    AddButton.gameObject.SetActive(false);
                    RemoveButton.gameObject.SetActive(false);
                    MessageButton.gameObject.SetActive(false);
                    SquadButton.gameObject.SetActive(false);
                }
                break;
        }
    }

    // Use this for initialization
    void Start()
    {
        AddButton.onClick.AddListener(OnAddClick);
        RemoveButton.onClick.AddListener(OnDeleteClick);
        SquadButton.onClick.AddListener(OnSquadClicked);
        MessageButton.onClick.AddListener(OnMessageClick);

        // Subscribed in Start and removed in OnDestroy, so a disabled row still receives these
        // updates.
        UserManager.GetInstance().OnGetShortInfo += PlayerShortInfoItem_OnGetShortInfo;
        UserManager.GetInstance().OnAddFriendEvent += PlayerShortInfoItem_OnAddFriendEvent;
        UserManager.GetInstance().OnDeleteFriendEvent += PlayerShortInfoItem_OnDeleteFriendEvent;
    }

    void PlayerShortInfoItem_OnDeleteFriendEvent(int FriendId)
    {
        // Events cover all users; each row reacts only to its own id.
        if (UserInfo.Id != FriendId) return;

        UpdateRelationStatus(UserManager.GetInstance().GetUserFriendshipStatus(UserInfo.Id));
    }

    void PlayerShortInfoItem_OnAddFriendEvent(int FriendId, RelationCode code)
    {
        if (UserInfo.Id != FriendId) return;

        // Add-friend events carry the new relation code, so it is used directly instead of asking
        // UserManager again.
        UpdateRelationStatus(code);
    }

    void PlayerShortInfoItem_OnGetShortInfo(ShortUserInfo info)
    {
        if (info.Id != UserInfo.Id) return;

        UpdateOnlineStatusAndRelations(info);
    }

    void OnEnable()
    {
        // Each time the row is enabled it requests fresh short info; the reply returns through
        // OnGetShortInfo and updates online status and buttons.
        UserManager.GetInstance().GetUserShortInfo(UserInfo.Id);
    }

    void OnDestroy()
    {
        UserManager.GetInstance().OnGetShortInfo -= PlayerShortInfoItem_OnGetShortInfo;
        UserManager.GetInstance().OnAddFriendEvent -= PlayerShortInfoItem_OnAddFriendEvent;
        UserManager.GetInstance().OnDeleteFriendEvent -= PlayerShortInfoItem_OnDeleteFriendEvent;
    }
}
