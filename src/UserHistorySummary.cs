/// <summary>
/// A chat as the summary list shows it: its last message and whether it has unread messages.
/// </summary>
public class UserHistorySummary
{
    private UserMessage LastMessage;
    private bool HasUnreadMessages;

    public UserHistorySummary(UserMessage last_message, bool has_unread_messages)
    {
        LastMessage = last_message;
        HasUnreadMessages = has_unread_messages;
    }

    public UserMessage GetLastMessage()
    {
        return LastMessage;
    }

    public bool GetHasUnreadMessages()
    {
        return HasUnreadMessages;
    }

    public void SetHasUnreadMessages(bool has_unread_messages)
    {
        HasUnreadMessages = has_unread_messages;
    }
}
