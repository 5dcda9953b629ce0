/// <summary>
/// Command to the server: Finds a user by name; answered by SFindUserResp (id 0 when none).
/// </summary>
public class CFindUserAndStatus
{
    public string Name;

    public CFindUserAndStatus()
    {
    }

    public CFindUserAndStatus(string name)
    {
        Name = name;
    }
}
