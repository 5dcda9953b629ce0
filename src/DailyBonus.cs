using System.Collections.Generic;

/// <summary>
/// The daily bonus as the server reported it: its id, when it is available (server epoch seconds),
/// its state, and the reward once claimed.
/// </summary>
public struct DailyBonus
{
    public byte ID;
    public long AvailableTime;
    public DailyEventsStatus AvailableStatus;
    public int Credits;
    public int Gold;
    public Dictionary<byte, int> LootItems;
}
