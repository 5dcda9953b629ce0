/// <summary>
/// Command to the server: Tells the server the battle scene is loaded and ready.
/// </summary>
public class CReadyForBattleCmd
{

    public CReadyForBattleCmd()
    {
    }
}
