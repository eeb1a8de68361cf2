/*
 * Holds the event id, event type and localization key used for one event hub button, set once in
 * the constructor and exposed read-only.
 */
using UnityEngine;
using Game.Settings;
using EventType = Game.Settings.EventType;

namespace GameEvent
{
    public class EventHubButtonInfo
    {
        /// <summary>
        /// Stays -1 only if no constructor ran; the constructor always overwrites it.
        /// </summary>
        private int eventId = -1;
        public int EventId
        {
            get { return eventId; }
        }
        
        private Sprite sprite;

        private string locKey;
        public string LocKey
        {
            get { return locKey; }
        }

        private EventType eventType;
        public EventType EventType
        {
            get { return eventType; }
        }

        public EventHubButtonInfo(int newEventId, EventType newEventType, string newLocKey)
        {
            eventId = newEventId;
            eventType = newEventType;
            locKey = newLocKey;
        } 
    }
}
