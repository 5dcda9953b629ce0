/// <summary>
/// The battle is over for everyone (a team is gone, the moves ran out, or no human player is left).
/// </summary>
public class SBattleEnd
{
    public SBattleEnd()
    {
    }

    public void Execute()
    {
        Battle battle = UserManager.GetInstance().GetBattleData();
        if (battle != null)
        {
            battle.EndBattle();
        }
    }
}
