/// <summary>
/// A critical effect lands on the ship of player PlayerIdx (sent to every player of the battle).
/// </summary>
public class SCriticalEffect
{
    public int PlayerIdx;
    public byte Effect;

    public SCriticalEffect()
    {
    }

    public void Execute()
    {
        Battle battle = UserManager.GetInstance().GetBattleData();
        if (battle != null)
        {
            battle.CriticalEffectReceived(PlayerIdx, Effect);
        }
    }
}
