/// <summary>
/// How another user relates to this one. Squad is 1: its int value is also the id of the squad
/// chat and is never a real user id.
/// </summary>
public enum RelationCode : byte
{
    None = 0,
    Squad = 1,
    Friend = 2,
    PendingIn = 3,
    PendingOut = 4,
    Me = 5
}
