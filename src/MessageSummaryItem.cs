/*
 * One row in the chat summary list, showing a preview of a conversation's last message and the
 * friend's avatar and name. Every frame it mirrors its selection flag and unread state. A click
 * plays the UI sound and asks the parent MessageSummaryScript to select this friend. It then marks
 * the chat read both in UserManager and in the local summary. The friend id always comes from the
 * summary's last message.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageSummaryItem : MonoBehaviour
{
    public GameObject AvatarNicknamePrefab;
    public Text MessagePreview;
    public GameObject UnreadImage;
    public GameObject SelectedImage;
    ShortUserInfo UserInfo;
    UserHistorySummary MessageSummary;
    MessageSummaryScript ParentSummaryScript;
    public bool IsSelected = false;
    AudioSource UIAudioSource;

    // Use this for initialization
    void Awake()
    {
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }

    public void PlayUISound()
    {
        UIAudioSource.Play();
    }

    void Start()
    {
        // The parent script is looked up in Start, so clicks need the item placed under a
        // MessageSummaryScript.
        ParentSummaryScript = GetComponentInParent<MessageSummaryScript>();
    }

    public void SetUserShortInfo(ShortUserInfo info)
    {
        // Info for a different user is ignored, so a late reply about another friend cannot
        // overwrite this row.
        if (MessageSummary.GetLastMessage().FriendId == info.Id)
        {
            AvatarNicknamePrefab.GetComponent<AvatarNicknameScript>().SetInfo(info, true, true, false);
            UserInfo = info;
        }
    }

    public void SetSummaryMessage(UserHistorySummary message)
    {
        MessageSummary = message;
        UpdateUI();
    }

    public int GetFriendID()
    {
        return MessageSummary.GetLastMessage().FriendId;
    }

    void UpdateUI()
    {
        MessagePreview.text = MessageSummary.GetLastMessage().Text;
    }

    void CheckUnreadMessagesState()
    {
        UnreadImage.gameObject.SetActive(MessageSummary.GetHasUnreadMessages());
    }

    void OnSummaryItemClick()
    {
        PlayUISound();
        Debug.Log("OnSummaryItemClick");
        ParentSummaryScript.SelectSummaryItem(MessageSummary.GetLastMessage().FriendId);
        UserManager.GetInstance().SetUserChatRead(MessageSummary.GetLastMessage().FriendId);
        // Clearing the local flag hides the unread image on the next Update.
        MessageSummary.SetHasUnreadMessages(false);
    }

    // Update is called once per frame
    void Update ()
    {
        if (IsSelected)
        {
            SelectedImage.gameObject.SetActive(true);
        }
        else
        {
            SelectedImage.gameObject.SetActive(false);
        }
        CheckUnreadMessagesState();
    }
}
