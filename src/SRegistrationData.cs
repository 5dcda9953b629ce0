/// <summary>
/// Server message: Answer to CRegister: the new account's name and id, or UnsupportedClientVersion.
/// </summary>
public class SRegistrationData
{
    public QueryStatusCode Status;
    public string Name;
    public int Id;

    public void Execute()
    {
        UserManager.GetInstance().SetRegistrationData(Status, Name, Id);
    }
}
