/// <summary>
/// Server message: Answer to CDeleteFriend.
/// </summary>
public class SDeleteFriendResponse
{
    public QueryStatusCode Status;
    public int FriendId;

    public void Execute()
    {
        UserManager.GetInstance().DeleteFriendResponse(Status, FriendId);
    }
}
