/// <summary>
/// Command to the server: Asks for the messages kept while the user was offline.
/// </summary>
public class CRecieveUserMessage
{

    public CRecieveUserMessage()
    {
    }
}
