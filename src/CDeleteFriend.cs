/// <summary>
/// Command to the server: Removes a friend or a pending request.
/// </summary>
public class CDeleteFriend
{
    public int FriendId;

    public CDeleteFriend()
    {
    }

    public CDeleteFriend(int friend_id)
    {
        FriendId = friend_id;
    }
}
