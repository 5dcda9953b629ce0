/*
 * Describes one loot item by its localization keys, sprite name, gold price and optional craft
 * recipe, with helpers that translate the keys and load the sprite.
 */
using UnityEngine;

public class LootEntry
{
    public enum Type
    {
        Loot = 0,
    }

    private const string RootFolder = "loot/";

    public byte id;
    public int level;

    public string name_ls;
    public string desc_ls;
    public string sprite_file;

    public Type type;
    public int gold_price = 1;

    public LootCount[] CraftPrice;

    public LootEntry()
    {

    }

    public string GetName()
    {
        return LocalizationManager.GetInstance().GetText(this.name_ls);
    }

    public string GetDescription()
    {
        return LocalizationManager.GetInstance().GetText(this.desc_ls);
    }

    public Type GetLootType()
    {
        return this.type;
    }

    /// <summary>
    /// Loads from Resources under loot/; e.g. sprite_file loot4 loads loot/loot4.
    /// </summary>
    public Sprite GetSprite()
    {
        return Resources.Load<Sprite>(RootFolder + this.sprite_file);
    }
}
