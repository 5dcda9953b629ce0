/// <summary>
/// Server message: The user's credits, gold and experience.
/// </summary>
public class SBalance
{
    public int Money;
    public int Gold;
    public uint Expirience;

    public void Execute()
    {
        UserManager.GetInstance().SetBalance(Money, Gold, Expirience);
    }
}
