/// <summary>
/// This player's part of the battle is over (its ship destroyed, it left, or the battle ended):
/// its result, already granted by the server.
/// </summary>
public class SBattleResult
{
    public Battle.Result Result = new Battle.Result();

    public SBattleResult()
    {
    }

    public void Execute()
    {
        Battle battle = UserManager.GetInstance().GetBattleData();
        if (battle != null)
        {
            battle.SetResult(Result);
        }
    }
}
