/// <summary>
/// Command to the server: Joins the queue for an online battle.
/// </summary>
public class CJoin
{

    public CJoin()
    {
    }
}
