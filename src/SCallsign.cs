/// <summary>
/// Server message: The user's current callsign (0xFF none).
/// </summary>
public class SCallsign
{
    public byte CallsignId;

    public void Execute()
    {
        UserManager.GetInstance().SetCallsign(CallsignId);
    }
}
