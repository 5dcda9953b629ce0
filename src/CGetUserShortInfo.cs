/// <summary>
/// Command to the server: Asks for a user's short info; answered by SShortUserInfo.
/// </summary>
public class CGetUserShortInfo
{
    public int UserId;

    public CGetUserShortInfo()
    {
    }

    public CGetUserShortInfo(int user_id)
    {
        UserId = user_id;
    }
}
