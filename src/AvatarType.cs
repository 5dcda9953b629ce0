/// <summary>
/// Default avatars are always available, Level avatars from a player level on, Bonus avatars by an
/// achievement or a purchase.
/// </summary>
public enum AvatarType : byte
{
    Default = 0,
    Level = 1,
    Bonus = 2
}
