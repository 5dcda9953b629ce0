/// <summary>
/// Who wrote a chat message: the other user, this user, or the game itself.
/// </summary>
public enum UserMessageDirection : byte
{
    Incoming = 0,
    Outgoing = 1,
    System = 2
}
