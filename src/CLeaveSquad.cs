/// <summary>
/// Command to the server: Leaves the squad (own id) or, from the leader, removes a member.
/// </summary>
public class CLeaveSquad
{
    public int UserId;

    public CLeaveSquad()
    {
    }

    public CLeaveSquad(int user_id)
    {
        UserId = user_id;
    }
}
