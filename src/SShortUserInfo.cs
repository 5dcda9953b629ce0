/// <summary>
/// Server message: Answer to CGetUserShortInfo.
/// </summary>
public class SShortUserInfo
{
    public ShortUserInfo Info;

    public void Execute()
    {
        UserManager.GetInstance().GetShortInfoResp(Info);
    }
}
