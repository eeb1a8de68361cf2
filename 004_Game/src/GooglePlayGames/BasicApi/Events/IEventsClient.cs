using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Interface for the Events feature.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches all events.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="callback">Callback.</param>
        void FetchAllEvents(DataSource source,
            System.Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches an event.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="callback">Callback.</param>
        void FetchEvent(DataSource source,
            string eventId, System.Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the event.
        /// </summary>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="stepsToIncrement">The number of steps to increment.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
