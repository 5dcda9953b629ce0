/// <summary>
/// Command to the server: Makes an owned ship current; answered by SConfirmPendingShip.
/// </summary>
public class CSetCurrentShip
{
    public ushort ShipId;

    public CSetCurrentShip()
    {
    }

    public CSetCurrentShip(ushort ship_id)
    {
        ShipId = ship_id;
    }
}
