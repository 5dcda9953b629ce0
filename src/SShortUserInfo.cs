/// <summary>
/// Server message: Answer to CGetUserShortInfo.
/// </summary>
public class SShortUserInfo
{
    public int Id;
    public string Name;
    public byte Level;
    public QueryStatusCode Status;
    public byte AvatarID;
    public int Score;
    public int Position;
    public byte Callsign;
    public bool IsOnline;

    public void Execute()
    {
        UserManager.GetInstance().GetShortInfoResp(new ShortUserInfo(Id, Name, Level, Status, AvatarID, Score, Position, Callsign, IsOnline));
    }
}
