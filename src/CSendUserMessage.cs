/// <summary>
/// Command to the server: A chat message to a friend.
/// </summary>
public class CSendUserMessage
{
    public int RecieverId;
    public string Message;

    public CSendUserMessage()
    {
    }

    public CSendUserMessage(int reciever_id, string message)
    {
        RecieverId = reciever_id;
        Message = message;
    }
}
