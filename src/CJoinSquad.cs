/// <summary>
/// Command to the server: Answer to a squad invitation: Ok joins, anything else declines.
/// </summary>
public class CJoinSquad
{
    public QueryStatusCode Status;

    public CJoinSquad()
    {
    }

    public CJoinSquad(QueryStatusCode status)
    {
        Status = status;
    }
}
