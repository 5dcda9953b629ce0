/// <summary>
/// Command to the server: Asks for a user's extended info; answered by SExtendedUserInfo.
/// </summary>
public class CGetUserExtendedInfo
{
    public int UserId;

    public CGetUserExtendedInfo()
    {
    }

    public CGetUserExtendedInfo(int user_id)
    {
        UserId = user_id;
    }
}
