/*
 * Static message handlers that the Handle and HandleMethod attributes bind to server message
 * types. They pass authorization loss, event availability, event rewards, leaderboards and
 * treasury updates on to ClientAuth, ClientProgress, EventsController and TreasuryController.
 * HandlerEventReward returns a Message, which is null on the normal path; the other handlers
 * return nothing.
 */
using Protocol;
using GameEvent;
using Protocol.Progress;
using Protocol.Matchmaking;
using System.Collections.Generic;
using Protocol.Common;
using Local;
using Game.Common;
using Game.Settings;
using System.Linq;
using System;
using Reward = Local.Reward;

namespace HAPClient.Progress
{
    [Handle(typeof(AuthorizationRequired))]
    public static class HandlerAuthorizationRequired
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(AuthorizationRequired message)
        {
            // Stored authorization data is dropped before the disconnect, whatever Reason the
            // message gives.
            ClientAuth.AuthData = null;
            ClientProgress.Instance.Disconnect(false, false);
        }
    }



    [Handle(typeof(EventNotAvailable))]
    class HandlerEventNotAvailable
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(EventNotAvailable message)
        {
            // With no registered IEventStarter the message is ignored.
            IEventStarter eventStarter = Match3.Game.Interface.Get<IEventStarter>();
			
            if (eventStarter != null)
            {
                // InternalError is matched by equality, while NoAttempts is tested as a bit. A
                // value combining NoAttempts with other bits goes to NotEnoughAttempts, and only
                // reasons lacking that bit reach NotAvailable, with the full value.
                if (message.Reason == EventNotAvailable.ReasonType.InternalError)
                {
                    eventStarter.InternalError();
                }
                else if ((message.Reason & EventNotAvailable.ReasonType.NoAttempts) != 0)
                {
                    eventStarter.NotEnoughAttempts();
                }
                else 
                {
                    eventStarter.NotAvailable(message.EventId, message.Reason);
                }
            }
        }
    }



    [Handle(typeof(EventReward))]
    class HandlerEventReward
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static Message Handle(EventReward message)
        {
            // For a reward already received, no window is shown and an EventRewardReceived for the
            // same event is returned instead.
            if (PlayerProgress.Instance.IsRewardForEventReceived(message.EventId))
            {
                Debug.LogWarningF("You are already received reward for this event! Event id: {0}", message.EventId);

                return new EventRewardReceived(message.EventId);
            }
            
            List<ItemSettings> items = new List<ItemSettings>();
            List<HeroSettings> heroes = new List<HeroSettings>();
            List<TreasureChestSettings> chests = new List<TreasureChestSettings>();
            List<Reward> rewards = new List<Reward>();

            // Item and hero ids are resolved only for YouGetReward; other statuses still build a
            // Reward with the gold, glory and diamond from the message.
            if (message.Status == EventReward.StatusType.YouGetReward)
            {
                if (message.Items != null)
                {
                    foreach (var itemId in message.Items)
                    {
                        // Each id is matched against every loaded ItemSettings. Ids with no match
                        // add nothing, and repeated ids add the item again: Items [5,5,9], with
                        // only 5 defined, gives two entries for 5.
                        items.AddRange(MultitonBehaviour<object, ItemSettings>.AllInstances.Where(i => i.Id == itemId));
                    }
                }
                else
                {
                    Debug.Log("No items in reward for eventId: " + message.EventId);
                }
                
                if (message.Heroes != null)
                {
                    foreach (var heroId in message.Heroes)
                    {
                        // Heroes are matched the same way as items, so unknown ids are dropped and
                        // repeated ids add duplicates.
                        heroes.AddRange(MultitonBehaviour<object, HeroSettings>.AllInstances.Where(h => h.Id == heroId));
                    }
                }
                else
                {
                    Debug.Log("No heroes in reward for eventId: " + message.EventId);
                }
            }

            // Add reward and try to show Reward window.
            rewards.Add(new Reward(message.Gold, message.Glory, 0, message.Diamond, items.ToArray(), heroes.ToArray(), chests.ToArray()));
            
            // ТУТ ВЫЗЫВАЕТСЯ ОТОБРАЖЕНИЕ ОКНА ПОЛУЧЕННОЙ НАГРАДЫ
            GameEvent.EventsController.Instance.TryToShowEventRewardReceivingWindow(message.EventId, message.Status, message.Place, message.Scores, rewards);
            
            // Null is returned whenever the reward is new; only the repeated-reward branch returns
            // a message.
            return null;
        }
    }
    
    
    
    [Handle(typeof(Rating))]
    class HandlerRating
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(Rating ratingInfo)
        {
            Debug.LogF("Event rating: {0}", Logger.MessageToJson(ratingInfo));

            // Starts as an empty array, so a rating without Players still updates the event with
            // an empty list.
            PlayerRatingInfo[] infos = new PlayerRatingInfo[0];
            if (ratingInfo.Players != null)
            {
                Rating.PlayerInfo[] responseInfo = ratingInfo.Players;
                infos = new PlayerRatingInfo[responseInfo.Length];
                for (int i = 0; i < responseInfo.Length; ++ i)
                {
                    // Buyer is one bit of the Info flags; any Info with that bit set marks the
                    // player as a buyer.
                    infos[i] = new PlayerRatingInfo(responseInfo[i].Name, responseInfo[i].Place, responseInfo[i].GradesCollected, 
                        responseInfo[i].Scores, ((responseInfo[i].Info & Rating.PlayerInfo.InfoType.Buyer) != 0));
                }
            }

            EventsController.Instance.UpdateEventRating(ratingInfo.EventId, infos);
        }
    }



    [Handle(typeof(RatingNotAvailable))]
    class HandlerRatingNotAvailable
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(RatingNotAvailable message)
        {
            Debug.LogF("Event rating receiving failed: {0}", Logger.MessageToJson(message));

            // InternalError and every unlisted reason report a failed update. InvalidEventId
            // reports one only when the preloader is not waiting for a config reload.
            switch (message.Reason)
            {
                case RatingNotAvailable.ReasonType.InternalError:
                    EventsController.Instance.FailedUpdateEventRating();
                    break;

                case RatingNotAvailable.ReasonType.InvalidEventId:
                    if (!Preloader.Instance.IsWaitingForConfigsReloadNow)
                    {
                        EventsController.Instance.FailedUpdateEventRating();
                    }
                    break;

                default:
                    EventsController.Instance.FailedUpdateEventRating();
                    break;
            }
        }
    }



    [Handle(typeof(TreasureAddedChest))]
    class HandlerTreasureAddedChest
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(TreasureAddedChest message)
        {
            Debug.LogF("Treasure chest received: {0}", Logger.MessageToJson(message));

            // The chest is added first, then the treasury status the message carries is applied,
            // in that order.
            TreasuryController.Instance.NewChestAdded(message);
            TreasuryController.Instance.NewTreasuryStatusReceived(message.Treasury);
        }
    }



    [Handle(typeof(Treasury))]
    class HandlerTreasury
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(Treasury message)
        {
            TreasuryController.Instance.NewTreasuryStatusReceived(message);
        }
    }



    [Handle(typeof(TreasureChest))]
    class HandlerTreasuryChest
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(TreasureChest message)
        {
            // A single chest's status goes to its own controller method, while a full treasury
            // state arrives through HandlerTreasury.
            TreasuryController.Instance.NewChestStatusReceived(message);
        }
    }
}
