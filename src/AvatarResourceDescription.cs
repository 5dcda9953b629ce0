using UnityEngine;

/// <summary>
/// One avatar: id, type, sprite (null in the tables, loaded by UserManager), resource name, the
/// level that unlocks a Level avatar, the achievement and progress that unlock a Bonus avatar, and
/// the store product that buys it (empty when it cannot be bought).
/// </summary>
public class AvatarResourceDescription
{
    public byte ID;
    public AvatarType AvatarType;
    public Sprite AvatarSprite;
    public string AvatarResourceName;
    public byte AvatarAvailableLevel;
    public byte AchievementId;
    public int AchievementValue;
    public string ProductID;

    public AvatarResourceDescription(byte id, AvatarType avatar_type, Sprite avatar_sprite, string avatar_resource_name,
        byte avatar_available_level, byte achievement_id, int achievement_value, string product_id)
    {
        ID = id;
        AvatarType = avatar_type;
        AvatarSprite = avatar_sprite;
        AvatarResourceName = avatar_resource_name;
        AvatarAvailableLevel = avatar_available_level;
        AchievementId = achievement_id;
        AchievementValue = achievement_value;
        ProductID = product_id;
    }
}
