/*
 * Handles the server's KickedFromArena message. It routes each reason to the PvP loading screen or
 * event starter found through Match3.Game.Interface, then raises OnKickedFromArena for every
 * reason. An UnsupportedConfigs kick during PvP loading resends a config sync and runs
 * WaitingForSync. That coroutine shows a waiting window until HandlerConfigs reports updated
 * configs, the battle starts, or about 20 seconds pass. isSynced and activeWaitSyncCoroutine are
 * static state shared by UpdateConfigs, OnUpdateConfigs and the coroutine.
 */
using Protocol;
using Match3.Game.Interfaces;
using UnityEngine;
using HAPClient.PvP;
using System.Collections;
using Match3.Game;
using GameEvent;
using Protocol.Matchmaking;
using Local;

namespace HAPClient.Progress
{
    [Handle(typeof(KickedFromArena))]
    class HandlerKickedFromArena
    {
        /// <summary>
        /// Total wait in seconds before the window offers its exit, checked in steps of
        /// WAITING_INTERVALS, so about 20 one-second polls.
        /// </summary>
        const float WAITING_FOR_SERVER_TIMER = 20;
        const float WAITING_INTERVALS = 1f;

        /// <summary>
        /// The running WaitingForSync instance. It is stopped before a new one starts and set to
        /// null when it finishes.
        /// </summary>
        static IEnumerator activeWaitSyncCoroutine;
        static bool isSynced = false;

        public static event System.Action<KickedFromArena.ReasonType, ArenaType> OnKickedFromArena;

        [HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
        static void Handle(KickedFromArena message, ClientProgress client)
        {
            // Prefers the loading PvP interface and falls back to the event starter for
            // InternalError and UnsupportedArena kicks.
            IPvP pvp = (IPvP)Match3.Game.Interface.Get<ILoadingPvP>() ?? Match3.Game.Interface.Get<IEventStarter>();

            switch (message.Reason)
            {
                case KickedFromArena.ReasonType.UnsupportedConfigs:
                    UpdateConfigs();
                    break;
                case KickedFromArena.ReasonType.InternalError:
                case KickedFromArena.ReasonType.UnsupportedArena:
                    pvp.InternalError();
                    break;
            }

            // NotEnoughLifes goes to the loading PvP screen and NotEnoughAttempts to the event
            // starter. EventIdIsNotValid gets no direct handling.
            ILoadingPvP loadingPvp = Match3.Game.Interface.Get<ILoadingPvP>();

            switch (message.Reason)
            {
                case KickedFromArena.ReasonType.NotEnoughLifes:
                    loadingPvp.NotEnoughLifes();
                    break;
                default:
                    break;
            }

            IEventStarter eventStarter = Match3.Game.Interface.Get<IEventStarter>();

            switch (message.Reason)
            {
                case KickedFromArena.ReasonType.EventIdIsNotValid:
                    break;
                case KickedFromArena.ReasonType.NotEnoughAttempts:
                    eventStarter.NotEnoughAttempts();
                    break;
            }

            // Subscribers hear about every kick, including the reasons handled above.
            if (OnKickedFromArena != null)
            {
                OnKickedFromArena(message.Reason, message.Arena);
            }

            Debug.LogF("[HandlerKickedFromArena](HandleDuelMessage) Not supported reason: {0}", message.Reason);
        }

        static void UpdateConfigs()
        {
            // Acts only during PvP or event PvP loading; elsewhere the kick is only reported
            // through the event.
            if (StateManager.CurrentState != StateManager.State.LoadingPvP
                && StateManager.CurrentState != StateManager.State.LoadingEventPVP)
            {
                return;
            }

            Logger.Warning("[HandlerKickedFromArena](HandleUnsupportedConfigs): HandleUnsupportedConfigs!");

            isSynced = false;
            ClientProgress.Instance.SyncConfigs();

            // Removing before adding keeps a single OnUpdateConfigs subscription across repeated
            // kicks.
            HandlerConfigs.UpdateConfigs -= OnUpdateConfigs;
            HandlerConfigs.UpdateConfigs += OnUpdateConfigs;

            IPvP pvp = Match3.Game.Interface.Get<IPvP>();
            // A waiting window already on screen means a wait is in progress, so no second window
            // or coroutine is started.
            if (!IsWaitingDialogShowing())
            {
                if (activeWaitSyncCoroutine != null)
                {
                    Coroutiner.StopCoroutine(activeWaitSyncCoroutine);
                }
                Coroutiner.StartCoroutine(activeWaitSyncCoroutine = WaitingForSync());
            }

        }

        static bool IsWaitingDialogShowing()
        {
            return UnityEngine.Object.FindObjectOfType<UI.DialogWindows.WaitingForConnectionWindow>() != null;
        }

        static void OnUpdateConfigs()
        {
            isSynced = true;
        }

        static IEnumerator WaitingForSync()
        {
            Logger.Log("[HandlerKickedFromArena](WaitingForSync): Show waiting screen");

            var waitingDialog = UnityEngine.Object.Instantiate(UI.WindowPrefabs.Instance.waitingForConnectionWindow);
            float timer = 0;

            waitingDialog.SetEnabledExitButton(false);

            UnityEngine.Events.UnityAction onConfirm = () =>
            {
                StateManager.SetState(StateManager.State.Hub);
            };

            waitingDialog.Confirm += onConfirm;

            // Polls once per WAITING_INTERVALS while timer counts 1, 2 ... 20. The loop ends after
            // about 20 seconds unless configs sync or the Battle state is reached first.
            while (timer.CompareTo(WAITING_FOR_SERVER_TIMER) < 0 && !isSynced && StateManager.CurrentState != StateManager.State.Battle)
            {
                timer += WAITING_INTERVALS;
                yield return new WaitForSeconds(WAITING_INTERVALS);
            }

            if (isSynced || StateManager.CurrentState == StateManager.State.Battle)
            {
                waitingDialog.Confirm -= onConfirm;
                waitingDialog.Close();
            }
            else
            {
                // When SetEnabledExitButton(true) returns false, onConfirm runs at once and
                // switches to the Hub state instead of leaving the window up.
                if(!waitingDialog.SetEnabledExitButton(true))
                {
                    if (onConfirm != null)
                        onConfirm();
                }
            }

            activeWaitSyncCoroutine = null;
        }
    }
}
