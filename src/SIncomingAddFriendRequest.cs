/// <summary>
/// Server message: Another user asked for friendship (PendingIn) or accepted ours (Friend).
/// </summary>
public class SIncomingAddFriendRequest
{
    public int FriendId;
    public RelationCode Code;

    public void Execute()
    {
        UserManager.GetInstance().IncomingAddFriendRequest(FriendId, Code);
    }
}
