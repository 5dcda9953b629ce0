/// <summary>
/// Server message: The user's level and the experience the next level needs.
/// </summary>
public class SLvlInfo
{
    public byte Level;
    public uint NextLevelExp;

    public void Execute()
    {
        UserManager.GetInstance().SetLvlInfo(Level, NextLevelExp);
    }
}
