/*
 * Holds one event-notification record read from the settings data: a priority, the hub button's
 * icon and label key, the window's texts, image and theme color, some rewards, and a target event.
 * Rewards are converted to Local rewards on every read. The theme color is parsed from a hex
 * string on every read and falls back to red. GetSorted returns all registered records in
 * ascending priority order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Base.Dialogs;
using UnityEngine;

namespace Base
{
    public class EventNotificationSettings : Info<EventNotificationSettings>
    {
        /// <summary>
        /// Defaults to -1 when the data omits it, and GetSorted puts lower values first, so such a
        /// record sorts ahead of any record with a priority of 0 or more.
        /// </summary>
        private int priority = -1;
        private string hubButtonIcon;
        private string hubButtonLabelLocKey;

        private string windowTitleLocKey;
        private string primaryImageName;
        private string windowImageUrl;
        /// <summary>
        /// Stays -1 when the data gives no version.
        /// </summary>
        private int windowImageVersion = -1;
        private string windowDescrLocKey;
        private string windowThemeColor;
        private bool showOnStart = false;
        private bool showOnHudButtonClick = false;

        private Base.Reward[] rewards;

        private int targetEventId = -1;
        private Base.GameEvent.EventType targetEventType;

        public EventNotificationSettings()
        {
        }

        public int Priority { get { return this.priority; } }

        public string HubButtonIcon { get { return this.hubButtonIcon; } }
        public string HubButtonLabelLocKey { get { return this.hubButtonLabelLocKey; } }

        public string WindowTitleLocKey { get { return this.windowTitleLocKey; } }
        public string WindowImageUrl { get { return this.windowImageUrl; } }
        public int WindowImageVersion { get { return this.windowImageVersion; } }
        public string WindowDescrLocKey { get { return this.windowDescrLocKey; } }
        /// <summary>
        /// A new array is built on every read, so changing the returned array does not change the
        /// stored rewards.
        /// </summary>
        public Local.Reward[] Rewards
        {
            get
            {
                var result = new List<Local.Reward>();
                foreach (var reward in this.rewards)
                {
                    result.Add(reward.AsLocalReward());
                }
                return result.ToArray();
            }
        }

        public Base.GameEvent.EventType TargetEventType { get { return this.targetEventType; } }
        public int TargetEventId { get { return this.targetEventId; } }

        public bool ShowOnStart { get { return this.showOnStart; } }
        public bool ShowOnHudButtonClick { get { return this.showOnHudButtonClick; } }

        public string PrimaryImageName { get { return this.primaryImageName; } }

        public Color WindowThemeColor {
            get
            {
                Color color;
                // If the stored string does not parse as a hex color, red is returned instead.
                if (!Color.TryParseHexString(this.windowThemeColor, out color))
                    color = Color.red;
                return color;
            }
        }


        /// <summary>
        /// Copies AllInstances into a new list and sorts it by Priority in ascending order. For
        /// example, priorities 3, -1, 2 come out as -1, 2, 3. List.Sort is not stable, so records
        /// with equal priority can come out in any order.
        /// </summary>
        public static List<EventNotificationSettings> GetSorted()
        {
            var sorted = EventNotificationSettings.AllInstances.ToList();
            if (!sorted.Any())
            {
                // An empty list is still returned after the warning, so callers must handle zero
                // records.
                Debug.LogWarning("[EventReminderSettings](GetFirstByPriority): reminders list is empty!");
            }
            else
            {
                sorted.Sort((a, b) => { return a.Priority.CompareTo(b.Priority); });
            }
            return sorted;
        }
    }
}
