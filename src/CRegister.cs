/// <summary>
/// Command to the server: Registers a new device account with the password the client made.
/// </summary>
public class CRegister
{
    public long Password;
    public int ClientVersion;

    public CRegister()
    {
    }

    public CRegister(long password)
    {
        Password = password;
        ClientVersion = NetworkManager.CLIENT_VERSION;
    }
}
