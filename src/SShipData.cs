using System.Collections.Generic;

/// <summary>
/// Server message: one ship of the catalogue batch (prices, boost, delivery time, battle rating
/// and its modules' prices). A batch is TotalShipsCount messages with the same Version. The server
/// sends the batch before the login answer, so it is complete before UserManager's login handler
/// looks at GameEntryManager.IsDataLoading.
/// </summary>
public class SShipData
{
    public class Module
    {
        public int Id;
        public uint Credits;
        public uint Boost;
        public long DeliveryTime;
        public Dictionary<byte, int> Loot = new Dictionary<byte, int>();
    }

    public int ShipId;
    public uint Credits;
    public uint Boost;
    public long DeliveryTime;
    public byte BR;
    public List<Module> Modules = new List<Module>();
    public int TotalShipsCount;
    public uint Version;

    public void Execute()
    {
        GameEntryManager.ShipData ship_data = new GameEntryManager.ShipData();
        ship_data.ShipId = ShipId;
        ship_data.Credits = Credits;
        ship_data.Boost = Boost;
        ship_data.DeliveryTime = DeliveryTime;
        ship_data.BR = BR;
        foreach (Module module in Modules)
        {
            GameEntryManager.ModulePrice price = new GameEntryManager.ModulePrice();
            price.Credits = module.Credits;
            price.Boost = module.Boost;
            price.DeliveryTime = module.DeliveryTime;
            List<LootCount> loot = new List<LootCount>();
            foreach (KeyValuePair<byte, int> entry in module.Loot)
            {
                LootCount count = new LootCount();
                count.id = entry.Key;
                count.value = entry.Value;
                loot.Add(count);
            }
            price.Loot = loot.ToArray();
            ship_data.ShipModulesPrice[module.Id] = price;
        }
        GameEntryManager.GetInstance().UpdateShipData(ship_data, TotalShipsCount, Version);
    }
}
