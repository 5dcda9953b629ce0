/// <summary>
/// Server message: Answer to CLoginWithGoogle.
/// </summary>
public class SGoogleLogin
{
    public QueryStatusCode Status;

    public void Execute()
    {
        UserManager.GetInstance().GoogleLoginHandle(Status);
    }
}
