/// <summary>
/// A user's current ship and battle statistics, shown in the full player info.
/// </summary>
public struct ExtendedUserInfo
{
    public int Id;
    public ushort UserCurrentShipId;
    public uint UserFlightsStats;
    public uint UserKillsStats;
    public uint UserDeathsStats;

    public ExtendedUserInfo(int id, ushort current_ship_id, uint flights, uint kills, uint deaths)
    {
        Id = id;
        UserCurrentShipId = current_ship_id;
        UserFlightsStats = flights;
        UserKillsStats = kills;
        UserDeathsStats = deaths;
    }
}
