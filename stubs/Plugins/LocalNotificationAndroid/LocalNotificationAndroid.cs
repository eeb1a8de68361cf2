// Stand-in for the native Android local-notification plugin (LocalNotificationAndroid). Nothing is
// shown; the scheduled notifications are kept in a list so the caller's scheduling can be seen.
using System.Collections.Generic;

public static class LocalNotificationAndroid
{
    public class Notification
    {
        public int Id;
        public string Title;
        public string Ticker;
        public string Message;
        public long DelayMs;
        public bool Sound;
    }

    public static readonly List<Notification> Scheduled = new List<Notification>();

    public static void Send(int id, string title, string ticker, string message, long delayMs, bool sound)
    {
        Scheduled.Add(new Notification { Id = id, Title = title, Ticker = ticker, Message = message, DelayMs = delayMs, Sound = sound });
    }

    public static void Clear()
    {
        Scheduled.Clear();
    }
}
