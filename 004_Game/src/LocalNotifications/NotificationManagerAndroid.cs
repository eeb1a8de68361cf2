/*
 * Android backend that gives each scheduled notification a new ID from a counter stored in
 * PlayerPrefs. It forwards the call to LocalNotificationAndroid with the delay in milliseconds.
 */
using UnityEngine;

namespace LocalNotifications
{
    public class NotificationManagerAndroid : NotificationManager
    {
        /// <summary>
        /// PlayerPrefs key holding the next notification ID.
        /// </summary>
        private const string PREFS_ID_COUNTER = "andrdlclntfidcntr";

        public override bool IsAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each read returns the stored value and saves that value plus one, so it starts at 0 and
        /// IDs keep rising across sessions. Every read uses up an ID, even if the send fails.
        /// </summary>
        private int NextId
        {
            get
            {
                int currentId = PlayerPrefs.GetInt( PREFS_ID_COUNTER, 0 );
                PlayerPrefs.SetInt( PREFS_ID_COUNTER, currentId + 1 );
                PlayerPrefs.Save();

                return currentId;
            }
        }

        public override void ClearAllLocalNotifications()
        {
            if (IsAvailable)
            {
                LocalNotificationAndroid.Clear();

                Debug.Log( "NotificationManagerAndroid::ClearAllLocalNotification invoked" );
            }
        }

        public override void ScheduleLocalNotification( string title, string message, int delayInSeconds )
        {
            if (IsAvailable)
            {
                var nextId = NextId;
                // The title is passed twice. 1000L makes the product a long, so large second
                // delays don't overflow int.
                LocalNotificationAndroid.Send(nextId, title, title, message, delayInSeconds * 1000L, false);

                Debug.Log(string.Format( "NotificationManagerAndroid::ScheduleLocalNotification invoked with args: newxtId={0} title={1} message={2} delay={3}",
                    nextId, title, message, delayInSeconds));
            }
        }
    }
}
