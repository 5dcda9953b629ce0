/// <summary>
/// Server message: Another user removed the friendship or the request.
/// </summary>
public class SIncomingDeleteFriendRequest
{
    public int FriendId;

    public void Execute()
    {
        UserManager.GetInstance().IncomingDeleteFriendRequest(FriendId);
    }
}
