using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of conversations in the chat window, one MessageSummaryItem each, the most recent on
/// top. Selecting one opens it in the messages panel. On open it shows the chat the window was
/// asked for, else the most recent one.
/// </summary>
public class MessageSummaryScript : MonoBehaviour
{
    public MessageSummaryItem SummaryItemPrefab;
    /// <summary>
    /// Where the items go; this object when not set. It must be under this object, since the items
    /// look for this script among their parents.
    /// </summary>
    public Transform Content;
    public ChatMessagesScrollScript ChatMessages;

    private Dictionary<int, MessageSummaryItem> SummaryItems = new Dictionary<int, MessageSummaryItem>();
    private int SelectedFriendId = 0;
    /// <summary>
    /// A chat to open as soon as its user's short info arrives.
    /// </summary>
    private int PendingChatFriendId = 0;
    private UserManager SubscribedManager;

    void Start()
    {
        if (!Content)
        {
            Content = transform;
        }

        SubscribedManager = UserManager.GetInstance();
        SubscribedManager.OnSummaryUpdated += OnSummaryUpdated;
        SubscribedManager.OnMessageHistoryDeleted += OnMessageHistoryDeleted;
        SubscribedManager.OnGetShortInfo += OnGetShortInfo;

        // Newest first, so appending keeps the most recent on top.
        foreach (UserHistorySummary summary in SubscribedManager.GetChatsSummary())
        {
            AddSummaryItem(summary, false);
        }

        StartCoroutine(CoOpenFirstChat());
    }

    void OnDestroy()
    {
        if (SubscribedManager != null)
        {
            SubscribedManager.OnSummaryUpdated -= OnSummaryUpdated;
            SubscribedManager.OnMessageHistoryDeleted -= OnMessageHistoryDeleted;
            SubscribedManager.OnGetShortInfo -= OnGetShortInfo;
        }
    }

    /// <summary>
    /// Waits one frame, so the messages panel has set itself up before a chat is put in it.
    /// </summary>
    IEnumerator CoOpenFirstChat()
    {
        yield return null;

        int chat_to_open = -1;
        ChatWindowScript chat_window = GetComponentInParent<ChatWindowScript>();
        if (chat_window)
        {
            chat_to_open = chat_window.GetChatToOpen();
        }

        if (chat_to_open > 0)
        {
            SelectSummaryItem(chat_to_open);
        }
        else
        {
            int newest_friend_id = GetTopFriendId();
            if (newest_friend_id != 0)
            {
                SelectSummaryItem(newest_friend_id);
            }
        }
    }

    public void SelectSummaryItem(int friend_id)
    {
        SelectedFriendId = friend_id;
        foreach (var pair in SummaryItems)
        {
            pair.Value.IsSelected = pair.Key == friend_id;
        }

        ShortUserInfo? info = GetChatUserInfo(friend_id);
        if (info != null)
        {
            PendingChatFriendId = 0;
            OpenChat(friend_id, info.Value);
        }
        else
        {
            // Opened when UserManager answers through OnGetShortInfo.
            PendingChatFriendId = friend_id;
        }
    }

    private void OpenChat(int friend_id, ShortUserInfo info)
    {
        if (ChatMessages)
        {
            ChatMessages.NewChatOpen(friend_id, info);
        }
        UserManager.GetInstance().SetUserChatRead(friend_id);
    }

    /// <summary>
    /// The squad chat has no user behind it; its item shows the squad by the squad id.
    /// </summary>
    private ShortUserInfo? GetChatUserInfo(int friend_id)
    {
        if (friend_id == (int)RelationCode.Squad)
        {
            ShortUserInfo squad_info = new ShortUserInfo();
            squad_info.Id = friend_id;
            return squad_info;
        }
        return UserManager.GetInstance().GetUserShortInfo(friend_id);
    }

    private void AddSummaryItem(UserHistorySummary summary, bool on_top)
    {
        int friend_id = summary.GetLastMessage().FriendId;
        MessageSummaryItem item = Instantiate(SummaryItemPrefab, Content);
        item.SetSummaryMessage(summary);
        item.IsSelected = friend_id == SelectedFriendId;
        if (on_top)
        {
            item.transform.SetAsFirstSibling();
        }
        SummaryItems[friend_id] = item;

        // The item's own click handler is private; its button reaches it by name.
        Button item_button = item.GetComponent<Button>();
        if (item_button)
        {
            item_button.onClick.AddListener(() => item.SendMessage("OnSummaryItemClick"));
        }

        if (friend_id == (int)RelationCode.Squad)
        {
            item.SetUserShortInfo(GetChatUserInfo(friend_id).Value);
        }
        else
        {
            // A cached user is answered at once through OnGetShortInfo too.
            UserManager.GetInstance().GetUserShortInfo(friend_id);
        }
    }

    private int GetTopFriendId()
    {
        MessageSummaryItem top_item = null;
        foreach (MessageSummaryItem item in SummaryItems.Values)
        {
            if (top_item == null || item.transform.GetSiblingIndex() < top_item.transform.GetSiblingIndex())
            {
                top_item = item;
            }
        }
        return top_item != null ? top_item.GetFriendID() : 0;
    }

    private void OnSummaryUpdated(UserHistorySummary summary)
    {
        int friend_id = summary.GetLastMessage().FriendId;
        MessageSummaryItem item;
        if (SummaryItems.TryGetValue(friend_id, out item) && item)
        {
            item.SetSummaryMessage(summary);
            item.transform.SetAsFirstSibling();
        }
        else
        {
            AddSummaryItem(summary, true);
        }
    }

    private void OnMessageHistoryDeleted(int friend_id)
    {
        MessageSummaryItem item;
        if (SummaryItems.TryGetValue(friend_id, out item))
        {
            SummaryItems.Remove(friend_id);
            if (item)
            {
                Destroy(item.gameObject);
            }
        }
        if (SelectedFriendId == friend_id)
        {
            SelectedFriendId = 0;
        }
    }

    private void OnGetShortInfo(ShortUserInfo info)
    {
        MessageSummaryItem item;
        if (SummaryItems.TryGetValue(info.Id, out item) && item)
        {
            item.SetUserShortInfo(info);
        }
        if (PendingChatFriendId != 0 && PendingChatFriendId == info.Id)
        {
            PendingChatFriendId = 0;
            OpenChat(info.Id, info);
        }
    }
}
