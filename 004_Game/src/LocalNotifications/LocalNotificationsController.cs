/*
 * Collects notifications from subscribers when the app pauses and schedules each one through a
 * platform NotificationManager. A fire time that falls outside the day window is moved to the
 * window's next start. Initialize creates the Android manager on first call, and Awake and
 * OnApplicationPause both call it, so the manager exists before Start or any pause. Start and
 * every resume clear what was scheduled, so notifications are pending only while the app is in the
 * background.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LocalNotifications
{
    public class LocalNotificationsController : AbstractSingletonBehaviour<LocalNotificationsController, LocalNotificationsController>
    {
        private NotificationManager platformManager;

        /// <summary>
        /// Allowed firing window, 9:00 to 23:00 local time; CorrectTimeForDayTime moves fire times
        /// outside it to 9:00.
        /// </summary>
        private TimeSpan dayTimeStart = new TimeSpan(9, 0, 0);
        private TimeSpan dayTimeEnd = new TimeSpan(23, 0, 0);

        /// <summary>
        /// Each subscriber returns the notifications it wants scheduled, and each is called once
        /// per pause.
        /// </summary>
        public event Func<LinkedList<NotificationInfo>> OnSheduleNotifications;

        public void Initialize()
        {
            if (platformManager == null)
            {
                platformManager = new NotificationManagerAndroid();
            }
        }

        /// <summary>
        /// Keeps targetTime if its time of day lies within [start, end], otherwise moves it forward
        /// to the next occurrence of start. With 9:00 to 23:00, 02:30 gives fitDelta 6:30, so 09:00
        /// the same day. 23:30 gives -14:30, whose Hours is negative, and adding 24h makes 9:30, so
        /// 09:00 the next day.
        /// </summary>
        public static DateTime CorrectTimeForDayTime(TimeSpan start, TimeSpan end, DateTime targetTime)
        {
            TimeSpan targetTimeSpan = new TimeSpan( targetTime.Hour, targetTime.Minute, targetTime.Second );

            // When start's hour is not below end's, the window wraps past midnight, for example
            // 22:00 to 06:00, and only times strictly between end and start lie outside it.
            bool isContain = start.Hours < end.Hours ? (targetTimeSpan >= start && targetTimeSpan <= end) : !(targetTimeSpan < start && targetTimeSpan > end);
            TimeSpan fitDelta = isContain ? new TimeSpan() : (start - targetTimeSpan);
            if (fitDelta.Hours < 0)
            {
                fitDelta += new TimeSpan(24, 0, 0);
            }

            return targetTime + fitDelta;
        }

        protected override void Awake()
        {
            base.Awake();

            Initialize();
        }

        protected override void Start()
        {
            base.Start();

            if (platformManager != null)
            {
                platformManager.ClearAllLocalNotifications();
            }
        }

        protected override void OnApplicationPause(bool isPause)
        {
            base.OnApplicationPause(isPause);

            Initialize();

            if (platformManager != null)
            {
                if (isPause)
                {
                    List<NotificationInfo> notificationInfos = new List<NotificationInfo>();
                    if (OnSheduleNotifications != null)
                    {
                        // Each listener runs on its own, so an exception from it is logged and the
                        // remaining listeners still run. This includes AddRange throwing on a null
                        // list.
                        Delegate[] invocationList = OnSheduleNotifications.GetInvocationList();
                        foreach (Delegate listenerCallback in invocationList)
                        {
                            try
                            {
                                if (listenerCallback != null)
                                {
                                    LinkedList<NotificationInfo> listenerNotifications = listenerCallback.DynamicInvoke() as LinkedList<NotificationInfo>;
                                    notificationInfos.AddRange( listenerNotifications );
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogErrorF( "Exception while get custom local notifications: " + e );
                            }
                        }
                    }

                    foreach (NotificationInfo info in notificationInfos)
                    {
                        DateTime nowTime = DateTime.Now;
                        DateTime targetTime = CorrectTimeForDayTime(dayTimeStart, dayTimeEnd, nowTime.AddSeconds(info.SecondsDelay));

                        // The delay is measured from now to the corrected time and truncated to
                        // whole seconds.
                        int deltaSecondDelay = (int)(targetTime - nowTime).TotalSeconds;

                        platformManager.ScheduleLocalNotification( info.Title, info.Message, deltaSecondDelay);
                    }
                }
                else
                {
                    // On resume, pending notifications are dropped; the next pause schedules them
                    // again.
                    platformManager.ClearAllLocalNotifications();
                }
            }
        }
    }
}
