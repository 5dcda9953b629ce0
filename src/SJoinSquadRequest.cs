/// <summary>
/// Server message: A squad leader invites the user.
/// </summary>
public class SJoinSquadRequest
{
    public int LeaderId;

    public void Execute()
    {
        UserManager.GetInstance().OnJoinSquadRequest(LeaderId);
    }
}
