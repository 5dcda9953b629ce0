/// <summary>
/// Command to the server: Links the logged-in account to Google with a server auth code.
/// </summary>
public class CGoogleSignIn
{
    public string AuthCode;

    public CGoogleSignIn()
    {
    }

    public CGoogleSignIn(string auth_code)
    {
        AuthCode = auth_code;
    }
}
