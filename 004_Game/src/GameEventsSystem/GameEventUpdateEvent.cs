/*
 * Carries game-event progress to listeners. A publisher builds a Payload with the id, finished
 * flag, value and player damage, and Publish hands it to every handler added through Subscribe.
 */
using System;

namespace GameEventsSystem
{
    public abstract class BaseGameEvent
    {
        protected BaseGameEvent()
        {
        }
    }

    public class GameEventUpdateEvent : BaseGameEvent
    {
        public class Payload
        {
            public Payload(int eventId, bool isFinished, long eventValue, long playerDamage)
            {
                EventId = eventId;
                IsFinished = isFinished;
                EventValue = eventValue;
                PlayerDamage = playerDamage;
            }

            /// <summary>
            /// The setters are private, so a payload's values are fixed once the constructor has
            /// run.
            /// </summary>
            public int EventId { get; private set; }
            public bool IsFinished { get; private set; }
            public long EventValue { get; private set; }
            public long PlayerDamage { get; private set; }
        }

        /// <summary>
        /// Starting with an empty handler lets Publish run when there are no subscribers and after
        /// all of them are removed. A handler subscribed twice runs twice per publish.
        /// </summary>
        private event Action<Payload> innerEvent = _ => { };

        public void Subscribe(Action<Payload> act)
        {
            innerEvent += act;
        }

        public void Unsubscribe(Action<Payload> act)
        {
            innerEvent -= act;
        }

        public void Publish(Payload payload)
        {
            innerEvent(payload);
        }
    }
}
