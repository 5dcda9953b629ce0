/// <summary>
/// Server message: The user's current ship.
/// </summary>
public class SCurrentShip
{
    public ushort ShipId;

    public void Execute()
    {
        UserManager.GetInstance().SetCurrentUserShip(ShipId, false);
    }
}
