using System;

/// <summary>
/// One chat message. FriendId is the chat it belongs to (RelationCode.Squad for the squad chat);
/// SenderId is who wrote it: the friend for an incoming message, this user for an outgoing one.
/// The squad chat sets SenderId to the member who wrote.
/// </summary>
public struct UserMessage
{
    public int FriendId;
    public DateTime Time;
    public string Text;
    public UserMessageDirection Direction;
    public int SenderId;

    public UserMessage(int friend_id, DateTime time, string text, UserMessageDirection direction)
    {
        FriendId = friend_id;
        Time = time;
        Text = text;
        Direction = direction;
        SenderId = friend_id;
        if (direction == UserMessageDirection.Outgoing && UserManager.GetInstance() != null)
        {
            SenderId = UserManager.GetInstance().GetId();
        }
    }
}
