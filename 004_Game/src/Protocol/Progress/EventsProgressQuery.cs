/*
 * Query for one event's progress that embeds a whole SynchronizeProgress message, so the player
 * progress JSON travels with the request; NeedResponse is not set here.
 */
using Newtonsoft.Json;
using Protocol.Common;



namespace Protocol.Progress
{
    public sealed class EventsProgressQuery : Message
    {
        [JsonConstructor]
        public EventsProgressQuery(int eventId, SynchronizeProgress progress)
        {
            EventId = eventId;
            Progress = progress;
        }



        [JsonProperty]
        public int EventId
        {
            get; private set;
        }

        [JsonProperty]
        public SynchronizeProgress Progress
        {
            get; private set;
        }
    }
}
