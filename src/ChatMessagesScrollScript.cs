/*
 * Shows the message list of the open chat and recycles message item objects rather than destroying
 * them. NewChatOpen loads a friend's history and builds the items, and OnNewMessage appends live
 * messages for that friend. Deletion, by button or by event, clears the list and disables input.
 * Every frame CheckNoChats shows the empty notice, and it clears the items when the user has no
 * chats and none is open. Removed items are deactivated, unparented and kept in MessageItemsCache,
 * and both build paths reuse them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatMessagesScrollScript : MonoBehaviour
{
    public RectTransform ChatMessagesLayout;
    public Text NoMessagesInfo;
    public Button DeleteChatButton;
    public ScrollRect ChatScrollBar;
    public ChatInputPanelScript InputPanel;
    public GameObject MessageItemPrefab;
    /// <summary>
    /// Zero means no chat is open; input, deletion and CheckNoChats all treat it that way.
    /// </summary>
    int CurrentChatFriendId;
    Vector2 LastScrollValue = new Vector2(0, 0);
    List<UserMessage> CurrentChatHistory;
    List<GameObject> MessageItemsCache = new List<GameObject>();
    string DeleteChatMBHeader;
    string DeleteChatMBText;
    ShortUserInfo CurrentUserInfo;
    /// <summary>
    /// Keeps Update from checking chats before Init has subscribed and reset the input panel.
    /// </summary>
    bool IsInitFinished = false;

    // Use this for initialization
    void Start ()
    {
        DeleteChatMBHeader = LocalizationManager.GetInstance().GetText("DELETE_CHAT_MB_HEADER");
        DeleteChatMBText = LocalizationManager.GetInstance().GetText("DELETE_CHAT_MB_TEXT");
        Init();
    }

    void OnDestroy()
    {
        UserManager.GetInstance().OnNewMessage -= OnNewMessage;
        UserManager.GetInstance().OnMessageHistoryDeleted -= OnMessageHistoryDeleted;
    }

    void Init()
    {
        DeleteChatButton.onClick.AddListener(OnDeleteChatButtonClick);
        UserManager.GetInstance().OnNewMessage += OnNewMessage;
        UserManager.GetInstance().OnMessageHistoryDeleted += OnMessageHistoryDeleted;
        InputPanel.SetUserId(0);
        DeleteChatButton.interactable = false;
        IsInitFinished = true;
    }

    void CheckNoChats()
    {
        // A chat opened with a friend counts even if the summary list is still empty.
        bool has_chats = UserManager.GetInstance().GetChatsSummary().Count != 0 || CurrentChatFriendId != 0;
        // Children are removed only while there is nothing to show, so an open chat is never
        // cleared here.
        if (transform.childCount > 0 && !has_chats)
        {
            RemoveAllMessageInstances();
        }
        NoMessagesInfo.gameObject.SetActive(has_chats == false);
        DeleteChatButton.interactable = has_chats == true;

        if(has_chats == false)
        {
            InputPanel.SetUserId(0);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if(IsInitFinished)
        {
            CheckNoChats();
        }
    }

    void OnNewMessage(UserMessage message)
    {
        if (message.FriendId != CurrentChatFriendId) {
            return;
        }
        // The open chat is marked read at once, since the message is shown immediately.
        UserManager.GetInstance().SetUserChatRead(CurrentChatFriendId);
        // With 30 or more items shown, the oldest item (first child) is reused for the new message
        // and moved to the bottom, so the list grows no further.
        if (transform.childCount >= 30)
        {
            var dummy_ref = transform.GetChild(0);
            // Incoming messages use the friend's info; all others use the player's own info.
            if (message.Direction == UserMessageDirection.Incoming)
            {
                dummy_ref.GetComponent<MessageItemScript>().SetMessageData(message, CurrentUserInfo);
            }
            else
            {
                dummy_ref.GetComponent<MessageItemScript>().SetMessageData(message, UserManager.GetInstance().GetMyShortInfo());
            }
            dummy_ref.SetAsLastSibling();
            return;
        }
        GameObject instance;
        // A cached item is reparented and reactivated before use; a new prefab instance is made
        // only when the cache is empty.
        if (MessageItemsCache.Count != 0)
        {
            instance = MessageItemsCache[0];
            MessageItemsCache.RemoveAt(0);
            instance.transform.SetParent(transform);
            instance.SetActive(true);
        }
        else
        {
            instance = Instantiate(MessageItemPrefab, transform);
        }
        var message_info = instance.GetComponent<MessageItemScript>();
        if (message.Direction == UserMessageDirection.Incoming)
        {
            message_info.SetMessageData(message, CurrentUserInfo);
        }
        else
        {
            message_info.SetMessageData(message, UserManager.GetInstance().GetMyShortInfo());
        }

        instance.transform.SetAsLastSibling();
        instance.name = String.Format("message item {0}", MessageItemsCache.Count - 1);
    }

    void RemoveAllMessageInstances()
    {
        // Each child is deactivated and cached before DetachChildren unparents them all in one
        // step.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            child.gameObject.SetActive(false);
            MessageItemsCache.Add(child.gameObject);
        }
        transform.DetachChildren();
    }

    public void NewChatOpen(int friend_id, ShortUserInfo user_info)
    {
        CurrentUserInfo = user_info;
        CurrentChatFriendId = friend_id;
        // The history is read once here; later messages arrive through OnNewMessage.
        CurrentChatHistory = UserManager.GetInstance().GetUserChatHistory(friend_id);
        if(CurrentChatHistory.Count > 0)
        {
            DeleteChatButton.interactable = true;
        }
        InputPanel.SetUserId(friend_id);
        CreateMessageObjects();
        // Rebuilding the layout immediately gives the new items their sizes before the content is
        // repositioned.
        LayoutRebuilder.ForceRebuildLayoutImmediate(ChatMessagesLayout);
        // Only the world y of the layout is set to 0; x, z and rotation are kept.
        ChatMessagesLayout.SetPositionAndRotation(new Vector3(ChatMessagesLayout.position.x, 0, ChatMessagesLayout.position.z), ChatMessagesLayout.rotation);
    }

    void CreateMessageObjects()
    {
        RemoveAllMessageInstances();
        var message_number = 0;
        foreach (var message in CurrentChatHistory)
        {
            GameObject instance;
            if (MessageItemsCache.Count > 0)
            {
                instance = MessageItemsCache[0];
                MessageItemsCache.RemoveAt(0);
                instance.transform.SetParent(transform);
                instance.SetActive(true);
            }
            else
            {
                instance = Instantiate(MessageItemPrefab, transform);
            }
            var message_info = instance.GetComponent<MessageItemScript>();
            if (message.Direction == UserMessageDirection.Incoming)
            {
                message_info.SetMessageData(message, CurrentUserInfo);
            }
            else
            {
                message_info.SetMessageData(message, UserManager.GetInstance().GetMyShortInfo());
            }

            // Each item becomes the first sibling, so the history appears in reverse list order: a
            // history A, B, C ends up as children C, B, A, with A at the bottom.
            instance.transform.SetAsFirstSibling();
            instance.name = String.Format("message item {0}", message_number);
            message_number++;
        }
    }

    void OnDeleteChatButtonClick()
    {
        // OnDelete runs only if the user confirms the message box.
        UserManager.GetInstance().ShowMessage(DeleteChatMBHeader, DeleteChatMBText, true, true, false, string.Empty, string.Empty, string.Empty, OnDelete, null, null, "Hangar", true);
    }

    void OnDelete()
    {
        UserManager.GetInstance().DeleteChat(CurrentChatFriendId);
        CurrentChatFriendId = 0;
        RemoveAllMessageInstances();
        InputPanel.SetUserId(0);
    }

    void OnMessageHistoryDeleted(int friend_id)
    {
        // Deletions for other friends leave the open chat untouched.
        if (CurrentChatFriendId == friend_id)
        {
            CurrentChatFriendId = 0;
            RemoveAllMessageInstances();
            InputPanel.SetUserId(0);
        }
    }
}
