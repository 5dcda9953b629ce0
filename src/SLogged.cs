/// <summary>
/// Server message: Answer to CLogin: Ok, Fail (wrong id or password) or UnsupportedClientVersion.
/// </summary>
public class SLogged
{
    public QueryStatusCode Status;

    public void Execute()
    {
        UserManager.GetInstance().SetLogged(Status);
    }
}
