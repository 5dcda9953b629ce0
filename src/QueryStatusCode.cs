/// <summary>
/// Result code of a server request. Success is the same value as Ok: some screens test one and
/// some the other on the same answer.
/// </summary>
public enum QueryStatusCode : byte
{
    Ok = 0,
    Success = Ok,
    Fail = 1,
    UnsupportedClientVersion = 2,
    UniqueConstraintFail = 3,
    NotSquadLeader = 4,
    UserOffLine = 5,
    AlreadyInSquad = 6,
    SquadIsFull = 7,
    IncorrectState = 8
}
