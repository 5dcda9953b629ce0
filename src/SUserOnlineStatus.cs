/// <summary>
/// Server message: Answer to CGetUserOnlineStatus.
/// </summary>
public class SUserOnlineStatus
{
    public int UserId;
    public bool IsOnline;

    public void Execute()
    {
        UserManager.GetInstance().GetUserOnlineStatusResp(UserId, IsOnline);
    }
}
