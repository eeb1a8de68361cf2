/*
 * Holds one snapshot of the player's standing in a game event: its group, health, scores, place,
 * remaining attempts and when attempts recover. All values are fixed in the constructor from
 * server-style inputs, and times are taken from GameCore.CurrentTimeUtc. IsDataOutdated tells
 * callers when the snapshot is older than its lifetime and should be fetched again. UpdateAttempts
 * is the only mutator after construction.
 */
using System;

namespace GameEvent
{
    public class EventActualInfo
    {
        /// <summary>
        /// Lifetime of the snapshot in seconds; set to 10 in the constructor.
        /// </summary>
        private readonly float ACTUAL_INFO_LIFETIME;

        private int eventId;
        public int EventId
        {
            get { return eventId; }
        }

        private bool isActual;
        public bool IsActual
        {
            get { return isActual; }
        }

        private int group;
        public int Group 
        {
            get { return group; }
        }

        private long health;
        public long Health
        {
            get { return health; }
        }

        private long scores;
        public long Scores
        {
            get { return scores; }
        }

        private long place;
        public long Place
        {
            get { return place; }
        }

        private DateTime attemptRecoveryDate;
        public DateTime AttemptRecoveryDate
        {
            get { return attemptRecoveryDate; }
        }

        private DateTime updateTimeStamp;
        public bool IsDataOutdated
        {
            // True once 10 or more seconds have passed since construction; for example, created at
            // T, it is still fresh at T+9.5 and outdated at T+10.
            get { return (GameCore.CurrentTimeUtc - updateTimeStamp).TotalSeconds >= ACTUAL_INFO_LIFETIME; }
        }

        private int attempts;
        public int EventAttempts
        {
            get { return attempts; }
        }

        public EventActualInfo(
            int newEventId,
            int newGroup,
            bool isFinished,
            long newHealth, 
            long newScores, 
            long newAttemptTimer, 
            long newPlace,
            int eventAttempts)
        {
            ACTUAL_INFO_LIFETIME = 10;
            eventId = -1;
            group = -1;
            scores = -1;
            place = -1;
            attemptRecoveryDate = new DateTime();
            updateTimeStamp = new DateTime();

            eventId = newEventId;
            // The event counts as actual while it is not finished.
            isActual = !isFinished;
            group = newGroup;
            health = newHealth;
            scores = newScores;
            place = newPlace;
            // The attempt timer is a delay in seconds from now; a timer of 120 gives a recovery
            // date two minutes after construction.
            attemptRecoveryDate = GameCore.CurrentTimeUtc.AddSeconds(newAttemptTimer);
            // Start of the freshness window checked by IsDataOutdated.
            updateTimeStamp = GameCore.CurrentTimeUtc;
            attempts = eventAttempts;
        }

        /// <summary>
        /// Replaces the attempt count and moves the recovery date to DateTime.MinValue, which is
        /// always in the past relative to any real current time.
        /// </summary>
        public void UpdateAttempts(int newValue)
        {
            attempts = newValue;
            attemptRecoveryDate = DateTime.MinValue;
        }
    }
}
