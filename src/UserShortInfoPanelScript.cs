/*
 * Friend panel for one user. SetShortInfo stores the user and relation; Start fills id, name and
 * level and sets the buttons from that relation. The add and delete buttons call UserManager and
 * then reapply the status it reports. Button captions switch through LocalizedText keys for each
 * relation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserShortInfoPanelScript : MonoBehaviour 
{
    public Button AddFriendButton;
    public Button DeleteFriendButton;

    public Text AddButtonText;
    public Text DeleteButtonText;
    
    public Text IdText;
    public Text NameText; 
    public Text LevelText;

    ShortUserInfo UserInfo;
    RelationCode UserRelation;

    LocalizedText AddButtonTextLocalization;
    LocalizedText DeleteButtonTextLocalization;

    // Use this for initialization
    void Start()
    {
        // Either LocalizedText component may be absent; UpdateButtons checks each for null before
        // changing a caption.
        AddButtonTextLocalization = AddButtonText.GetComponent<LocalizedText>();
        DeleteButtonTextLocalization = DeleteButtonText.GetComponent<LocalizedText>();

        AddFriendButton.onClick.AddListener(OnAddFriendClick);
        DeleteFriendButton.onClick.AddListener(OnDeleteFriendClick);

        IdText.text = UserInfo.Id.ToString();
        NameText.text = UserInfo.Name;
        LevelText.text = UserInfo.Level.ToString();

        UpdateButtons(UserRelation);

    }

    public void OnAddFriendClick()
    {
        UserManager.GetInstance().AddFriend(UserInfo.Id);
        UpdateButtons(UserManager.GetInstance().GetUserFriendshipStatus(UserInfo.Id));
    }

    public void OnDeleteFriendClick()
    {
        // Deletion runs only in the confirmation callback. The same confirmation text is used
        // whether the delete button reads remove, reject or cancel, since one handler serves
        // Friend, PendingIn and PendingOut.
        UserManager.GetInstance().ShowMessage(string.Empty, LocalizationManager.GetInstance().GetText("DELETE_FRIEND_CONFIRMATION_MSG"), true, true, false, string.Empty, string.Empty, string.Empty, delegate ()
        {
            UserManager.GetInstance().DeleteFriend(UserInfo.Id);
            UpdateButtons(UserManager.GetInstance().GetUserFriendshipStatus(UserInfo.Id));
        }, null, null, "Hangar", true);
    }

    /// <summary>
    /// Must run before Start, which reads both fields to fill the texts and buttons. It does not
    /// touch the UI itself, so a later call changes nothing on screen until a button click
    /// refreshes the buttons.
    /// </summary>
    public void SetShortInfo(ShortUserInfo info, RelationCode relation)
    {
        UserInfo = info;
        UserRelation = relation;
    }

    /// <summary>
    /// Friend shows only delete, captioned remove. PendingIn shows add as accept and delete as
    /// reject. PendingOut shows only delete, captioned cancel. None shows only add. Any other code
    /// hides both buttons.
    /// </summary>
    private void UpdateButtons(RelationCode relation)
    {
        switch(relation)
        {
            case RelationCode.Friend:
            {
                // A friend can only be removed.
                AddFriendButton.gameObject.SetActive(false);
                DeleteFriendButton.gameObject.SetActive(true);
                if (DeleteButtonTextLocalization != null)
                {
                    DeleteButtonTextLocalization.UpdateText("REMOVE_FRIEND_BTN");
                }
            }
            break;
            case RelationCode.PendingIn:
            {
                AddFriendButton.gameObject.SetActive(true);
                DeleteFriendButton.gameObject.SetActive(true);
                if (AddButtonTextLocalization != null)
                {
                    AddButtonTextLocalization.UpdateText("ACCEPT_FRIEND_BTN");
                }
                if (DeleteButtonTextLocalization != null)
                {
                    DeleteButtonTextLocalization.UpdateText("REJECT_FRIEND_BTN");
                }
            }
            break;
            case RelationCode.PendingOut:
            {
                AddFriendButton.gameObject.SetActive(false);
                DeleteFriendButton.gameObject.SetActive(true);
                if (DeleteButtonTextLocalization != null)
                {
                    DeleteButtonTextLocalization.UpdateText("CANCEL_FRIEND_BTN");
                }
            }
            break;
            case RelationCode.None:
            {
                AddFriendButton.gameObject.SetActive(true);
                DeleteFriendButton.gameObject.SetActive(false);
                if (AddButtonTextLocalization != null)
                {
                    AddButtonTextLocalization.UpdateText("ADD_FRIEND_BTN");
                }
            }
            break;
            default:
            {
                AddFriendButton.gameObject.SetActive(false);
                DeleteFriendButton.gameObject.SetActive(false);
            }
            break;
        }
        
    }

    // Update is called once per frame
    void Update()
    {
    }
}
