/// <summary>
/// Command to the server: Logs in with a Google server auth code.
/// </summary>
public class CLoginWithGoogle
{
    public string AuthCode;
    public int ClientVersion;

    public CLoginWithGoogle()
    {
    }

    public CLoginWithGoogle(string auth_code)
    {
        AuthCode = auth_code;
        ClientVersion = NetworkManager.CLIENT_VERSION;
    }
}
