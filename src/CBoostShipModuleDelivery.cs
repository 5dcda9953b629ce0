/// <summary>
/// Command to the server: Pays gold to finish a module's delivery now.
/// </summary>
public class CBoostShipModuleDelivery
{
    public ushort ShipId;
    public byte ModuleId;

    public CBoostShipModuleDelivery()
    {
    }

    public CBoostShipModuleDelivery(ushort ship_id, byte module_id)
    {
        ShipId = ship_id;
        ModuleId = module_id;
    }
}
