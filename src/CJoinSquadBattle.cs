/// <summary>
/// Command to the server: From the leader Ok calls the squad to battle; from a member Ok joins and Fail declines.
/// </summary>
public class CJoinSquadBattle
{
    public QueryStatusCode Status;

    public CJoinSquadBattle()
    {
    }

    public CJoinSquadBattle(QueryStatusCode status)
    {
        Status = status;
    }
}
