using System.Collections.Generic;

/// <summary>
/// The user's state of one ship. AvailabilityTime is the server time (epoch seconds) from which
/// the ship is delivered, 0 when not bought. ModulesAvailability holds each bought module id with
/// its delivery time in the same seconds.
/// </summary>
public class UserShip
{
    public long AvailabilityTime;
    public Dictionary<byte, long> ModulesAvailability = new Dictionary<byte, long>();
}
