using System;

/// <summary>
/// Time helpers: epoch seconds (UTC) to and from DateTime, and a countdown text.
/// </summary>
public static class Utils
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// A UTC DateTime for epoch seconds, for example 86400 gives 2 January 1970 00:00.
    /// </summary>
    public static DateTime DateTimeFromEpoch(long seconds)
    {
        return Epoch.AddSeconds(seconds);
    }

    /// <summary>
    /// Whole epoch seconds of a time. A local time is converted to UTC first.
    /// </summary>
    public static long EpochTimeFromDateTime(DateTime time)
    {
        if (time.Kind == DateTimeKind.Local)
            time = time.ToUniversalTime();
        return (long)Math.Floor((time - Epoch).TotalSeconds);
    }

    /// <summary>
    /// A duration in seconds as "mm:ss", "hh:mm:ss" from one hour, or "Nd hh:mm:ss" from one day.
    /// Parts of a second count as a whole second and negative durations show as "00:00". For
    /// example 29.2 gives "00:30" and 90061 gives "1d 01:01:01".
    /// </summary>
    public static string FormateDate(float seconds)
    {
        long total = (long)Math.Ceiling(seconds);
        if (total < 0)
            total = 0;

        long days = total / 86400;
        long hours = (total % 86400) / 3600;
        long minutes = (total % 3600) / 60;
        long secs = total % 60;

        if (days > 0)
            return string.Format("{0}d {1:00}:{2:00}:{3:00}", days, hours, minutes, secs);
        if (hours > 0)
            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, secs);
        return string.Format("{0:00}:{1:00}", minutes, secs);
    }
}
