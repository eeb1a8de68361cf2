/*
 * Shows the event info panel for boss and invasion events and drives the player's entry into event
 * battles. Server progress arrives through UpdateEventProgress, is stored in the current result,
 * progress and attempt fields, and is redrawn by RefreshContent and, for the attempts row, by
 * UpdateEventTimer. StartEventBattle checks local requirements, asks the server to enter the arena
 * and starts a 10-second watchdog in Update. The IPvP and IEventStarter callbacks clear that
 * watchdog and either load the battle, show the attempt-buying window or close the panel.
 * EventStateChanged switches reward slots and the info button between interactive and locked.
 */
using System;
using System.Diagnostics;
using Match3.Game.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Game.Battle;
using Game.Common;
using Game.Settings;
using HAPClient.Progress;
using HAPClient.PvP;
using Local;
using UI;
using UI.BattleReward;
using UI.DialogWindows;
using Protocol.Matchmaking;

namespace GameEvent
{
    public class EventInfoBlock : EventInfo, IEventStarter, IPvP
    {
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event Action NeedStartBattle = () => { };
        public event Action<bool> EventStateChanged = a => { };
        
        /// <summary>
        /// Seconds that Update waits for any server callback after StartEventBattle before treating
        /// the request as an internal error.
        /// </summary>
        private const float SERVER_ANSWER_WAITING_TIME = 10f;

        [SerializeField] private Text resultLastBattleDescText;
        [SerializeField] private Text resultLastBattleCountText;
        [SerializeField] private Text resultDescText;
        [SerializeField] private Text resultCountText;

        [SerializeField] private Text attemptsTimerText;
        [SerializeField] private Text attemptsNumberText;

        [SerializeField] private Slider eventProgress;
        [SerializeField] private Text eventProgressDescText;
        [SerializeField] private Text eventProgressCountText;

        [SerializeField] private Button buttonBuyAdditionalTries;

        [SerializeField] private Gradient eventProgressSliderGradient;
        [SerializeField] private Image eventProgressSliderHandleImage;
        [SerializeField] private Color bigBossProgressTopColor = Color.red;
        [SerializeField] private Color bigBossProgressBottomColor = Color.red;
        [SerializeField] private Color bigBossHandleColor = Color.red;
        [SerializeField] private Color invasionProgressTopColor = Color.red;
        [SerializeField] private Color invasionProgressBottomColor = Color.red;
        [SerializeField] private Color invasionHandleColor = Color.red;

        private DateTime eventExpirationDate = DateTime.MinValue;

        private long totalProgress;

        /// <summary>
        /// Player score in this event. -1 means not yet known and is shown as "--".
        /// </summary>
        private long currentResult = -1;

        private DateTime attempsRecoveryDate = DateTime.MinValue;

        private int attemptsCount;

        private bool isConnectionStatusReceived;
        
        /// <summary>
        /// Set when the server reports no attempts left, so the next AttemptsUpdated raises
        /// NeedStartBattle and retries the start.
        /// </summary>
        private bool isLastTimeNotEnoughAttempts;
        
        /// <summary>
        /// True when no request is pending. False makes Update count time toward
        /// SERVER_ANSWER_WAITING_TIME. Every server callback sets it back to true.
        /// </summary>
        private bool isServerAnswer = true;
        private float serverAnswerTimer;

        /// <summary>
        /// Keeps RefreshContent from sending the battle-end analytics more than once.
        /// </summary>
        private bool isBattleEndAnalyticsAlreadySent;

        /// <summary>
        /// True once fresh progress for this event has arrived. While false, UpdateEventTimer keeps
        /// the attempts row blank and the buy button disabled.
        /// </summary>
        private bool isActualized = false;
        
        public bool CanClose { get; private set; }

        public Button BuyAttemptsButton
        {
            get
            {
                return buttonBuyAdditionalTries;
            }
        }

        public bool IsBattleStarted { get; set; }
        
        public bool IsAfterBattle { get; set; }

        private NotEnoughEventAttempt attemptBuyWindow;

        public bool BuySuccessful { get; set; }

        /// <summary>
        /// Clears all cached values to their "unknown" state before the base shows the panel, so
        /// stale data from a previous event is never drawn. Handlers are removed before being added
        /// so that repeated Show calls leave only one subscription each. Any type other than
        /// Invasion uses the big boss colours.
        /// </summary>
        public override void Show(EventType eventType, int newEventId)
        {
            EventStateChanged(false);
            CanClose = true;
            isServerAnswer = true;
            currentProgress = -1;
            currentResult = -1;
            attempsRecoveryDate = DateTime.MinValue;
            isConnectionStatusReceived = false;
            SetEmptyAttemptsInfo();

            base.Show(eventType, newEventId);

            EventStateChanged -= OnEventStateChanged;
            EventStateChanged += OnEventStateChanged;

            buttonBuyAdditionalTries.onClick.RemoveListener(ShowAttemptsBuyingWindow);
            buttonBuyAdditionalTries.onClick.AddListener(ShowAttemptsBuyingWindow);

            switch (eventType)
            {
                case EventType.BigBoss:
                default:
                    eventProgressSliderGradient.SetColors(bigBossProgressTopColor, bigBossProgressBottomColor);
                    eventProgressSliderHandleImage.color = bigBossHandleColor;
                    break;
                case EventType.Invasion:
                    eventProgressSliderGradient.SetColors(invasionProgressTopColor, invasionProgressBottomColor);
                    eventProgressSliderHandleImage.color = invasionHandleColor;
                    break;
            }

            RefreshContent();
        }

        /// <summary>
        /// Negative values, including the -1 used for unknown, are shown as "--", e.g. 42 gives
        /// "42" and -1 gives "--".
        /// </summary>
        public string NumberToString(long number)
        {
            return number > -1 ? number.ToString() : "--";
        }

        /// <summary>
        /// Redraws the labels and progress bar from the cached values and is called after every
        /// change to them. Nothing numeric is drawn until EventInfoSettings is set.
        /// </summary>
        private void RefreshContent()
        {
            Localization.Localizer.LocalizeAndShow(resultLastBattleDescText, "event_result_last_desc_loc_key");
            Localization.Localizer.LocalizeAndShow(resultDescText, "event_result_desc_loc_key");
            Localization.Localizer.LocalizeAndShow(eventProgressDescText, "event_progress_desc_loc_key");

            if (EventInfoSettings != null)
            {
                totalProgress = EventInfoSettings.EventStartingHealth;
                eventExpirationDate = EventInfoSettings.ExpirationDateUTC;

                // StartLoading saves the score held when the battle began, so the difference is
                // the last battle's score. For example, 1500 now and 1200 saved gives 300.
                long lastBattleResult = currentResult - EventsController.Instance.PlayerResultInLastStartedEvent;

                // A zero difference, or one larger than 9,999,999 in either direction, is treated
                // as invalid and shown as "--".
                if (Mathf.Abs((float)lastBattleResult) > 9999999f || lastBattleResult == 0)
                {
                    Debug.LogWarningF("EventInfoBlock: lastBattleResult wrong == {0}. Reset to -1", lastBattleResult);
                    lastBattleResult = -1;
                }

                if (resultLastBattleCountText != null)
                {
                    resultLastBattleCountText.text = NumberToString(lastBattleResult);
                }

                // Analytics are sent only on the event PvP reward screen, once a real score is
                // known. A negative battle result is reported as 0.
                if (currentResult > -1 && StateManager.CurrentState == StateManager.State.BattleRewardEventPvP &&
                    !isBattleEndAnalyticsAlreadySent)
                {
                    isBattleEndAnalyticsAlreadySent = true;
                    GameAnalyticsTracker.EndEventBattle(eventId, BattleRewardScreen.IsLastBattleWin, Math.Max(0, (int)lastBattleResult));
                }

                if (resultCountText)
                {
                    resultCountText.text = NumberToString(currentResult);
                }
                // The bar fills with the remaining health over the starting health. Unknown
                // progress (-1) is clamped to 0, which gives an empty bar.
                eventProgress.normalizedValue = Mathf.Max(0, (float)currentProgress) / totalProgress;
                eventProgressCountText.text = string.Format("{0}/{1}", NumberToString(currentProgress),
                    totalProgress);
            }
        }

        /// <summary>
        /// Runs the local requirement check first. Only if it yields zero does the method drop any
        /// open PvP connection and ask the server to enter the arena for the event type. Any other
        /// type throws.
        /// </summary>
        public void StartEventBattle()
        {
            if (EventInfoSettings == null)
            {
                return;
            }

            EventNotAvailable.ReasonType conditionResult = CheckEventConditions(EventInfoSettings);
            if (conditionResult != 0)
            {
                ((IEventStarter) this).NotAvailable(EventInfoSettings.EventId, conditionResult);
                return;
            }

            if (ClientPvP.Instance.IsConnected)
            {
                ClientPvP.Instance.Disconnect(true, true);
            }

            switch (EventInfoSettings.Type)
            {
                case EventType.BigBoss:
                    ClientProgress.Instance.EnterInBigBossArena(EventInfoSettings.EventId);
                    break;
                case EventType.Invasion:
                    ClientProgress.Instance.EnterInInvasionArena(EventInfoSettings.EventId);
                    break;
                default:
                    throw new NotImplementedException();
            }

            // Arms the watchdog in Update and locks the reward slots until the server answers.
            isServerAnswer = false;
            serverAnswerTimer = 0f;
            
            EventStateChanged(false);
        }

        /// <summary>
        /// A null info clears every value to unknown and closes the buy window. Info for another
        /// event id counts as a server answer but returns before the redraw. Info for an event that
        /// is no longer actual force-closes the panel.
        /// </summary>
        protected override void UpdateEventProgress(EventActualInfo actualEventInfo)
        {
            base.UpdateEventProgress(actualEventInfo);
            IsAfterBattle = false;
            if (actualEventInfo != null)
            {
                isServerAnswer = true;

                if (eventId != actualEventInfo.EventId)
                {
                    return;
                }
                if (!actualEventInfo.IsActual)
                {
                    ForcedCloseWindow(true);
                    return;
                }

                EventsController.Instance.EnemyHealth = actualEventInfo.Health;

                // Negative health is stored as 0 so the bar never goes below empty.
                currentProgress = actualEventInfo.Health > 0 ? actualEventInfo.Health : 0;
                currentResult = Math.Max(0, actualEventInfo.Scores);
                attempsRecoveryDate = actualEventInfo.AttemptRecoveryDate;
                attemptsCount = actualEventInfo.EventAttempts;
                isActualized = true;

                EventStateChanged(true);

                if (attemptBuyWindow != null)
                {
                    attemptBuyWindow.RefreshEventValues(attemptsCount, attempsRecoveryDate);
                }
            }
            else
            {
                currentProgress = -1;
                currentResult = -1;
                attempsRecoveryDate = DateTime.MinValue;

                if (attemptBuyWindow != null)
                {
                    attemptBuyWindow.Close();
                    attemptBuyWindow = null;
                }
            }

            RefreshContent();
        }

        /// <summary>
        /// Registers a BattleStarter for the Battle state, then waits until
        /// ReceivedConnectionStatus has fired before switching to the loading state.
        /// </summary>
        void IPvP.StartFight(Local.PlayerProgress enemyProgress, long eventProgress)
        {
            isServerAnswer = true;
            StateManager.Subscribe(new BattleStarter(BattleController.Mode.Event, EventInfoSettings),
                StateManager.State.Battle);
            Coroutiner.InvokeAfter(() => isConnectionStatusReceived,
                () => { StartLoading(enemyProgress, eventProgress); });
            GameOnlinePvP.StartFightTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Hands the battle data to EventsController. The saved current result is what
        /// RefreshContent later subtracts to get the last battle's score.
        /// </summary>
        private void StartLoading(Local.PlayerProgress enemyProgress, long eventProgress)
        {
            StateManager.SetState(StateManager.State.LoadingEventPVP, false);

            EventsController.Instance.EnemyHealth = eventProgress;
            EventsController.Instance.LastStartedEventInfo = EventInfoSettings;
            EventsController.Instance.PlayerResultInLastStartedEvent = currentResult;
            EventsController.Instance.EnemyProgress = enemyProgress;
        }

        /// <summary>
        /// Waits until the session is an online PvP game. It builds the battle only if the game has
        /// not started yet, then tells the PvP client once loading has finished.
        /// </summary>
        void IPvP.CreateBattle(Local.PlayerProgress enemyProgress, int fieldSeed, bool allowOnlyMatch3)
        {
            isServerAnswer = true;
            Coroutiner.InvokeAfter(
                () => Session.Instance is GameOnlinePvP,
                () =>
                {
                    var game = Session.Instance as GameOnlinePvP;
                    if (game != null && !game.IsBattleStarted)
                    {
                        game.CreateEnemy(enemyProgress);
                        Match3.Game.Interface.Get<IBattleController>().ApproveOnlineBattleStartRequest();
                        game.OnStartPvP(fieldSeed, allowOnlyMatch3);
                        Coroutiner.InvokeAfter(
                            () => StateManager.CurrentState != StateManager.State.Loading,
                            () =>
                            {
                                ClientPvP.Instance.GameScreenLoaded();
                            });
                    }
                });
        }

        /// <summary>
        /// Rebuilds a battle already in progress from the server's game and turn state. The time
        /// spent waiting for the session is added to the turn timer.
        /// </summary>
        void IPvP.CreateBattle(Protocol.PvP.GameState gameState, Protocol.PvP.TurnState turnState)
        {
            isServerAnswer = true;
            var sw = Stopwatch.StartNew();
            Coroutiner.InvokeAfter(
                () => Session.Instance is GameOnlinePvP,
                () =>
                {
                    var game = Session.Instance as GameOnlinePvP;
                    if (game != null && !game.IsBattleStarted)
                    {
                        game.CreateEnemy(GameOnline.LastEnemy);
                        Match3.Game.Interface.Get<IBattleController>().ApproveOnlineBattleStartRequest();
                        game.OnStartPvP(gameState.Field);
                        game.Synchronize(gameState);

                        // Each full turn duration that has passed hands the turn to the other side
                        // and clears the moved flag. For example, with a 30 s duration, 25 s on
                        // the timer and 10 s waited, the total is 35 s: the turn flips and 5 s
                        // remain.
                        var timer = (float)sw.Elapsed.TotalSeconds + turnState.Timer;
                        var youTurn = turnState.YouTurn;
                        var alreadyMoved = turnState.AlreadyMoved;
                        while (timer > GameTimerSettings.Instance.Duration)
                        {
                            timer -= GameTimerSettings.Instance.Duration;
                            youTurn = !youTurn;
                            alreadyMoved = false;
                        }

                        game.SynchronizeTurnState(youTurn, timer, alreadyMoved);

                        Coroutiner.InvokeAfter(
                            () => StateManager.CurrentState != StateManager.State.Loading,
                            () =>
                            {
                                ClientPvP.Instance.GameScreenLoaded();
                            });
                    }
                });
        }

        void IPvP.ReceivedConnectionStatus()
        {
            isServerAnswer = true;
            isConnectionStatusReceived = true;
        }

        /// <summary>
        /// Also reached from Update when the watchdog expires.
        /// </summary>
        void IPvP.InternalError()
        {
            isServerAnswer = true;
            ForcedCloseWindow(false);
        }
        
        /// <summary>
        /// If a bought attempt is still unconfirmed, the method only asks EventsController to
        /// verify it. Otherwise it locks the attempts row, opens the buy window and requests fresh
        /// progress. The flag set here makes AttemptsUpdated start the battle again.
        /// </summary>
        void IEventStarter.NotEnoughAttempts()
        {
            isServerAnswer = true;
            if (EventInfoSettings == null)
            {
                return;
            }

            if (PlayerProgress.Instance.IsExistsNotConfirmedAttempt())
            {
                EventsController.Instance.EventAttemptBoughtVerified();
                return;
            }

            isActualized = false;
            isLastTimeNotEnoughAttempts = true;
            ShowAttemptsBuyingWindow();
            ClientProgress.Instance.RequestProgressForEvent(EventInfoSettings.EventId);
        }

        /// <summary>
        /// Ignores reports for any event other than the one shown. It shows the not-available
        /// dialog and requests fresh progress, which locks the attempts row until that progress
        /// arrives.
        /// </summary>
        void IEventStarter.NotAvailable(int eventId, Protocol.Matchmaking.EventNotAvailable.ReasonType reason)
        {
            isServerAnswer = true;
            
            if (EventInfoSettings == null || EventInfoSettings.EventId != eventId)
            {
                return;
            }

            var dialog = Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>
                .Instance.eventNotAvailableDialog);

            isActualized = false;
            dialog.SetUp(EventInfoSettings, reason);
            ClientProgress.Instance.RequestProgressForEvent(EventInfoSettings.EventId);
        }
        
        /// <summary>
        /// New attempt data from the server updates and closes any open buy window. If the last
        /// start failed for lack of attempts, NeedStartBattle is raised once.
        /// </summary>
        void IEventStarter.AttemptsUpdated(int attemptsCount, DateTime timer)
        {
            isServerAnswer = true;
            this.attemptsCount = attemptsCount;
            attempsRecoveryDate = timer;
            
            if (attemptBuyWindow != null)
            {
                attemptBuyWindow.RefreshEventValues(attemptsCount, timer);
                attemptBuyWindow.Close();
                attemptBuyWindow = null;
            }
            
            if (isLastTimeNotEnoughAttempts)
            {
                isLastTimeNotEnoughAttempts = false;
                NeedStartBattle();
            }
        }

        /// <summary>
        /// Registering as IEventStarter only while enabled means attempt and availability callbacks
        /// reach only an active panel.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            Match3.Game.Interface.Register<IEventStarter>(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Match3.Game.Interface.Unregister<IEventStarter>(this);
        }
        
        private void SetEmptyAttemptsInfo()
        {
            attemptsTimerText.text = "--:--";
            eventTimerText.text = "--:--:--:--";
            attemptsNumberText.text = string.Empty;
        }

        /// <summary>
        /// Blanks the attempts texts and disables the buy button.
        /// </summary>
        private void SetAttemptsGroupToBlockedState()
        {
            SetEmptyAttemptsInfo();
            DisableUI.SetEnabled(buttonBuyAdditionalTries.gameObject, false);
        }
        
        /// <summary>
        /// When the base timer update returns true, the attempts texts are blanked and true is
        /// passed on. During a battle the attempts row is left unchanged.
        /// </summary>
        protected override bool UpdateEventTimer(TimeSpan timeToFinish)
        {
            if (base.UpdateEventTimer(timeToFinish))
            {
                SetEmptyAttemptsInfo();
                return true;
            }

            if (IsBattleStarted)
            {
                return false;
            }
            
            if(!isActualized || !PlayerProgress.Instance.CanPlayerBuyAttemptForEvent())
            {
                SetAttemptsGroupToBlockedState();
            }
            else
            {
                // While attempts are recovering, the remaining time is shown as minutes and
                // seconds (90 s gives "01:30"), the buy button is enabled and the count shows 0.
                // Only the minutes part of the TimeSpan is used, so whole hours are not shown.
                var ts = attempsRecoveryDate - GameCore.CurrentTimeUtc;
                if (!IsAfterBattle && ts.TotalSeconds > 0 && !PlayerProgress.Instance.IsExistsNotConfirmedAttempt())
                {
                    attemptsTimerText.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
                    if (!buttonBuyAdditionalTries.interactable)
                    {
                        DisableUI.SetEnabled(buttonBuyAdditionalTries.gameObject, true);
                    }
                    attemptsNumberText.text = "0";
                }
                else
                {
                    // With no recovery pending, the timer is blanked, the button disabled and any
                    // buy window closed. A count below 1 is shown as 1.
                    attemptsTimerText.text = "--:--";
                    if (buttonBuyAdditionalTries.interactable)
                    {
                        DisableUI.SetEnabled(buttonBuyAdditionalTries.gameObject, false);
                    }
                    attemptsNumberText.text = (attemptsCount < 1 ? 1 : attemptsCount).ToString();
                    CloseAttemptsBuyingWindow();
                }
            }
            return false;
        }

        /// <summary>
        /// Watchdog for requests sent by StartEventBattle. It counts frame time only while an
        /// answer is pending.
        /// </summary>
        private void Update()
        {
            if (!isServerAnswer)
            {
                serverAnswerTimer += Time.deltaTime;
                if (serverAnswerTimer >= SERVER_ANSWER_WAITING_TIME)
                {
                    ((IPvP) this).InternalError();
                    isServerAnswer = true;
                }
            }
        }

        /// <summary>
        /// Locks or unlocks every reward slot, including inactive ones, and the info button.
        /// </summary>
        private void OnEventStateChanged(bool canStartBattle)
        {
            var slotsContainer = rewardsContainer.GetComponentsInChildren<RewardSlotShower>(true);
            foreach (var slot in slotsContainer)
            {
                slot.IsInteractable = canStartBattle;
            }
            if (infoButton != null)
            {
                DisableUI.SetEnabled(infoButton.gameObject, canStartBattle);
            }
        }
        
        /// <summary>
        /// Closes the window only when no purchase is being processed.
        /// </summary>
        private void CloseAttemptsBuyingWindow()
        {
            if (CanClose && attemptBuyWindow != null)
            {
                attemptBuyWindow.Close();
            }
        }
        
        /// <summary>
        /// Creates a new buy window each time it is called. Its Closed event is where the purchase
        /// result is checked.
        /// </summary>
        private void ShowAttemptsBuyingWindow()
        {
            attemptBuyWindow = Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>
                .Instance.buyEventAttempsWindow);
            attemptBuyWindow.Closed += OnBuyAdditionalAttempt;
            attemptBuyWindow.RefreshEventValues(attemptsCount, attempsRecoveryDate);
            attemptBuyWindow.Show();
        }

        /// <summary>
        /// Runs when the buy window closes. Success is judged only by whether the attempt count
        /// cached at that moment is above zero. An event id of zero or less is ignored.
        /// </summary>
        private void OnBuyAdditionalAttempt()
        {
            if (eventId <= 0)
            {
                return;
            }
            
            CanClose = false;
            bool isQuantityMore = attemptsCount > 0;
            if (isQuantityMore)
            {
                OnSucceeded();
            }
            else
            {
                OnFailed();
            }
        }
        
        private void OnFailed()
        {
            Debug.Log("[EventBlocker](OnFailed): Add attempt is failed.");
            CanClose = true;
        }

        /// <summary>
        /// Writes the new attempt count into EventsController's cache and sets BuySuccessful for
        /// readers outside this class.
        /// </summary>
        private void OnSucceeded()
        {
            Debug.Log("[EventBlocker](OnSucceeded): Add attempt is succeeded.");

            EventsController.Instance.UpdateEventAttemptsInCache(eventId, attemptsCount);
            CanClose = true;
            BuySuccessful = true;
        }
        
        /// <summary>
        /// Combines flags for every requirement the squad fails, starting from the InternalError
        /// value. The caller compares the combined value with zero. A null requirement is skipped.
        /// </summary>
        private EventNotAvailable.ReasonType CheckEventConditions(EventSettings eventSettings)
        {
            var reasonFlags = EventNotAvailable.ReasonType.InternalError;

            // Each required hero id must match a non-null hero in the squad. The first missing
            // hero sets the flag and ends the search.
            if (eventSettings.RequireHeroes != null)
            {
                foreach (var reqHeroId in eventSettings.RequireHeroes)
                {
                    bool find = false;
                    foreach (var hero in PlayerProgress.Instance.Squad.Heroes)
                    {
                        if (hero != null)
                        {
                            if (hero.Settings.Id == reqHeroId)
                            {
                                find = true;
                                break;
                            }
                        }
                    }
                    if (!find)
                    {
                        reasonFlags |= EventNotAvailable.ReasonType.Heroes;
                        break;
                    }
                }
            }

            if (eventSettings.RequireRank != null)
            {
                if (PlayerProgress.Instance.Rank < eventSettings.RequireRank.Min ||
                    PlayerProgress.Instance.Rank > eventSettings.RequireRank.Max)
                {
                    reasonFlags |= EventNotAvailable.ReasonType.Rank;
                }
            }

            // Every non-null hero's level must lie within the range, bounds included.
            if (eventSettings.RequireLevels != null)
            {
                foreach (var hero in PlayerProgress.Instance.Squad.Heroes)
                {
                    if (hero != null)
                    {
                        if (hero.CurrentLevel < eventSettings.RequireLevels.Min ||
                            hero.CurrentLevel > eventSettings.RequireLevels.Max)
                        {
                            reasonFlags |= EventNotAvailable.ReasonType.Levels;
                            break;
                        }
                    }
                }
            }

            // Checks the sum of all non-null heroes' levels against the range. For example, levels
            // 10, 12 and 8 give 30.
            if (eventSettings.RequireLevelsSum != null)
            {
                int sum = 0;
                foreach (var hero in PlayerProgress.Instance.Squad.Heroes)
                {
                    if (hero != null)
                    {
                        sum += hero.CurrentLevel;
                    }
                }

                if (sum < eventSettings.RequireLevelsSum.Min ||
                    sum > eventSettings.RequireLevelsSum.Max)
                {
                    reasonFlags |= EventNotAvailable.ReasonType.HeroesLevelSum;
                }
            }

            // This loop does not stop at the first hero outside the rarity range, so the flag may
            // be set more than once, with the same result.
            if (eventSettings.RequireRarity != null)
            {
                foreach (var hero in PlayerProgress.Instance.Squad.Heroes)
                {
                    if (hero != null)
                    {
                        if (hero.Settings.Rarity < eventSettings.RequireRarity.Min ||
                            hero.Settings.Rarity > eventSettings.RequireRarity.Max)
                        {
                            reasonFlags |= EventNotAvailable.ReasonType.Rarity;
                        }
                    }
                }
            }

            return reasonFlags;
        }
    }
}
