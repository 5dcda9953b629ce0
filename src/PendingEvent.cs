using System;

/// <summary>
/// A reminder to fire at a time. UTCEventFireTime is in epoch seconds (UTC). Public fields only, so
/// it round-trips through JsonUtility.
/// </summary>
[Serializable]
public class PendingEvent
{
    public PendingEventType EventType;
    public long UTCEventFireTime;

    public PendingEvent()
    {
    }

    public PendingEvent(PendingEventType event_type, DateTime fire_time)
    {
        EventType = event_type;
        UTCEventFireTime = Utils.EpochTimeFromDateTime(fire_time);
    }
}
