/// <summary>
/// What the lists and chat show of a user. Id 0 means no user (an empty cache entry).
/// </summary>
public struct ShortUserInfo
{
    public int Id;
    public string Name;
    public byte Level;
    /// <summary>Answer of the server to the request; Ok when the user was found.</summary>
    public QueryStatusCode Status;
    public byte AvatarID;
    public int Score;
    /// <summary>Leaderboard position; 0 when the user has none.</summary>
    public int Position;
    /// <summary>Callsign index, 0xFF for none.</summary>
    public byte Callsign;
    public bool IsOnline;

    public ShortUserInfo(int id, string name, byte level, QueryStatusCode status, byte avatar_id, int score, int position, byte callsign, bool is_online)
    {
        Id = id;
        Name = name;
        Level = level;
        Status = status;
        AvatarID = avatar_id;
        Score = score;
        Position = position;
        Callsign = callsign;
        IsOnline = is_online;
    }
}
