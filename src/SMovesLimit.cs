/// <summary>
/// The moves left before the battle ends by the moves limit; 0 hides the notice.
/// </summary>
public class SMovesLimit
{
    public byte MovesLeft;

    public SMovesLimit()
    {
    }

    public void Execute()
    {
        Battle battle = UserManager.GetInstance().GetBattleData();
        if (battle != null)
        {
            battle.SetMovesLimit(MovesLeft);
        }
    }
}
