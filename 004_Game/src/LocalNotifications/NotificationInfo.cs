/*
 * Describes a local notification as a title, a message and a delay in seconds, all set once
 * through the constructor.
 */
using Game.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Security;

namespace LocalNotifications
{
    public class NotificationInfo
    {
        public NotificationInfo(string title, string message, int secondsDelay)
        {
            Title = title;
            Message = message;
            SecondsDelay = secondsDelay;
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
        /// <summary>
        /// No range is checked, so zero or negative delays are stored as given.
        /// </summary>
        public int SecondsDelay { get; private set; }
    }
}
