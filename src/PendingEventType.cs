/// <summary>
/// Kinds of reminders kept by PendingEventsManager.
/// </summary>
public enum PendingEventType
{
    DailyBonus = 0,
    NextDayReminder = 1
}
