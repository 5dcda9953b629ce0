/// <summary>
/// Profile news shown as badges: a bonus avatar or a callsign became available.
/// </summary>
public enum CustomEventType
{
    NewBonusAvatar = 0,
    NewNickname = 1
}
