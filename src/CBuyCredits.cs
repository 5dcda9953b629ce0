/// <summary>
/// Command to the server: Exchanges this much gold for credits at the market rate of the user's level.
/// </summary>
public class CBuyCredits
{
    public int Gold;

    public CBuyCredits()
    {
    }

    public CBuyCredits(int gold)
    {
        Gold = gold;
    }
}
