using System.Collections.Generic;

/// <summary>
/// Every avatar of the game. Default avatars start at ID 0 (0 is the one a new user has), and
/// bonus avatars 31 to 42 unlock by an achievement's progress (ids of
/// AvatarWndItemScript.AchievementType) or by buying the store product of the same number
/// (IAPManager.NonConsumableProducts). Sprites load from Resources/Avatars (bonus ones from
/// Avatars/Bonus) by the resource name.
/// </summary>
public static class AvatarResources_Constants
{
    public static List<AvatarResourceDescription> AvatarResources = new List<AvatarResourceDescription>
    {
        new AvatarResourceDescription(0, AvatarType.Default, null, "avatar_0", 0, 0, 0, string.Empty),
        new AvatarResourceDescription(1, AvatarType.Default, null, "avatar_1", 0, 0, 0, string.Empty),
        new AvatarResourceDescription(2, AvatarType.Default, null, "avatar_2", 0, 0, 0, string.Empty),
        new AvatarResourceDescription(3, AvatarType.Default, null, "avatar_3", 0, 0, 0, string.Empty),
        new AvatarResourceDescription(4, AvatarType.Default, null, "avatar_4", 0, 0, 0, string.Empty),
        new AvatarResourceDescription(5, AvatarType.Default, null, "avatar_5", 0, 0, 0, string.Empty),
        new AvatarResourceDescription(6, AvatarType.Default, null, "avatar_6", 0, 0, 0, string.Empty),
        new AvatarResourceDescription(7, AvatarType.Default, null, "avatar_7", 0, 0, 0, string.Empty),
        new AvatarResourceDescription(8, AvatarType.Default, null, "avatar_8", 0, 0, 0, string.Empty),
        new AvatarResourceDescription(9, AvatarType.Default, null, "avatar_9", 0, 0, 0, string.Empty),

        // Bonus avatars: achievement id (AvatarWndItemScript.AchievementType) and the progress
        // needed, or the store product.
        new AvatarResourceDescription(31, AvatarType.Bonus, null, "avatar_31", 0, 3, 1, "avatar_31"),   // Pilot
        new AvatarResourceDescription(32, AvatarType.Bonus, null, "avatar_32", 0, 3, 5, "avatar_32"),   // Pilot
        new AvatarResourceDescription(33, AvatarType.Bonus, null, "avatar_33", 0, 3, 15, "avatar_33"),  // Pilot
        new AvatarResourceDescription(34, AvatarType.Bonus, null, "avatar_34", 0, 0, 3, "avatar_34"),   // Ace
        new AvatarResourceDescription(35, AvatarType.Bonus, null, "avatar_35", 0, 0, 5, "avatar_35"),   // Ace
        new AvatarResourceDescription(36, AvatarType.Bonus, null, "avatar_36", 0, 6, 1, "avatar_36"),   // Ninja
        new AvatarResourceDescription(37, AvatarType.Bonus, null, "avatar_37", 0, 7, 1, "avatar_37"),   // Shadow
        new AvatarResourceDescription(38, AvatarType.Bonus, null, "avatar_38", 0, 8, 3, "avatar_38"),   // Unstoppable
        new AvatarResourceDescription(39, AvatarType.Bonus, null, "avatar_39", 0, 8, 5, "avatar_39"),   // Unstoppable
        new AvatarResourceDescription(40, AvatarType.Bonus, null, "avatar_40", 0, 11, 5, "avatar_40"),  // FastestGun
        new AvatarResourceDescription(41, AvatarType.Bonus, null, "avatar_41", 0, 11, 10, "avatar_41"), // FastestGun
        new AvatarResourceDescription(42, AvatarType.Bonus, null, "avatar_42", 0, 20, 1, "avatar_42")   // Goliath
    };
}
