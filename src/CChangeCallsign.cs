/// <summary>
/// Command to the server: Asks for a new callsign (0xFF none); answered by SCallsignChangeConfirmed.
/// </summary>
public class CChangeCallsign
{
    public byte CallsignId;

    public CChangeCallsign()
    {
    }

    public CChangeCallsign(byte callsign_id)
    {
        CallsignId = callsign_id;
    }
}
