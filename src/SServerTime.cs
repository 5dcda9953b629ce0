/// <summary>
/// Server message: The server's clock in epoch seconds.
/// </summary>
public class SServerTime
{
    public long Time;

    public void Execute()
    {
        UserManager.GetInstance().SetServerTime(Time);
    }
}
