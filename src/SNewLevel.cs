/// <summary>
/// Server message: A level-up with its credits and gold reward.
/// </summary>
public class SNewLevel
{
    public byte Level;
    public int MoneyReward;
    public int GoldReward;
    public uint NextLevelExp;

    public void Execute()
    {
        UserManager.GetInstance().OnNewLevel(Level, MoneyReward, GoldReward, NextLevelExp);
    }
}
