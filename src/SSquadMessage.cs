using System;

/// <summary>
/// Server message: A squad chat message (UTC time).
/// </summary>
public class SSquadMessage
{
    public int SenderId;
    public DateTime Time;
    public string Message;

    public void Execute()
    {
        UserManager.GetInstance().RecieveSquadMessage(SenderId, Time.ToLocalTime(), Message);
    }
}
