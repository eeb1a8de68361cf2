using System;

public class TimeUtils
{
    /// <summary>
    /// Unix epoch milliseconds to a UTC DateTime.
    /// </summary>
    public static DateTime DateTimeFromMilliseconds(long milliseconds)
    {
        var time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return time.AddMilliseconds(milliseconds);
    }
}
