/*
 * Platform interface for scheduling and clearing local notifications; IsAvailable tells whether
 * the backend does real work.
 */
namespace LocalNotifications
{
    public abstract class NotificationManager
    {
        public abstract bool IsAvailable { get; }

        public abstract void ClearAllLocalNotifications();

        public abstract void ScheduleLocalNotification( string title, string message, int delayInSeconds );
    }
}
