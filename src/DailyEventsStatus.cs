/// <summary>
/// State of the daily bonus as the server last reported it.
/// </summary>
public enum DailyEventsStatus : byte
{
    WaitingAvailability = 0,
    Available = 1,
    AlreadyClaimed = 2
}
