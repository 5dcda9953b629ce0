using System.Collections.Generic;

/// <summary>
/// Server message: One of the user's ships: when it is (or will be) delivered and its modules' delivery times (epoch seconds; 0 not bought).
/// </summary>
public class SUserShipData
{
    public uint ShipId;
    public long AvailabilityTime;
    public Dictionary<byte, long> Modules = new Dictionary<byte, long>();

    public void Execute()
    {
        UserShip ship = UserManager.GetInstance().GetUserShipData(ShipId);
        ship.AvailabilityTime = AvailabilityTime;
        foreach (KeyValuePair<byte, long> module in Modules)
        {
            ship.ModulesAvailability[module.Key] = module.Value;
        }
        UserManager.GetInstance().ShipDataUpdate(ShipId);
    }
}
