/// <summary>
/// Asks the server to craft one loot entry from its recipe (LootEntry.CraftPrice). The server
/// spends the recipe's loot and answers with the new counts, or refuses when loot is short.
/// </summary>
public class CCraftLoot
{
    public byte LootId;

    public CCraftLoot()
    {
    }

    public CCraftLoot(byte loot_id)
    {
        LootId = loot_id;
    }
}
