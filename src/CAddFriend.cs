/// <summary>
/// Command to the server: Sends or accepts a friend request.
/// </summary>
public class CAddFriend
{
    public int FriendId;

    public CAddFriend()
    {
    }

    public CAddFriend(int friend_id)
    {
        FriendId = friend_id;
    }
}
