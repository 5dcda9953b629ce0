/// <summary>
/// Command to the server: Tells the server the player left the battle's result window.
/// </summary>
public class CBattleEnd
{

    public CBattleEnd()
    {
    }
}
