/*
 * Applies event progress messages from the server to EventsController and records that at least
 * one progress state has arrived.
 */
using Protocol;
using GameEvent;
using Protocol.Progress;
using Protocol.Common;
using Local;
using Game.Common;
using Game.Settings;

namespace HAPClient.Progress
{
    [Handle(typeof(EventProgress))]
    class HandlerEventProgress
    {
        /// <summary>
        /// Set by every handled message or by SetFirstProgressStateReceivedFlag, and never reset in
        /// this class.
        /// </summary>
        public static bool IsFirstProgressStateReceived { get; private set; }

        public static int TryCounter { get { return tryCounter; } set { tryCounter = value; } }
        static int tryCounter = 0;

        public static void SetFirstProgressStateReceivedFlag()
        {
            IsFirstProgressStateReceived = true;
        }

        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(EventProgress message)
        {
            Debug.LogF("Event progress: {0}", Logger.MessageToJson(message));

            int eventId = message.EventId;
            var playerProgress = PlayerProgress.Instance;

            // A server timer of 0 together with a bought attempt stored locally counts as both
            // sides holding an attempt, so the local one is cleared and the progress saved before
            // the event is updated.
            if (message.AttemptTimer == 0 && playerProgress.IsExistsBuyingAttempt())
            {
                Debug.LogWarningF("For eventId = {0} on server attempt exists and on client exists too. Clear client attempt.", eventId);
                playerProgress.ClearAttemptBoughtForEvent();
                playerProgress.Save();
            }
            
            // AttemptTimer goes through integer division by 1000, e.g. 90500 becomes 90.
            EventsController.Instance.ActualizeEvent(eventId, message.Group, message.IsFinished, message.Health, message.Scores, 
                                                     message.AttemptTimer / 1000, message.Place, message.AttemptsCount);

            IsFirstProgressStateReceived = true;
        }
    }
}
