/// <summary>
/// Command to the server: Asks whether a user is online; answered by SUserOnlineStatus.
/// </summary>
public class CGetUserOnlineStatus
{
    public int UserId;

    public CGetUserOnlineStatus()
    {
    }

    public CGetUserOnlineStatus(int user_id)
    {
        UserId = user_id;
    }
}
