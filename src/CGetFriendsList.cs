/// <summary>
/// Command to the server: Asks for the friends and pending lists; answered by SUpdateFriends.
/// </summary>
public class CGetFriendsList
{

    public CGetFriendsList()
    {
    }
}
