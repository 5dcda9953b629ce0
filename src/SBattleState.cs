/// <summary>
/// The battle's state changed, e.g. to InProgress once every human player sent CReadyForBattleCmd.
/// </summary>
public class SBattleState
{
    public Battle.State State;

    public SBattleState()
    {
    }

    public void Execute()
    {
        if (UserManager.GetInstance().GetBattleData() == null)
        {
            return;
        }
        UserManager.GetInstance().SetBattleState(State);
    }
}
