/*
 * Handles the stock message for a limited-stock offer: it refreshes the event and stores the stock
 * count in BankItem under the event id.
 */
using Protocol.Common;
using UI.Bank;

namespace HAPClient.Progress
{
    [Handle(typeof(UniqueSkuProgress))]
    class HandlerUniqueSkuProgress
    {
        public static bool IsFirstProgressStateReceived { get; private set; }

        public static int TryCounter { get { return tryCounter; } set { tryCounter = value; } }
        static int tryCounter = 0;

        public static void SetFirstProgressStateReceivedFlag()
        {
            IsFirstProgressStateReceived = true;
        }

        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(UniqueSkuProgress message)
        {
            Debug.LogF("UniqueSku Event progress: {0}", Logger.MessageToJson(message));

            int eventId = message.EventId;

            // Only the event id comes from the message; the event gets group 0, not finished, -1
            // for health, scores, timer and place, and 0 attempts.
            GameEvent.EventsController.Instance.ActualizeEvent(eventId, 0, false, -1, -1, -1, -1, 0);
            BankItem.UniqueSkuInStockByIdSet(eventId, message.InStock);
            IsFirstProgressStateReceived = true;
        }
    }
}
