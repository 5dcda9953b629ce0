/// <summary>
/// Command to the server: A chat message to the sender's squad.
/// </summary>
public class CSquadMessage
{
    public string Message;

    public CSquadMessage()
    {
    }

    public CSquadMessage(string message)
    {
        Message = message;
    }
}
