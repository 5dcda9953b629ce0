/// <summary>
/// Command to the server: Buys a ship's module; the fields are set after construction.
/// </summary>
public class CBuyShipModule
{
    public ushort ShipId;
    public byte ModuleId;

    public CBuyShipModule()
    {
    }
}
