/// <summary>
/// Command to the server: Logs in with the saved account id and password.
/// </summary>
public class CLogin
{
    public int Id;
    public long Password;
    public int ClientVersion;

    public CLogin()
    {
    }

    public CLogin(int id, long password)
    {
        Id = id;
        Password = password;
        ClientVersion = NetworkManager.CLIENT_VERSION;
    }
}
