/*
 * Acts as the client for the progress server. It sends progress, config, event, treasury,
 * winstreak and arena messages built from the current player progress and config hash, and
 * attaches OnConfirm or OnSended callbacks where the reply matters. State changes from the base
 * client drive the flow. On Connected it may upload progress, requests event progress and, while
 * the cache flag is unset, the winstreak. On Notconnected it schedules a reconnect whose delay is
 * kept in authDelay, which also turns AutoConnect off while above zero. It also subscribes to
 * every StateManager state and pings the server on each change.
 */
using System.Collections.Generic;
using Elsarex.Framework;
using Match3;
using Protocol;
using Protocol.Common;
using Protocol.Matchmaking;
using Protocol.Progress;
using Local;
using Game.Settings;
using UnityEngine;
using System;
using HAPClient.Progress;

namespace HAPClient.Progress
{
    public class ClientProgress : ClientBase<ClientProgress>, StateManager.ISubscriber, ISubscriber<StateChangeData, StateManager.State>
    {
        /// <summary>
        /// Seconds ExitFromArena waits for the server's confirmation before calling
        /// ForceExitConfirmation itself.
        /// </summary>
        const float WAIT_CONFARMATION_MESSAGE = 5.0f;

        /// <summary>
        /// PlayerPrefs key under which IsWinstreakLostInAdventure is stored as 1 or 0.
        /// </summary>
        const string PREFS_LOST_IN_ADVENTURE = "wnstrklstadv";

        /// <summary>
        /// Set by a non-empty ExitFromArena confirmation. Once true, ForceExitConfirmation returns
        /// early, so the delayed fallback and later failure callbacks have no effect.
        /// </summary>
        bool exitFromArenaConfirmed = false;

        public override ServerType ServerType { get { return ServerType.Progress; } }
        /// <summary>
        /// While a reconnect delay is pending (authDelay above zero), base auto-connection is off
        /// and reconnecting is left to the scheduled callback in OnStateChange.
        /// </summary>
        protected override bool AutoConnect { get { return base.AutoConnect && authDelay <= 0.0f; } }
        /// <summary>
        /// Yields exactly one message: a config sync carrying the hash of all configs.
        /// </summary>
        protected override IEnumerable<Protocol.Message> FirstMessages
        {
            get 
            {
                yield return new SynchronizeConfigs(Configs.AllConfigsHash);
            }
        }

        /// <summary>
        /// Kept across sessions through PlayerPrefs, and any stored value above zero reads as true.
        /// Setting it saves at once. Setting true also zeroes the local winstreak, while setting
        /// false only clears the stored flag.
        /// </summary>
        public bool IsWinstreakLostInAdventure
        {
            get { return PlayerPrefs.GetInt(PREFS_LOST_IN_ADVENTURE, 0) > 0; }
            set
            {
                PlayerPrefs.SetInt(PREFS_LOST_IN_ADVENTURE, value ? 1 : 0);
                PlayerPrefs.Save();
                if (value)
                {
                    PlayerProgress.Instance.ActualizeWinstreak(0L, 0);
                }
            }
        }

        /// <summary>
        /// Set after the winstreak is requested on a Connected state. It is cleared only when
        /// Notconnected follows Connecting, so ordinary reconnections do not repeat the query.
        /// </summary>
        bool isWinstreakCacheValid = false;

        /// <summary>
        /// Reconnect delay in seconds. It is 0 while connected, raised to at least 1 on
        /// Authorization or Notconnected, and doubled after each scheduled reconnect up to 600.
        /// </summary>
        float authDelay = 0.0f;

        public void SyncConfigs()
        {
            Log("Sync configs");
            Send(new SynchronizeConfigs(Configs.AllConfigsHash));
        }

        public void SyncProgress()
        {
            Log("Sync progress");
            Send(new SynchronizeProgress(ManagerCaller.GetPlayerProgress()));
        }

        /// <summary>
        /// Does nothing unless the social login is authenticated and the player has cloud saving
        /// enabled.
        /// </summary>
        public void SyncProgressWithCloud()
        {
            if(Socials.SocialController.Instance.Authenticated)
            {
                if(PlayerProgress.Instance.CloudSaveEnabled)
                {
                    GPGCloudProgress.Instance.SynchronizeCloudData(false);
                }
            }
        }

        public void ValidatePurchases(PurchasesBatch purchases)
        {
            // Modifies the caller's batch so that it expects a response before it is sent.
            purchases.NeedResponse = true;
            Send(purchases);
        }

        public void RequestWinstreakState()
        {
            // A pending winstreak drop takes priority: when one is sent, the WinstreakQuery is
            // skipped for this call.
            if(!CheckAndSendDroppedWinstreak())
                Send(new WinstreakQuery());
        }

        /// <summary>
        /// Returns true when a drop was sent. The local winstreak is zeroed at once, but the stored
        /// flag is cleared only after the server answers with at least one response. An empty
        /// answer or a failed send calls this method again, which resends while the flag is still
        /// set.
        /// </summary>
        public bool CheckAndSendDroppedWinstreak()
        {
            if (IsWinstreakLostInAdventure)
            {
                PlayerProgress.Instance.ActualizeWinstreak(0L, 0);
                WinstreakDrop drop = new WinstreakDrop();

                drop.OnConfirm += (msg, resp) => //here we waiting for confirm from server that he receives winstreak drop
                {
                    if (resp != null && resp.Length > 0)
                    {
                        Log("Winstreak dropped successfully.");
                        IsWinstreakLostInAdventure = false;
                    }
                    else
                    {
                        Error("Error while drop winstreak. Try again.");
                        CheckAndSendDroppedWinstreak();
                    }
                };

                drop.OnSended += (msg, success) =>
                {
                    if (!success)
                    {
                        Error("Error while drop winstreak. Try again.");
                        CheckAndSendDroppedWinstreak();
                    }
                };

                Send(drop);

                return true;
            }
            return false;
        }

        public void RequestProgressForEvent(int eventId)
        {
            // Sends a fresh progress snapshot with the query and asks for responses, which the
            // confirm handler inspects.
            EventsProgressQuery query = new EventsProgressQuery(eventId, new SynchronizeProgress(ManagerCaller.GetPlayerProgress()))
            {
                NeedResponse = true
            };

            query.OnConfirm += (msg, responses) =>
            {
                if (responses == null)
                {
                    return;
                }

                // If no response is an EventProgress, the events controller is told this event has
                // no current progress, using the id carried by the original request message. A
                // null response array does nothing.
                bool hasEventProgress = false;
                foreach (var response in responses)
                {
                    var eventProgress = response as EventProgress;
                    if (eventProgress != null)
                    {
                        hasEventProgress = true;
                        break;
                    }
                }

                if (!hasEventProgress)
                {
                    EventsProgressQuery request = msg as EventsProgressQuery;
                    if (request != null)
                    {
                        GameEvent.EventsController.Instance.NoActualProgressForEvent(request.EventId);
                    }
                }
            };

            Send(query);
        }

        public void RequestEventRating(int eventId)
        {
            Send(new RatingQuery(
                eventId, 
                new SynchronizeProgress(ManagerCaller.GetPlayerProgress()), 
                new SynchronizeConfigs(Configs.AllConfigsHash)));
        }

        public void RequestProgressOfAllEvents()
        {
            // Passes -1 as the event id, and the confirm handler looks only at the first response.
            EventsProgressQuery query = new EventsProgressQuery(-1, new SynchronizeProgress(ManagerCaller.GetPlayerProgress()))
            {
                NeedResponse = true
            };

            query.OnConfirm += (noNeedMessage, noNeedResponses) =>
            {
                if(noNeedResponses == null || noNeedResponses.Length < 1)
                {
                    return;
                }

                if(noNeedResponses[0] is DeliveryConfirmation) // server has no events in backlog
                {
                    GameEvent.EventsController.Instance.NoActualEvents();
                    // Marks the first event progress state as received even though no
                    // EventProgress came back.
                    HandlerEventProgress.SetFirstProgressStateReceivedFlag();
                }
            };

            Send(query);

            // Unique SKU progress is requested right after, on every call.
            RequestProgressOfAllUniqueSku();
        }

        public void RequestProgressOfAllUniqueSku()
        {
            // Sends one UniqueSkuProgressQuery per unique hero bank item. Null settings and other
            // items are skipped, and an empty collection sends nothing.
            foreach (BankItemSettings setting in MultitonBehaviour<object, BankItemSettings>.AllInstances)
            {
                if (setting == null || !setting.IsUniqueHeroItem)
                {
                    continue;
                }

                UniqueSkuProgressQuery query = new UniqueSkuProgressQuery(setting.Id);

                query.OnConfirm += (noNeedMessage, noNeedResponses) =>
                {
                    if (noNeedResponses == null || noNeedResponses.Length < 1)
                    {
                        return;
                    }

                    if (noNeedResponses[0] is DeliveryConfirmation) // server has no intems in backlog
                    {
                        HandlerUniqueSkuProgress.SetFirstProgressStateReceivedFlag();
                    }
                };

                Send(query);
            }
        }

        public void RequestProgressOfUniqueSku(int sku)
        {
            // Uses the same filter as RequestProgressOfAllUniqueSku plus an id match. An unknown
            // sku sends nothing, and each matching setting sends its own query.
            foreach (BankItemSettings setting in MultitonBehaviour<object, BankItemSettings>.AllInstances)
            {
                if (setting == null || !setting.IsUniqueHeroItem || setting.Id != sku)
                {
                    continue;
                }

                UniqueSkuProgressQuery query = new UniqueSkuProgressQuery(setting.Id);

                query.OnConfirm += (noNeedMessage, noNeedResponses) =>
                {
                    if (noNeedResponses == null || noNeedResponses.Length < 1)
                    {
                        return;
                    }

                    if (noNeedResponses[0] is DeliveryConfirmation) // server has no intems in backlog
                    {
                        HandlerUniqueSkuProgress.SetFirstProgressStateReceivedFlag();
                    }
                };

                Send(query);
            }
        }

        public void RequestTreasureChest(int chestId)
        {
            Send(new TreasuryAddChest(chestId));
        }

        public void EventAttemptsBought(Protocol.Common.EventAttemptsBought.PurchaseMethodType purchaseMethod, ArenaType arenaType = ArenaType.BigBoss)
        {
            Send(new Protocol.Common.EventAttemptsBought(arenaType, purchaseMethod));
        }

        public void EventRewardReceived(int eventId)
        {
            Send(new Protocol.Common.EventRewardReceived(eventId));
        }

        public void RequestTreasury()
        {
            Send(new TreasuryQuery());
        }

        public void TreasurySlotUnlock(System.Action onResponse)
        {
            TreasurySlotUnlock treasurySlotUnlock = new TreasurySlotUnlock();
            // The callback runs on any confirmation, whatever the responses contain. With a null
            // callback the message is sent without a confirm handler.
            if (onResponse != null)
            {
                treasurySlotUnlock.OnConfirm += (request, responses) =>
                {
                    onResponse();
                };
            }
            Send(treasurySlotUnlock);
        }

        public void TreasuryDailyLoginBonus(System.Action onResponse)
        {
            // Same pattern as TreasurySlotUnlock: the callback fires on confirmation regardless of
            // the responses.
            TreasuryDailyLoginBonus treasuryDailyLoginBonus = new TreasuryDailyLoginBonus();
            if (onResponse != null)
            {
                treasuryDailyLoginBonus.OnConfirm += (request, responses) =>
                {
                    onResponse();
                };
            }
            Send(treasuryDailyLoginBonus);
        }

        public void TreasuryOpenChest(int slot, bool fastOpening)
        {
            Send(new TreasuryOpenChest(slot, fastOpening));
        }

        public void TreasuryDropChest(int slot)
        {
            Send(new TreasuryDropChest(slot));
        }

        public void EnterInDuelArena()
        {
            // Each arena entry carries a fresh progress snapshot and the config hash. The boss and
            // invasion variants also carry the event id.
            Send(new EnterTheArena(ArenaType.Duel, new SynchronizeProgress(ManagerCaller.GetPlayerProgress()), new SynchronizeConfigs(Configs.AllConfigsHash)));
        }

        public void EnterInBigBossArena(int eventId)
        {
            Send(new EnterTheArena(ArenaType.BigBoss, eventId, new SynchronizeProgress(ManagerCaller.GetPlayerProgress()), new SynchronizeConfigs(Configs.AllConfigsHash)));
        }

        public void EnterInInvasionArena(int eventId)
        {
            Send(new EnterTheArena(ArenaType.Invasion, eventId, new SynchronizeProgress(ManagerCaller.GetPlayerProgress()), new SynchronizeConfigs(Configs.AllConfigsHash)));
        }

        public void ExitFromArena()
        {
            // Always exits the Duel arena type. A non-empty confirmation sets
            // exitFromArenaConfirmed. An empty confirmation, a failed send or the timeout each
            // call ForceExitConfirmation.
            ExitFromArena exitMessage = new ExitFromArena(ArenaType.Duel);

            exitMessage.OnConfirm += (_, responces) =>
            {
                if(responces == null || responces.Length < 1)
                {
                    ForceExitConfirmation();
                }
                else
                {
                    exitFromArenaConfirmed = true;
                }

            };

            exitMessage.OnSended += (_, success) =>
            {
                if(!success)
                {
                    ForceExitConfirmation();
                }
            };

            Send(exitMessage);
            // Reset after Send so that a true value left by an earlier exit does not suppress the
            // fallback for this one.
            exitFromArenaConfirmed = false;

            // After WAIT_CONFARMATION_MESSAGE seconds ForceExitConfirmation runs, and it returns
            // early if the confirmation has arrived by then.
            base.StartCoroutine(ClientUtils.ActWithDelay(WAIT_CONFARMATION_MESSAGE, ForceExitConfirmation));
        }

        public void SkipCurrentEnemy(bool isRequestExitFromArena)
        {
            // true maps to DuelReadyStatus.ExitFromArena and false to SkipEnemy.
            Send(new ReadyToFight(isRequestExitFromArena ? DuelReadyStatus.ExitFromArena : DuelReadyStatus.SkipEnemy));
        }

        public void StartFight()
        {
            Send(new ReadyToFight(DuelReadyStatus.Ready));
        }

        public void CheckServerConnection(System.Action<bool> action)
        {
            // With no callback, the ping is only sent with a response expected. With a callback,
            // it gets true for a non-empty response, false for an empty or null one, and false if
            // sending fails.
            if (action == null)
            {
                Ping().NeedResponse = true;
            }
            else
            {
                Ping((_, responces) => { action(responces != null && responces.Length > 0);}, 
                    (_, success) => { if (!success) action(false); });
            }
        }

        protected override void Awake() {

            base.Awake();
            // Subscribing to every StateManager state makes the explicit ISubscriber.Event below
            // ping on each app state change. OnDestroy removes the subscription before the base
            // teardown.
            StateManager.Subscribe(this, StateManager.State.All);

        }

        protected override void OnDestroy() {

            StateManager.UnSubscribe(this, StateManager.State.All);
            base.OnDestroy();

        }

        protected override void OnStateChange(StateType previous, StateType current)
        {
            base.OnStateChange(previous, current);

            if(current == StateType.Authorization)
            {
                // Keeps an existing delay. Only a zero or negative delay is raised to 1 second,
                // which also turns AutoConnect off.
                authDelay = (authDelay <= 0.0f) ? 1.0f : authDelay;
            }
            else if(current == StateType.Connected)
            {
                // Server is active - reset delay
                authDelay = 0.0f;

                // Progress and cloud data are pushed only when no player id is stored yet.
                if (!ClientCredentialsStorage.HasPlayerId)
                {
                    SyncProgress();
                    SyncProgressWithCloud();
                }

                // Event progress is requested on every Connected state; the winstreak only while
                // the cache flag is false.
                RequestProgressOfAllEvents();

                if(!isWinstreakCacheValid)
                {
                    RequestWinstreakState();
                    isWinstreakCacheValid = true;
                }
            }
            else if (current == StateType.Notconnected)
            {
                // Prepare to reconnect

                if(previous == StateType.Connecting)
                {
                    // A failure while connecting invalidates the winstreak cache, so the next
                    // Connected state queries it again.
                    isWinstreakCacheValid = false;
                }
                
                // Waits at least 1 second. From a fresh state: wait 1 s, then authDelay becomes 2.
                // Later failures wait 2, 4, 8 and so on up to 512 s, after which 1024 is capped to
                // 600 and every later wait is 600 s until Connected resets it to 0.
                Coroutiner.InvokeAfterDelay(authDelay = (authDelay < 1.0f) ? 1.0f : authDelay, () =>
                {
                    // Ignore outdated callbacks
                    if (State != StateType.Notconnected)
                        return;

                    // Reset auth data
                    ClientAuth.AuthData = null;

                    // Reset server credentials (they can be not valid)
                    Host = null;
                    // With auth data and host cleared, Reconnect below takes the Authorize branch
                    // instead of Connect.
                    Port = -1;

                    // Increase delay
                    authDelay = Mathf.Min(600.0f, Mathf.Max(authDelay, 1.0f) * 2.0f);

                    // Reconnect
                    Reconnect();
                });
            }
        }

        protected override void ReceivedEngineeringWorks()
        {
            // Skipped while a PvP or event PvP match is loading. Otherwise the same credential
            // reset as a reconnect is applied before disconnecting, so the next Reconnect
            // authorizes afresh.
            base.ReceivedEngineeringWorks();

            // Do not try to connect or authorize while server is down
            if(StateManager.CurrentState != StateManager.State.LoadingPvP 
                && StateManager.CurrentState != StateManager.State.LoadingEventPVP)
            {
                ClientAuth.AuthData = null;
                Host = null;
                Port = -1;

                Disconnect(false, true);
            }
        }

        private void Reconnect()
        {
            // Authorizes again unless auth data exists, the host is non-empty and the port is
            // within 0 to 65535. Only then does it connect directly.
            if(ClientAuth.AuthData == null || string.IsNullOrEmpty(Host) || Port < 0 || Port > 65535)
            {
                Authorize();
            }
            else
            {
                Connect();
            }
        }

        private void ForceExitConfirmation()
        {
            // Returns early once the server's confirmation has arrived, so a later timeout or
            // failure callback has no effect.
            if(exitFromArenaConfirmed)
            {
                return;
            }

            //есть случаи, когда ILoadingPvP приходиться ждать несколько итераций,
            //поэтому берем его каждый раз через Interface
            Match3.Game.Interfaces.ILoadingPvP iLoadingPvP = Match3.Game.Interface.Get<Match3.Game.Interfaces.ILoadingPvP>();

            // When no loading PvP interface is found, the forced confirmation is dropped.
            if (iLoadingPvP != null)
            {
                iLoadingPvP.ExitConfirmation(true);
            }
        }

        void ISubscriber<StateChangeData, StateManager.State>.Event(StateChangeData eventData, StateManager.State eventId)
        {
            // Each app state change sends a ping that expects a response, with no callback
            // attached.
            Ping().NeedResponse = true;
        }
    }
}
