/// <summary>
/// Server message: Answer to CGetUserExtendedInfo.
/// </summary>
public class SExtendedUserInfo
{
    public int Id;
    public ushort UserCurrentShipId;
    public uint UserFlightsStats;
    public uint UserKillsStats;
    public uint UserDeathsStats;

    public void Execute()
    {
        // Packs the five received fields, in this constructor order, into one ExtendedUserInfo and
        // hands it to UserManager.GetExtendedInfoResp.
        UserManager.GetInstance().GetExtendedInfoResp(new ExtendedUserInfo(Id, UserCurrentShipId, UserFlightsStats, UserKillsStats, UserDeathsStats));
    }
}
