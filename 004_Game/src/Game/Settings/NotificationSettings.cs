using System;
using System.Collections.Generic;
using System.Linq;
using Game.Common;

namespace Game.Settings
{
    /// <summary>
    /// Settings for showing notification (reminder) about event
    /// </summary>
    public class NotificationSettings : Info<NotificationSettings>
    {
        private class Color
        {
        }

        /// <summary>
        /// Which event notificate
        /// </summary>
        private EventType targetEventType;

        /// <summary>
        /// Which event groups notificate
        /// </summary>
        private EventSettings.Group[] groups;

        /// <summary>
        /// Which event id notificate
        /// </summary>
        private int targetEventId = -1;

        /// <summary>
        /// The less value the higher showing priority
        /// </summary>
        private int priority = -1;

        /// <summary>
        /// Font-awesome icon name
        /// </summary>
        private string hubButtonIcon;

        /// <summary>
        /// Title key in localization
        /// </summary>
        private string windowTitleLocKey;

        /// <summary>
        /// Label key in localization
        /// </summary>
        private string hubButtonLabelLocKey;

        /// <summary>
        /// Description begin key in localization
        /// </summary>
        private string windowDescrBeginLocKey;

        /// <summary>
        /// Description win end key in localization
        /// </summary>
        private string windowDescrWinEndLocKey;

        /// <summary>
        /// Description lose by player end key in localization
        /// </summary>
        private string windowDescrLoseByPlayerEndLocKey;

        /// <summary>
        /// Description lose by bots end key in localization
        /// </summary>
        private string windowDescrLoseByAllEndLocKey;

        /// <summary>
        /// Main picture file name
        /// </summary>
        private string primaryImageName;

        /// <summary>
        /// Bottom node picture url
        /// </summary>
        private string windowImageUrl;

        /// <summary>
        /// Color in hex format
        /// </summary>
        private string windowThemeColor;

        /// <summary>
        /// true - if need to show notification on game start if event
        /// matches and is not expired
        /// </summary>
        private bool showOnStart;

        /// <summary>
        /// true - if need to show notification on HUD button click
        /// if event event matches and is not expired
        /// </summary>
        private bool showOnHudButtonClick;

        public int Priority { get { return this.priority; } }
        public string HubButtonIcon { get { return this.hubButtonIcon; } }
        public string WindowTitleLocKey { get { return this.windowTitleLocKey; } }
        public string HubButtonLabelLocKey { get { return this.hubButtonLabelLocKey; } }
        public string WindowDescrBeginLocKey { get { return this.windowDescrBeginLocKey; } }
        public string WindowDescrWinEndLocKey { get { return this.windowDescrWinEndLocKey; } }
        public string WindowDescrLoseByPlayerEndLocKey { get { return this.windowDescrLoseByPlayerEndLocKey; } }
        public string WindowDescrLoseByAllEndLocKey { get { return this.windowDescrLoseByAllEndLocKey; } }
        public string WindowImageUrl { get { return this.windowImageUrl; } }
        public string WindowThemeColor { get { return this.windowThemeColor; } }
        public EventSettings.Group[] Groups { get { return this.groups; } }
        public EventType TargetEventType { get { return this.targetEventType; } }
        public int TargetEventId { get { return this.targetEventId; } }
        public bool ShowOnStart { get { return this.showOnStart; } }
        public bool ShowOnHudButtonClick { get { return this.showOnHudButtonClick; } }
        public string PrimaryImageName { get { return this.primaryImageName; } }

        /*******************************************************************
        * PUBLIC
        *******************************************************************/

        public static List<NotificationSettings> GetSorted()
        {
            List<NotificationSettings> reminders = NotificationSettings.AllInstances.ToList();
            if (!reminders.Any())
                Debug.LogWarning("[EventReminderSettings](GetFirstByPriority): reminders list is empty!");

            reminders.Sort((a, b) => a.Priority.CompareTo(b.Priority));
            return reminders;
        }
    }
}
