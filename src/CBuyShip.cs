/// <summary>
/// Command to the server: Buys a ship; the field is set after construction.
/// </summary>
public class CBuyShip
{
    public ushort ShipId;

    public CBuyShip()
    {
    }
}
