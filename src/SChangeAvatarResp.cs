/// <summary>
/// Server message: Answer to CChangeUserAvatar.
/// </summary>
public class SChangeAvatarResp
{
    public QueryStatusCode Status;

    public void Execute()
    {
        UserManager.GetInstance().ChangeAvatarResp(Status);
    }
}
