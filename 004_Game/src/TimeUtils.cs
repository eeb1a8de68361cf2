using System;

public static class TimeUtils
{
    /// <summary>
    /// Unix epoch milliseconds to a UTC DateTime.
    /// </summary>
    public static DateTime DateTimeFromMilliseconds(long milliseconds)
    {
        var time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return time.AddMilliseconds(milliseconds);
    }

    /// <summary>
    /// Whole seconds from the Unix epoch to the date (taken as UTC).
    /// </summary>
    public static long TotalSeconds(this DateTime date)
    {
        return (long)(date - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }
}
