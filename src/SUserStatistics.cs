/// <summary>
/// Server message: The user's flights, kills and deaths.
/// </summary>
public class SUserStatistics
{
    public uint Flights;
    public uint Kills;
    public uint Deaths;

    public void Execute()
    {
        UserManager.GetInstance().SetUserStatistics(Flights, Kills, Deaths);
    }
}
