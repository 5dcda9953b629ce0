/// <summary>
/// Server message: Answer to CFindUserAndStatus: the user's id (0 when none) and relation.
/// </summary>
public class SFindUserResp
{
    public int Id;
    public RelationCode Code;

    public void Execute()
    {
        UserManager.GetInstance().FindUserResp(Id, Code);
    }
}
