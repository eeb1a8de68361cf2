/*
 * Singleton behaviour holding the current event's coming-soon date, icon name and localization
 * keys for a button, title and text.
 */
using System;
using System.Globalization;
using Game.Common;
using Match3.Common;

namespace Game.Settings
{
    /// <summary>
    /// General info about current game event, text and dates
    /// </summary>
    public sealed class GameEvents : SingletonBehaviour<GameEvents>
    {
        private string comingSoonEventDateUTC = string.Empty;
        public DateTime ComingSoonEventDate
        {
            get
            {
                DateTime result = DateTime.MinValue;
                try
                {
                    // AssumeUniversal with AdjustToUniversal treats a string lacking a zone as UTC
                    // and returns a Utc-kind value; a parse failure, including the empty default,
                    // is caught, logged as a warning and yields DateTime.MinValue.
                    result = DateTime.Parse(comingSoonEventDateUTC, null, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                }
                catch
                {
                    Debug.LogWarningF("Wrong comingSoonEventDateUTC field in GameEvents settings!");
                }
                return result;
            }
        }

        /// <summary>
        /// Defaults to the name of EventType.BigBoss, that is BigBoss.
        /// </summary>
        private string iconName = EventType.BigBoss.ToString();
        public string IconName { get { return this.iconName; } }

        private string locKeyButton = string.Empty;
        public string LocKeyButton { get { return this.locKeyButton; } }

        private string locKeyTitle = string.Empty;
        public string LocKeyTitle { get { return this.locKeyTitle; } }

        private string locKeyText = string.Empty;
        public string LocKeyText { get { return this.locKeyText; } }
    }
}
