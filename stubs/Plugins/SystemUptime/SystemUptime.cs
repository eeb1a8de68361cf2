// Stand-in for the native uptime plugin (SystemUptime): milliseconds since the system started,
// unaffected by changes of the wall clock.
using System;

public static class SystemUptime
{
    public static long UptimeMilliseconds
    {
        get { return Environment.TickCount64; }
    }
}
