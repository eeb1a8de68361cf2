/*
 * Tracks whether the daily bonus can be claimed and opens its window in the hub. One lazily
 * created component, kept across scene loads, picks its start state in Awake from the treasury
 * status and the connection. Update then polls: Pending waits for the treasury to report a bonus
 * time, and NotReady rechecks the end time once a second and turns Ready when that time passes.
 * ClaimDailyReward sends the claim, moves to NotReady with a local 24-hour end time, and drops
 * back to Pending on the server reply. Every state change is broadcast through
 * DailyBonusStateChanged.
 */
using System;
using System.Collections;
using Game.Common;
using HAPClient.Progress;
using Elsarex.Framework;
using Local;
using UI;
using UnityEngine;

namespace DailyBonus
{
    public class DailyBonusController : MonoBehaviour, StateManager.ISubscriber, Elsarex.Framework.ISubscriber<StateChangeData, StateManager.State>
    {
        /// <summary>
        /// 24 hours in milliseconds: 1000 * 60 * 60 * 24 = 86,400,000. ClaimDailyReward adds it to
        /// the claim time.
        /// </summary>
        const long DAILY_BONUS_OPENING_TIME_PERIOD = 1000 * 60 * 60 * 24;

        public enum DailyBonusState
        {
            Pending,
            NotReady,
            Ready,
            Disconnected,
        }

        private bool isDailyBonusWindowShowing;

        public DailyBonusState CurrentState
        {
            get
            {
                return currentState;
            }
            protected set
            {
                // The event fires before the field is written, so handlers that read CurrentState
                // still see the old state and get both states as arguments. Assigning the same
                // state fires nothing.
                if (currentState != value)
                {
                    DailyBonusStateChanged(currentState, value);
                }
                currentState = value;
            }
        }

        /// <summary>
        /// The empty initial handler lets the setter invoke the event when nothing has subscribed.
        /// </summary>
        public event Action<DailyBonusState, DailyBonusState> DailyBonusStateChanged = (a, b) => { };

        static int instancesCount = 0;

        /// <summary>
        /// Creates the controller on first access. instancesCount stops a second one from being
        /// built: once the first object is destroyed, Unity's null comparison makes instance read
        /// as null, and the getter returns null instead of recreating it.
        /// </summary>
        public static DailyBonusController Instance
        {
            get
            {
                if (instance == null)
                {
                    if(instancesCount > 0)
                    {
                        return null;
                    }
                    // Unity runs Awake inside AddComponent, so the start state is already set
                    // before any caller of Instance can subscribe to DailyBonusStateChanged.
                    instance = new GameObject("DailyBonusController").AddComponent<DailyBonusController>();
                    DontDestroyOnLoad(instance.gameObject);
                    ++instancesCount;
                }
                return instance;
            }
        }

        public bool IsDailyBonusWindowShowing
        {
            get
            {
                return isDailyBonusWindowShowing;
            }
            set
            {
                isDailyBonusWindowShowing = value;
                Debug.Log("isDailyBonusWindowShowing: " + isDailyBonusWindowShowing);
            }
        }

        private bool CanShowItInHub
        {
            get
            {
                // All three must hold: the state manager is in the hub, no tutorial panel is open,
                // and the FirstPvP tutorial has already been seen.
                return StateManager.CurrentState == StateManager.State.Hub && !TutorialPanel.IsShowed && CanShowDailyBonusNow;
            }
        }

        public static bool CanShowDailyBonusNow
        {
            get
            {
                return TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.FirstPvP);
            }
        }

        static DailyBonusController instance = null;

        public void ShowDailyBonus()
        {
            // Waits three end-of-frame points before checking, so the check sees the state after
            // those frames rather than the state at the call.
            StartCoroutine(ExecuteWithDelayInFrames(3, () =>
                {
                    InnerChecker();
                }));
        }

        IEnumerator ExecuteWithDelayInFrames(int framesNumberToPass, Action act)
        {
            for (int i = 0; i < framesNumberToPass; ++i)
            {
                yield return new WaitForEndOfFrame();
            }
            if (act != null)
            {
                act();
            }
        }

        void InnerChecker()
        {
            if (!CanShowItInHub)
            {
                return;
            }
            if (CurrentState != DailyBonusState.Ready)
            {
                return;
            }
            if (!IsDailyBonusWindowShowing)
            {
                if (StateManager.IsSwitching || BaseWindow.IsDailyBonusWindowShowing())
                {
                    return;
                }
                // The field is set directly, which skips the setter's log. The flag blocks further
                // windows until something sets IsDailyBonusWindowShowing back to false.
                isDailyBonusWindowShowing = true;
                Instantiate(WindowPrefabs.Instance.dailyBonus);
                SoundClick.Play();
            }
        }


        void Start()
        {

        }

        void Awake()
        {
            // There are three cases. With no treasury status yet, the state is Pending with the
            // saved local time, and Update finishes the job. When connected, the end time comes
            // from the treasury. Otherwise the state is Disconnected, which Update never leaves.
            long timeNow = ServerTimers.ServerTime;
            if (TreasuryController.Instance.LastTreasuryStatus == null)
            {
                ticks = PlayerProgress.DailyBonusTime;
                CurrentState = DailyBonusState.Pending;
                return;
            }
            else if (ClientProgress.Instance.IsConnected)
            {
                ticks = TreasuryController.Instance.LastTreasuryStatus.DailyBonusTime;
                openingEndTime = new DateTime(1970, 1, 1).AddMilliseconds(ticks);
            }
            else
            {
                ticks = PlayerProgress.DailyBonusTime;
                CurrentState = DailyBonusState.Disconnected;
                return;
            }
            // Compares server time directly with ticks: ticks still ahead gives NotReady, ticks
            // already passed gives Ready.
            if (timeNow < ticks)
            {
                CurrentState = DailyBonusState.NotReady;
            }
            else if (timeNow > ticks)
            {
                CurrentState = DailyBonusState.Ready;
            }
		}

        long ticks;

        private DateTime openingEndTime;

        /// <summary>
        /// Starts at 0, so the first NotReady frame checks the clock at once.
        /// </summary>
        float timerRefreshInterval;

        DailyBonusState currentState;

        void Update()
        {
            // Once the treasury reports, its bonus time is taken and the state goes to NotReady.
            // The NotReady block below then runs in the same frame.
            if (CurrentState == DailyBonusState.Pending && TreasuryController.Instance.LastTreasuryStatus != null)
            {
                ticks = TreasuryController.Instance.LastTreasuryStatus.DailyBonusTime;
                openingEndTime = new DateTime(1970, 1, 1).AddMilliseconds(ticks);
                CurrentState = DailyBonusState.NotReady;
            }
            if (CurrentState == DailyBonusState.NotReady)
            {
                timerRefreshInterval -= Time.deltaTime;
                // Checks the clock about once a second rather than every frame.
                if (timerRefreshInterval <= 0)
                {
                    DateTime timeNowUtc = GameCore.CurrentTimeUtc;
                    if (openingEndTime > timeNowUtc)
                    {
                        timerRefreshInterval = 1f;
                    }
                    else
                    {
                        CurrentState = DailyBonusState.Ready;
                    }
                }
            }
        }

        /// <summary>
        /// Negative once the end time has passed.
        /// </summary>
        public TimeSpan TimeRemaining()
        {
            return openingEndTime - GameCore.CurrentTimeUtc;
        }

        public void ClaimDailyReward()
        {
            // Pending (take the next bonus time from the treasury) once the server has answered: until then
            // the treasury still holds the time just passed, and the local day counts.
            ClientProgress.Instance.TreasuryDailyLoginBonus(() => CurrentState = DailyBonusState.Pending);

            // A local end time is used until the treasury supplies one: a claim at 10:00 UTC gives
            // 10:00 UTC the next day.
            DateTime timeNow = GameCore.CurrentTimeUtc;

            openingEndTime = timeNow.AddMilliseconds(DAILY_BONUS_OPENING_TIME_PERIOD);
            CurrentState = DailyBonusState.NotReady;
        }

        void Elsarex.Framework.ISubscriber<StateChangeData, StateManager.State>.Event(StateChangeData eventData,
            StateManager.State eventId)
        {
            StateManager.UnSubscribe(this, StateManager.State.Hub);
            if (eventId != StateManager.State.Hub || eventData.Event != StateManager.StateEvent.Start)
            {
                return;
            }
        }
    }
}
