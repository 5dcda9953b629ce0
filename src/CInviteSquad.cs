/// <summary>
/// Command to the server: The squad leader (or a player outside a squad) invites a user.
/// </summary>
public class CInviteSquad
{
    public int UserId;

    public CInviteSquad()
    {
    }

    public CInviteSquad(int user_id)
    {
        UserId = user_id;
    }
}
