/// <summary>
/// Server message: A squad member's new status and ship.
/// </summary>
public class SSquadMemberInfo
{
    public int UserId;
    public SquadMemberStatus Status;
    public ushort ShipId;

    public void Execute()
    {
        UserManager.GetInstance().UpdateSquadMemberInfo(UserId, Status, ShipId);
    }
}
