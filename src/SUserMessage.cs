using System;

/// <summary>
/// Server message: A chat message from a friend (UTC time).
/// </summary>
public class SUserMessage
{
    public int SenderId;
    public DateTime Time;
    public string Message;

    public void Execute()
    {
        UserManager.GetInstance().RecievedNewMessage(SenderId, Time.ToLocalTime(), Message);
    }
}
