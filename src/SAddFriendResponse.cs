/// <summary>
/// Server message: Answer to CAddFriend.
/// </summary>
public class SAddFriendResponse
{
    public QueryStatusCode Status;
    public int FriendId;

    public void Execute()
    {
        UserManager.GetInstance().AddFriendResponse(Status, FriendId);
    }
}
