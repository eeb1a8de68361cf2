/*
 * Current time as Unix epoch milliseconds in UTC, and as a UTC DateTime rebuilt from that
 * whole-millisecond value.
 */
using System;

[Obsolete("Network fully deprecated")]
// ReSharper disable InconsistentNaming
public static class Network
{
	public static long CurrentTimeMillis => (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

	public static DateTime CurrentTimeUTC => new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(CurrentTimeMillis);
}
