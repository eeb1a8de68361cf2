/*
 * Placeholder backend for platforms without notification support. It reports IsAvailable as false
 * and only logs the calls it receives, scheduling and clearing nothing.
 */
using UnityEngine;

namespace LocalNotifications
{
    public class NotificationManagerStub : NotificationManager
    {
        /// <summary>
        /// Logs a warning for each instance created, so the missing support shows up in the log.
        /// </summary>
        public NotificationManagerStub()
        {
            Debug.LogWarning( "NotificationManager currenty not supported for this platform. Using stub-implementation." );
        }

        public override bool IsAvailable
        {
            get
            {
                return false;
            }
        }

        public override void ClearAllLocalNotifications()
        {
            Debug.Log( "NotificationManagerStub::ClearAllLocalNotification invoked" );
        }

        public override void ScheduleLocalNotification( string title, string message, int delayInSeconds)
        {
            Debug.Log(string.Format( "NotificationManagerStub::ScheduleLocalNotification invoked with args: title={0} message={1} delay={2}",
                 title, message, delayInSeconds));
        }
    }
}
