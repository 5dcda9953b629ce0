using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Keeps every chat of the logged-in account: each message UserManager reports through
/// OnNewMessage is added to the conversation with that friend (the squad chat has the squad id),
/// saved to a file of that account in persistentDataPath, and the chat's new summary is handed to
/// UserManager.SummaryUpdatedCallback. Init runs on each login.
/// </summary>
public class MessageHistoryManager
{
    private static MessageHistoryManager Instance = null;

    /// <summary>
    /// Older messages of a conversation are dropped past this count.
    /// </summary>
    const int MaxMessagesPerChat = 100;

    private class ChatHistory
    {
        // Oldest first.
        public List<UserMessage> Messages = new List<UserMessage>();
        public bool HasUnreadMessages = false;
    }

    private readonly object HistoryLock = new object();
    private Dictionary<int, ChatHistory> Chats = new Dictionary<int, ChatHistory>();
    private bool IsInitDone = false;
    private string HistoryFile;
    private UserManager SubscribedManager;

    public static MessageHistoryManager GetInstance()
    {
        return Instance;
    }

    /// <summary>
    /// Loads the history of the account UserManager is logged in with, replacing the previous one.
    /// </summary>
    public static void Init()
    {
        if (Instance != null)
        {
            Instance.Unsubscribe();
        }
        Instance = new MessageHistoryManager();
        Instance.InitInstance();
    }

    private void InitInstance()
    {
        HistoryFile = Application.persistentDataPath + "/chat_history_" + UserManager.GetInstance().GetId().ToString() + ".xml";
        LoadHistory();

        SubscribedManager = UserManager.GetInstance();
        SubscribedManager.OnNewMessage += OnNewMessage;
        IsInitDone = true;
    }

    private void Unsubscribe()
    {
        if (SubscribedManager != null)
        {
            SubscribedManager.OnNewMessage -= OnNewMessage;
            SubscribedManager = null;
        }
    }

    public bool GetIsInitDone()
    {
        return IsInitDone;
    }

    /// <summary>
    /// The conversation with a user, newest message first; empty when there is none.
    /// </summary>
    public List<UserMessage> GetHistoryForUser(int user_id)
    {
        lock (HistoryLock)
        {
            ChatHistory chat;
            if (!Chats.TryGetValue(user_id, out chat))
            {
                return new List<UserMessage>();
            }
            List<UserMessage> history = new List<UserMessage>(chat.Messages);
            history.Reverse();
            return history;
        }
    }

    /// <summary>
    /// The message at index in GetHistoryForUser's order (0 is the newest); null past the end.
    /// </summary>
    public UserMessage? GetHistoryMessageItem(int user_id, int index)
    {
        lock (HistoryLock)
        {
            ChatHistory chat;
            if (!Chats.TryGetValue(user_id, out chat) || index < 0 || index >= chat.Messages.Count)
            {
                return null;
            }
            return chat.Messages[chat.Messages.Count - 1 - index];
        }
    }

    /// <summary>
    /// One summary per conversation (its last message and whether it has unread ones), the most
    /// recent conversation first.
    /// </summary>
    public List<UserHistorySummary> GetSummary()
    {
        lock (HistoryLock)
        {
            List<UserHistorySummary> summary = new List<UserHistorySummary>();
            foreach (var chat in Chats.Values.Where(item => item.Messages.Count > 0).OrderByDescending(item => item.Messages[item.Messages.Count - 1].Time))
            {
                summary.Add(new UserHistorySummary(chat.Messages[chat.Messages.Count - 1], chat.HasUnreadMessages));
            }
            return summary;
        }
    }

    public int GetUnreadChatsCount()
    {
        lock (HistoryLock)
        {
            return Chats.Values.Count(item => item.HasUnreadMessages);
        }
    }

    public void SetUserChatRead(int user_id)
    {
        UserHistorySummary summary;
        lock (HistoryLock)
        {
            ChatHistory chat;
            if (!Chats.TryGetValue(user_id, out chat) || !chat.HasUnreadMessages)
            {
                return;
            }
            chat.HasUnreadMessages = false;
            SaveHistory();
            summary = new UserHistorySummary(chat.Messages[chat.Messages.Count - 1], false);
        }
        ReportSummary(summary);
    }

    public void DeleteChat(int friend_id)
    {
        lock (HistoryLock)
        {
            if (Chats.Remove(friend_id))
            {
                SaveHistory();
            }
        }
    }

    private void OnNewMessage(UserMessage message)
    {
        UserHistorySummary summary;
        lock (HistoryLock)
        {
            ChatHistory chat;
            if (!Chats.TryGetValue(message.FriendId, out chat))
            {
                chat = new ChatHistory();
                Chats.Add(message.FriendId, chat);
            }
            chat.Messages.Add(message);
            if (chat.Messages.Count > MaxMessagesPerChat)
            {
                chat.Messages.RemoveRange(0, chat.Messages.Count - MaxMessagesPerChat);
            }
            // What the user wrote is read already; anything that came in waits to be opened.
            if (message.Direction == UserMessageDirection.Incoming)
            {
                chat.HasUnreadMessages = true;
            }
            SaveHistory();
            summary = new UserHistorySummary(message, chat.HasUnreadMessages);
        }
        ReportSummary(summary);
    }

    private void ReportSummary(UserHistorySummary summary)
    {
        if (UserManager.GetInstance() != null)
        {
            UserManager.GetInstance().SummaryUpdatedCallback(summary);
        }
    }

    private void LoadHistory()
    {
        Chats.Clear();
        if (!File.Exists(HistoryFile))
            return;

        try
        {
            XDocument xdoc = XDocument.Load(HistoryFile);
            foreach (XElement chat_element in xdoc.Root.Elements("Chat"))
            {
                int friend_id = int.Parse(chat_element.Attribute("FriendId").Value);
                ChatHistory chat = new ChatHistory();
                chat.HasUnreadMessages = bool.Parse(chat_element.Attribute("Unread").Value);
                foreach (XElement message_element in chat_element.Elements("Message"))
                {
                    UserMessage message = new UserMessage(
                        friend_id,
                        DateTime.FromBinary(long.Parse(message_element.Attribute("Time").Value)),
                        message_element.Value,
                        (UserMessageDirection)Enum.Parse(typeof(UserMessageDirection), message_element.Attribute("Direction").Value));
                    if (message_element.Attribute("SenderId") != null)
                    {
                        message.SenderId = int.Parse(message_element.Attribute("SenderId").Value);
                    }
                    chat.Messages.Add(message);
                }
                if (chat.Messages.Count > 0)
                {
                    Chats[friend_id] = chat;
                }
            }
        }
        catch (Exception ex)
        {
            // A damaged file loses the history rather than the chat.
            Debug.LogError("MessageHistoryManager: cannot read " + HistoryFile + ": " + ex.Message);
            Chats.Clear();
        }
    }

    private void SaveHistory()
    {
        try
        {
            XElement root = new XElement("ChatHistory");
            foreach (var pair in Chats)
            {
                XElement chat_element = new XElement("Chat",
                    new XAttribute("FriendId", pair.Key),
                    new XAttribute("Unread", pair.Value.HasUnreadMessages));
                foreach (UserMessage message in pair.Value.Messages)
                {
                    chat_element.Add(new XElement("Message",
                        new XAttribute("Time", message.Time.ToBinary()),
                        new XAttribute("Direction", message.Direction.ToString()),
                        new XAttribute("SenderId", message.SenderId),
                        message.Text));
                }
                root.Add(chat_element);
            }
            new XDocument(root).Save(HistoryFile);
        }
        catch (Exception ex)
        {
            Debug.LogError("MessageHistoryManager: cannot write " + HistoryFile + ": " + ex.Message);
        }
    }
}
