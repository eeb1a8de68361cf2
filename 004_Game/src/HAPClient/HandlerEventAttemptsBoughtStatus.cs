/*
 * Reacts to the server's status for bought event attempts. It clears and saves the locally stored
 * pending purchase, then, if an IEventStarter is registered, reports how many attempts were added,
 * with the count read from PlayerSettings by purchase method.
 */
namespace HAPClient
{
    using GameEvent;
    using Local;
    using Match3.Game;
    using Protocol;
    using Protocol.Common;
    using System;


    [Handle(typeof(EventAttemptsBoughtStatus))]
    internal class HandlerEventAttemptsBoughtStatus
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static void Handle(EventAttemptsBoughtStatus message)
        {
            // The pending flag is cleared and saved even when no IEventStarter is registered.
            PlayerProgress.Instance.ClearAttemptBoughtForEvent();
            PlayerProgress.Instance.Save();

            IEventStarter starter = Interface.Get<IEventStarter>();
            if(starter != null)
            {
                // One attempt is the fallback for any purchase method other than ads or in-app
                // purchase.
                int attemptsBought = 1;
                switch (message.PurchaseMethod)
                {
                    case EventAttemptsBought.PurchaseMethodType.Ads:
                        attemptsBought = SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.EventAttemptsByAds;
                        break;
                    case EventAttemptsBought.PurchaseMethodType.InAppPurchase:
                        attemptsBought = SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.EventAttemptsByInApp;
                        break;
                }

                starter.AttemptsUpdated(attemptsBought, DateTime.MinValue);
            }
        }
    }
}
