/// <summary>
/// An amount of one loot item, as in recipes and prices.
/// </summary>
public struct LootCount
{
    public byte id;
    public int value;
}
