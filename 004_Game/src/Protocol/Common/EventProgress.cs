/*
 * Server message with the player's state in one event: group, finished flag, health, scores,
 * place, attempts left and the timer until the next attempt.
 */
using Newtonsoft.Json;

namespace Protocol.Common
{
    /// <summary> Прогресс по событию: место, которое занимает игрок и его счёт. </summary>
    public sealed class EventProgress : Message
    {
        [JsonConstructor]
        public EventProgress(int eventId, int group, bool isFinished, long health, long scores, long place, long attemptTimer, int attemptsCount)
        {
            EventId = eventId;
            Group = group;
            IsFinished = isFinished;
            Health = health;
            Scores = scores;
            Place = place;
            // Negative timers are clamped to 0, e.g. -1500 becomes 0 and 90000 stays 90000.
            // HandlerEventProgress treats 0 as the server holding an attempt and divides the value
            // by 1000, so a negative value must never reach it.
            AttemptTimer = attemptTimer > 0 ? attemptTimer : 0;
            AttemptsCount = attemptsCount;
        }



        /// <summary> ID события. </summary>
        [JsonProperty]
        public int EventId
        {
            get; private set;
        }

        [JsonProperty]
        public int Group
        {
            get; private set;
        }

        /// <summary> Информация, сообщает, закончена ли попытка тут или нет, полезно если несколько попыток подряд. </summary>
        [JsonProperty]
        public bool IsFinished
        {
            get; private set;
        }

        [JsonProperty]
        public long Health
        {
            get; private set;
        }

        [JsonProperty]
        public long Scores
        {
            get; private set;
        }

        [JsonProperty]
        public long Place
        {
            get; private set;
        }

        /// <summary> Время восстановления попытки после освобождения. </summary>
        [JsonProperty]
        public long AttemptTimer
        {
            get; private set;
        }

        /// <summary> Количество доступных попыток. </summary>
        [JsonProperty]
        public int AttemptsCount
        {
            get; private set;
        }
    }
}
