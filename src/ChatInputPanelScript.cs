/*
 * Sends typed messages to the user set by SetUserId, hiding the whole panel while that id is 0.
 * Sending is refused with a localized notice unless the user is a friend, and empty text is
 * dropped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatInputPanelScript : MonoBehaviour
{
    public InputField MessageInput;
    public Button SendMessageButton;
    int CurrentUserId;
    string UserNotFriendHeader;
    string UserNotFriendText;
    // Use this for initialization
    void Start ()
    {
        // Messages longer than 400 characters cannot be typed.
        MessageInput.characterLimit = 400;
        UserNotFriendHeader = LocalizationManager.GetInstance().GetText("USER_NOT_FRIEND_HEADER");
        UserNotFriendText = LocalizationManager.GetInstance().GetText("USER_NOT_FRIEND_TEXT");
        SendMessageButton.onClick.AddListener(OnSendMessageClick);
        UpdateUI();
    }

    void OnSendMessageClick()
    {
        
        RelationCode friend_status = UserManager.GetInstance().GetUserFriendshipStatus(CurrentUserId);
        // The input is cleared on refusal too, so the typed text is not kept.
        if (friend_status != RelationCode.Friend)
        {
            MessageInput.text = string.Empty;
            UserManager.GetInstance().ShowMessage(UserNotFriendHeader, UserNotFriendText, false, false, false, string.Empty, string.Empty, string.Empty, null, null, null, "Hangar", true);
            return; //cant send message without friendship
        }
        string message_text = MessageInput.text;
        MessageInput.text = string.Empty;
        // Checked after the input is cleared; id 0 means no chat is open.
        if (message_text.Length == 0 || CurrentUserId == 0) {
            return;
        }
        UserManager.GetInstance().SendMessageToUser(CurrentUserId, message_text);
    }

    public void SetUserId(int user_id)
    {
        CurrentUserId = user_id;
        UpdateUI();
    }

    void UpdateUI()
    {
        MessageInput.text = string.Empty;
        // Deactivating its own object keeps the panel hidden until SetUserId is called with a
        // non-zero id.
        gameObject.SetActive(CurrentUserId != 0);
    }
}
