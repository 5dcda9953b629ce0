/*
 * Drives the hangar chat button. A badge shows the unread chat count, is hidden at zero and is
 * refreshed every frame. Clicking the button opens a chat window under HangarUI. A request to chat
 * with a given user replaces any open window with a new one that is told which friend to show.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatButtonScript : MonoBehaviour
{
    public Transform HangarUI;
    public GameObject UnreadMessagesObject;
    public Button ChatButton;
    public GameObject ChatWindowPrefab;
    GameObject ChatWindow;
    Text UnreadMessagesCounterText;

    // Use this for initialization
    void Start ()
    {
        // The counter Text is taken from the badge's children, so the badge object must contain
        // one.
        UnreadMessagesCounterText = UnreadMessagesObject.GetComponentInChildren<Text>();
        ChatButton.onClick.AddListener(OnChatButtonClick);
        Init();
    }

    void Init()
    {
        UpdateUnreadChatsCount();
        UserManager.GetInstance().OnNeedOpenChatWithUser += OnNeedNewChat;
    }

    void OnDestroy()
    {
        UserManager.GetInstance().OnNeedOpenChatWithUser -= OnNeedNewChat;
    }

    void UpdateUnreadChatsCount()
    {
        if (UserManager.GetInstance().GetUnreadChatsCount() == 0)
        {
            UnreadMessagesObject.SetActive(false);
            return;
        }

        UnreadMessagesObject.SetActive(true);
        UnreadMessagesCounterText.text = UserManager.GetInstance().GetUnreadChatsCount().ToString();
    }

    void OnNeedNewChat(int friend_id)
    {
        // Destroying the previous window first leaves just the requested chat open.
        if (ChatWindow != null)
        {
            Destroy(ChatWindow);
        }

        ChatWindow = Instantiate(ChatWindowPrefab, HangarUI);
        ChatWindow.GetComponent<ChatWindowScript>().OpenChatWithUser(friend_id);
        return;
    }

    void OnChatButtonClick()
    {
        ChatWindow = Instantiate(ChatWindowPrefab, HangarUI);
        return;
    }

    // Update is called once per frame
    void Update ()
    {
        UpdateUnreadChatsCount();
	}
}
