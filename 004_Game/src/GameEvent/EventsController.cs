/*
 * A persistent singleton that caches server-reported progress and ratings for timed game events,
 * turns event notification settings into hub buttons and one-at-a-time reminder windows, and
 * grants the rewards of finished events when the player is back in the Hub. Server-facing callers
 * feed it through ActualizeEvent, NoActualEvents, NoActualProgressForEvent, UpdateEventRating and
 * TryToShowEventRewardReceivingWindow, while UI code reads the caches and listens to its events.
 * Reminders pass a three-frame delay, the InnerChecker gates and a queue that
 * ShowNextNotificationWindow drains one window at a time, each window's Cancel chaining to the
 * next. The isReminderWindowShowing and isShowingFinishedEventWindow flags keep the reminder flow
 * and the finished-event flow from opening windows over each other. Shown reminders are recorded
 * in PlayerPrefs with an expiry, and Awake prunes expired records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Game;
using Game.Common;
using Game.Settings;
using HAPClient;
using HAPClient.Progress;
using Local;
using Localization;
using Protocol.Common;
using UI;
using UI.CurrencyStore;
using UI.DialogWindows;
using UnityEngine;
using EventStatus = Protocol.Common.EventReward.StatusType;
using Settings = Game.Settings;
using Reward = Local.Reward;

namespace GameEvent
{
    public class EventsController : MonoBehaviour, StateManager.ISubscriber
    {
        /// <summary>
        /// Counts created instances so that Instance creates the GameObject at most once; after it
        /// is destroyed, Instance returns null instead of making a new one.
        /// </summary>
        private static int instancesCount;

        /// <summary>
        /// The notification whose window is currently on screen; the parameterless ShowEventWindow
        /// reads it when that window is confirmed.
        /// </summary>
        private Settings.NotificationSettings lastEventNotification;
        /// <summary>
        /// Finished events waiting for ShowFinishedEventWindow, keyed by event id; only the first
        /// report for an id is stored until it is processed.
        /// </summary>
        private readonly Dictionary<int, FinishedEventInfo> finishedEventsRewards = new Dictionary<int, FinishedEventInfo>();
        /// <summary>
        /// Reminders waiting to be shown, in the order InnerChecker accepted them.
        /// </summary>
        private readonly Queue<Settings.NotificationSettings> notificsToShow = new Queue<Settings.NotificationSettings>();
        /// <summary>
        /// Progress cache keyed by event id; a null value marks an event whose progress was cleared
        /// or ended, and GetEventActualInfo then asks the server again.
        /// </summary>
        private readonly Dictionary<int, EventActualInfo> actualEvents = new Dictionary<int, EventActualInfo>();
        private readonly Dictionary<int, RatingInfo> eventsRating = new Dictionary<int, RatingInfo>();
        /// <summary>
        /// Created on first use and kept for later finished events, so the same shower shows every
        /// reward batch.
        /// </summary>
        private EventRewardWindowShower eventShower;
        /// <summary>
        /// True while ShowFinishedEventWindow is running; InnerChecker will queue reminders but not
        /// start showing them during that time.
        /// </summary>
        private bool isShowingFinishedEventWindow;
        /// <summary>
        /// Set once CheckBankNotification has run, after which ActualizeEvent no longer schedules
        /// the bank check.
        /// </summary>
        private bool isEventNotificationChecked;
        private bool isReminderWindowShowing;

        private IEnumerator activeCheckBankNotification;
        private NotificationsTexturesController texturesController = new NotificationsTexturesController();

        private bool previousRaycasterEnabledState = true;
        /// <summary>
        /// Ids consulted before queuing and when dequeuing reminders; ShowNextNotificationWindow
        /// adds the shown notification's Id, and ForceShowBankEventsReminders removes entries to
        /// allow a repeat.
        /// </summary>
        private HashSet<int> shownReminders = new HashSet<int>();

        [Settings.Ignore]
        private const string EVENT_SHOWED_PREF = "event_showed_";

        [Settings.Ignore]
        private const string EVENT_SHOWED_ARRAY_IDS_PREF = "event_showed_array_ids";

        /// <summary>
        /// Set by ShowEventWindow just before switching to the Event state for BigBoss, Invasion
        /// and PvP events.
        /// </summary>
        public static int LastSelectedEventId { get; private set; }

        public static Settings.EventType LastSelectedEventType { get; private set; }

        /// <summary>
        /// Event buttons and reminders stay hidden until the FirstPvP tutorial has been shown.
        /// </summary>
        public static bool CanShowEventsButtonsNow
        {
            get
            {
                return TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.FirstPvP);
            }
        }

        public bool IsReminderWindowShowing
        {
            get
            {
                return isReminderWindowShowing;
            }

            // Logs every change, which helps trace when the reminder chain starts and stops.
            set
            {
                isReminderWindowShowing = value;
                Debug.Log("isReminderWindowShowing: " + isReminderWindowShowing);
            }
        }

        public static EventsController Instance
        {
            get
            {
                // The comparison uses Unity's overloaded null check, so a destroyed instance
                // counts as null here; the instancesCount check then returns null rather than
                // recreating it.
                if (instance == null)
                {
                    if (instancesCount > 0)
                    {
                        return null;
                    }

                    // Lazily creates a dedicated GameObject and keeps it across scene loads, so
                    // the caches and queues survive state changes.
                    instance = new GameObject(typeof(EventsController).Name).AddComponent<EventsController>();
                    DontDestroyOnLoad(instance.gameObject);
                    instancesCount++;
                }

                return instance;
            }
        }

        /// <summary>
        /// Last started event info.
        /// </summary>
        /// <value>The last started event info.</value>
        public Settings.EventSettings LastStartedEventInfo { get; set; }

        public long PlayerResultInLastStartedEvent { get; set; }

        public long PlayerResultInLastPvpEvent { get; set; }

        public PlayerProgress EnemyProgress { get; set; }

        public long EnemyHealth { get; set; }

        public NotificationsTexturesController TexturesController
        {
            get
            {
                return texturesController;
            }
        }

        /// <summary>
        /// Non-bank reminders may appear only in the Hub, with no tutorial panel open and event
        /// buttons unlocked.
        /// </summary>
        private bool CanShowItInHub
        {
            get
            {
                return StateManager.CurrentState == StateManager.State.Hub && !TutorialPanel.IsShowed && CanShowEventsButtonsNow;
            }
        }

        /// <summary>
        /// Bank reminders may also be accepted on any of the three battle reward screens under the
        /// same tutorial conditions.
        /// </summary>
        private bool CanShowItInBattleRewardScreen
        {
            get
            {
                return (StateManager.CurrentState == StateManager.State.BattleReward ||
                        StateManager.CurrentState == StateManager.State.BattleRewardEventPvP ||
                        StateManager.CurrentState == StateManager.State.BattleRewardPvP) &&
                       !TutorialPanel.IsShowed && CanShowEventsButtonsNow;
            }
        }

        /// <summary>
        /// Stores the actual event info and tries to show the event reminder.
        /// </summary>
        public void ActualizeEvent(int eventId, int eventGroup, bool isFinished, long health, long scores, long attemptTimer, long ratingPlace, int attempts)
        {
            // Overwrites any cached entry for this id, including a null one.
            EventActualInfo eventActualInfo = new EventActualInfo(eventId, eventGroup, isFinished, health, scores, attemptTimer, ratingPlace, attempts);
            actualEvents[eventId] = eventActualInfo;
            // Raised before the reminder logic so listeners see fresh progress even when no
            // reminder follows.
            EventActualInfoUpdated(eventActualInfo);

            if (!isFinished)
            {
                // Takes the first notification setting that targets this event id.
                NotificationSettings notification = MultitonBehaviour<object, NotificationSettings>.AllInstances.FirstOrDefault(r => r.TargetEventId == eventId);
                if (notification != null)
                {
                    NotificationSettings bankEvent = GetFirstBankEvent();
                    // A bank offer with a lower Priority value than this event's notification gets
                    // a placeholder progress entry (group 0, place -1) and is requested first, so
                    // its three-frame delayed check runs and queues ahead of the event's reminder.
                    if (bankEvent != null && bankEvent.Priority < notification.Priority)
                    {
                        actualEvents[bankEvent.TargetEventId] = new EventActualInfo(bankEvent.TargetEventId, 0, false, 0, 0, 0, -1, 0);
                        TryToShowEventReminder(bankEvent);
                    }

                    TryToShowEventReminder(notification);
                }
                else
                {
                    Debug.LogWarningF("NotificationInfo for eventId {0} is NULL", eventId);
                }
            }

            // Until the first bank check has run, every call restarts the three-frame countdown,
            // so a burst of progress updates results in a single bank check.
            if (!isEventNotificationChecked)
            {
                if (activeCheckBankNotification != null)
                {
                    StopCoroutine(activeCheckBankNotification);
                    activeCheckBankNotification = null;
                }

                StartCoroutine(activeCheckBankNotification = CheckBankNotification());
            }
        }

        /// <summary>
        /// Only clears entries that already exist; unknown ids are not added. Listeners of
        /// EventActualInfoFailed are notified either way.
        /// </summary>
        public void NoActualProgressForEvent(int eventId)
        {
            if (actualEvents.ContainsKey(eventId))
            {
                actualEvents[eventId] = null;
            }

            if (EventActualInfoFailed != null)
            {
                EventActualInfoFailed(eventId);
            }
        }

        /// <summary>
        /// With no live events, the first qualifying bank offer still gets a placeholder entry and
        /// a reminder attempt.
        /// </summary>
        public void NoActualEvents()
        {
            NotificationSettings bankEvent = GetFirstBankEvent();
            if (bankEvent != null)
            {
                actualEvents[bankEvent.TargetEventId] = new EventActualInfo(bankEvent.TargetEventId, 0, false, 0, 0, 0, -1, 0);
                TryToShowEventReminder(bankEvent);
            }
        }

        /// <summary>
        /// First bank notification whose deal is active and still offers something the player lacks
        /// (see IsEventActualForPlayer) and which passes IsProductAvailable.
        /// </summary>
        public NotificationSettings GetFirstBankEvent()
        {
            return MultitonBehaviour<object, NotificationSettings>.AllInstances.FirstOrDefault(r => r.TargetEventType == Settings.EventType.Bank && IsEventActualForPlayer(r) && IsProductAvailable(r));
        }

        public NotificationSettings GetActualBossEvent()
        {
            // Passing false skips the cached-progress check, so a boss event qualifies from its
            // settings and tutorial state alone.
            return MultitonBehaviour<object, NotificationSettings>.AllInstances.FirstOrDefault(r => r.TargetEventType == Settings.EventType.BigBoss && IsEventActualForPlayer(r, false));
        }

        public NotificationSettings GetActualPvPEvent()
        {
            return MultitonBehaviour<object, NotificationSettings>.AllInstances.FirstOrDefault(r => r.TargetEventType == Settings.EventType.PvP && IsEventActualForPlayer(r, false));
        }

        /// <summary>
        /// Waits three end-of-frame points before looking up the bank offer, giving other
        /// initialisation in those frames time to finish.
        /// </summary>
        private IEnumerator CheckBankNotification()
        {
            for (int i = 0; i < 3; ++i)
            {
                yield return new WaitForEndOfFrame();
            }

            // Marked before the show attempt so later ActualizeEvent calls do not schedule the
            // check again.
            isEventNotificationChecked = true;
            var bankEventNotification = GetFirstBankEvent();
            if (bankEventNotification != null)
            {
                actualEvents[bankEventNotification.TargetEventId] = new EventActualInfo(bankEventNotification.TargetEventId, 0, false, 0, 0, 0, -1, 0);
                TryToShowEventReminder(bankEventNotification);
            }

            activeCheckBankNotification = null;
        }

        private void TryToShowEventReminder(NotificationSettings reminderInfo)
        {
            if (reminderInfo == null)
            {
                return;
            }

            // The three-frame delay means InnerChecker tests state and tutorial conditions as they
            // stand a few frames later, not at the moment of the call.
            StartCoroutine(ExecuteWithDelayInFrames(3, () => InnerChecker(reminderInfo)));
        }

        private void InnerChecker(NotificationSettings reminderInfo)
        {
            // A reminder needs ShowOnStart, a current event or deal for this player and, for the
            // special-cased notification, the availability window.
            if (!reminderInfo.ShowOnStart || !IsEventActualForPlayer(reminderInfo) || !IsProductAvailable(reminderInfo))
            {
                return;
            }

            var targetEventType = reminderInfo.TargetEventType;
            // Bank reminders pass in the Hub or on a battle reward screen; when queued on a reward
            // screen, ShowNextNotificationWindow leaves them in the queue until it is called again
            // in the Hub.
            if (targetEventType == Settings.EventType.Bank && !CanShowItInBattleRewardScreen && !CanShowItInHub)
            {
                return;
            }

            if (targetEventType != Settings.EventType.Bank && !CanShowItInHub)
            {
                return;
            }

            EventHubButtonInfo hubButtonInfo = new EventHubButtonInfo(reminderInfo.TargetEventId, reminderInfo.TargetEventType, reminderInfo.HubButtonLabelLocKey);
            // The hub button is announced even when the reminder itself was already shown, so the
            // button reappears without the window.
            NewGameEvent(hubButtonInfo);

            if (shownReminders.Contains(reminderInfo.TargetEventId))
            {
                return;
            }

            notificsToShow.Enqueue(reminderInfo);
            // Starts the chain only if nothing is on screen; otherwise the queued reminder waits
            // for the current window's Cancel to call ShowNextNotificationWindow.
            if (!IsReminderWindowShowing && !isShowingFinishedEventWindow)
            {
                IsReminderWindowShowing = true;
                ShowNextNotificationWindow();
            }
        }

        /// <summary>
        /// Removing the id from shownReminders lets each bank reminder pass InnerChecker again;
        /// ShowNextNotificationWindow still skips a notification whose Id is in this session's
        /// list.
        /// </summary>
        public void ForceShowBankEventsReminders()
        {
            List<NotificationSettings> bankEvents = MultitonBehaviour<object, NotificationSettings>.AllInstances.Where(n => n.TargetEventType == Settings.EventType.Bank).ToList();
            foreach (NotificationSettings bankReminder in bankEvents)
            {
                shownReminders.Remove(bankReminder.TargetEventId);
                TryToShowEventReminder(bankReminder);
            }
        }

        /// <summary>
        /// Each reminder still goes through the delay and all InnerChecker gates.
        /// </summary>
        public void ShowAllActualEventsReminders()
        {
            foreach (var reminderInfo in MultitonBehaviour<object, NotificationSettings>.AllInstances)
            {
                TryToShowEventReminder(reminderInfo);
            }
        }

        public void EventAttemptBoughtVerified()
        {
            // The InApp flag is tested first, so if both flags are set the purchase is reported as
            // in-app; the arena type is always BigBoss.
            if ((PlayerProgress.Instance.EventsAttemptsStatus & PlayerProgress.EventAttemptStatus.InApp) != 0)
            {
                ClientProgress.Instance.EventAttemptsBought(Protocol.Common.EventAttemptsBought.PurchaseMethodType.InAppPurchase, Protocol.ArenaType.BigBoss);
            }
            else if ((PlayerProgress.Instance.EventsAttemptsStatus & PlayerProgress.EventAttemptStatus.Ads) != 0)
            {
                ClientProgress.Instance.EventAttemptsBought(Protocol.Common.EventAttemptsBought.PurchaseMethodType.Ads, Protocol.ArenaType.BigBoss);
            }
        }

        private void DisableBackgroundRaycaster()
        {
        }

        private void RestoreBackgroundRaycaster()
        {
        }

        private void ShowNextNotificationWindow()
        {
            // Outside the Hub the chain stops, but the queue is kept, so the pending reminders
            // wait for a later call.
            if (StateManager.CurrentState != StateManager.State.Hub)
            {
                IsReminderWindowShowing = false;
                return;
            }

            lastEventNotification = null;

            // Discards queued reminders whose target id is already in shownReminders until one
            // remains or the queue is empty.
            while (lastEventNotification == null && notificsToShow.Count > 0)
            {
                lastEventNotification = notificsToShow.Dequeue();

                if (shownReminders.Contains(lastEventNotification.TargetEventId))
                {
                    lastEventNotification = null;
                }
            }

            // The notification's own Id keys the prefs and session records, while TargetEventId
            // selects the event, its expiry and its cached progress.
            int eventOku = lastEventNotification != null ? lastEventNotification.Id : -1;
            int eventId = lastEventNotification != null ? lastEventNotification.TargetEventId : -1;

            bool showByState = AlreadyShowedThisSession(eventOku);

            // On a state switch, an empty queue or a reminder already shown this session, the
            // showing flag is cleared and any remaining queued reminders wait for the next call.
            if (StateManager.IsSwitching || lastEventNotification == null || showByState)
            {
                RestoreBackgroundRaycaster();
                IsReminderWindowShowing = false;
                if (showByState)
                {
                    shownReminders.Add(eventOku);
                    Debug.Log("Skipping event OKU " + eventOku + " (already shown)");
                }

                return;
            }

            // Stores the expiry with its sign (negative for bank deals) so DeleteOldEvents can
            // tell battle events from bank deals when pruning.
            PlayerPrefsX.SetLong(EVENT_SHOWED_PREF + eventOku, GetEventExpDate(lastEventNotification.TargetEventType, eventId));
            Debug.Log("Saved to settings: event OKU " + eventOku + ", target: " + eventId + " , exp time:" + GetEventExpDate(lastEventNotification.TargetEventType, eventId));
            AddToShownThisSession(eventOku);


            // Close every window before showing event window
            Stack<BaseWindow> windows = new Stack<BaseWindow>(BaseWindow.AllWindows);
            // Iterates over a stack copy of AllWindows, so windows are closed in reverse order of
            // that list without enumerating it directly while they close.
            foreach (BaseWindow window in windows)
            {
                // Other event notification screens are left open.
                if (window != null && window as EventNotificationScreen == null)
                {
                    window.Close();
                }
            }

            shownReminders.Add(eventOku);

            EventActualInfo actualInfo = null;
            // A missing or cleared cache entry falls back to group 0 for the window.
            actualEvents.TryGetValue(eventId, out actualInfo);

            EventNotificationScreen notificationWindow = Instantiate(WindowPrefabs.Instance.eventNotificationWindow);

            notificationWindow.ShowNotification(lastEventNotification, false, texturesController, actualInfo != null ? actualInfo.Group : 0);
            // Dismissing the window shows the next queued reminder, which is how the queue is
            // drained one window at a time.
            notificationWindow.Cancel += ShowNextNotificationWindow;
            // Confirming clears the showing flag and opens the event; the rest of the queue waits
            // for the next trigger.
            notificationWindow.Confirm += ShowEventWindow;
        }

        /// <summary>
        /// Returns seconds from GetEventExpDate's time values: positive for a battle event's
        /// ExpirationDateUTC, negated for a bank deal's expiry, and 0 when no matching settings
        /// exist.
        /// </summary>
        private static long GetEventExpDate(Settings.EventType targetEventType, int id)
        {
            if (targetEventType != Settings.EventType.Bank)
            {
                Settings.EventSettings battleEventInfo = MultitonBehaviour<object, Settings.EventSettings>.AllInstances.FirstOrDefault(item => item.EventId == id);
                if (battleEventInfo != null)
                {
                    return battleEventInfo.ExpirationDateUTC.TotalSeconds();
                }
            }
            else
            {
                Settings.BankItemSettings bankDeal = MultitonBehaviour<object, Settings.BankItemSettings>.AllInstances.FirstOrDefault(item => item.Id == id);
                if (bankDeal != null)
                {
                    return -bankDeal.DealExpirationUTCTime.TotalSeconds();
                }
            }

            return 0;
        }

        /// <summary>
        /// Appends the id to the persisted id array unless it is already present, then writes the
        /// whole array back.
        /// </summary>
        private static void AddIdToPrefsArray(int id)
        {
            int[] eventIdsArray = PlayerPrefsX.GetIntArray(EVENT_SHOWED_ARRAY_IDS_PREF);

            // Not performing "Add id to prefs array" if it is already added
            if (eventIdsArray.Contains(id))
            {
                return;
            }

            List<int> idsList = eventIdsArray.ToList();
            idsList.Add(id);
            Debug.Log("Event OKU " + id + " added to shown prefs array");

            PlayerPrefsX.SetIntArray(EVENT_SHOWED_ARRAY_IDS_PREF, idsList.ToArray());
        }

        /// <summary>
        /// True when a non-zero expiry, positive or negative, is stored for the id; a missing key
        /// reads as 0.
        /// </summary>
        private static bool AlreadyShowed(int id)
        {
            return Mathf.Abs(PlayerPrefsX.GetLong(EVENT_SHOWED_PREF + id) - 0) > 0;
        }

        private List<int> shownEvents;
        /// <summary>
        /// In-memory record of notification Ids shown since launch, created on first use;
        /// duplicates are ignored.
        /// </summary>
        private void AddToShownThisSession(int id)
        {
            if (shownEvents == null)
            {
                shownEvents = new List<int>();
            }

            if (shownEvents.Contains(id))
            {
                return;
            }

            string s = "Event OKU " + id + " added to temporary array";
            shownEvents.Add(id);
            Debug.Log(s);
        }

        /// <summary>
        /// Returns false before anything has been recorded.
        /// </summary>
        private bool AlreadyShowedThisSession(int id)
        {
            bool shown = false;

            if (shownEvents != null && shownEvents.Contains(id))
            {
                shown = true;
            }

            return shown;
        }

        #region Public methods

        /// <summary>
        /// Raised with a hub button whenever InnerChecker accepts a reminder; initialised with an
        /// empty handler so it can be invoked without a null check.
        /// </summary>
        public event Action<EventHubButtonInfo> NewGameEvent = (a) => { };

        public event Action<int> RemoveGameEvent = a => { };

        /// <summary>
        /// Builds the hub buttons from scratch on each call; it is empty until event buttons are
        /// unlocked.
        /// </summary>
        public IEnumerable<EventHubButtonInfo> GetAdditionalHubButtons()
        {
            LinkedList<EventHubButtonInfo> events = new LinkedList<EventHubButtonInfo>();

            if (CanShowEventsButtonsNow)
            {
                foreach (Settings.NotificationSettings gameEvent in MultitonBehaviour<object, Settings.NotificationSettings>.AllInstances)
                {
                    var eventInfo = MultitonBehaviour<object, Settings.EventSettings>.AllInstances.FirstOrDefault(item => item.EventId == gameEvent.TargetEventId);

                    // Bank notifications need no event settings; every other type, UniqueSku
                    // included, is skipped unless event settings with the target id exist.
                    bool hasEventInfo = gameEvent.TargetEventType == Settings.EventType.Bank || eventInfo != null;

                    if (hasEventInfo && IsEventActualForPlayer(gameEvent))
                    {
                        events.AddLast(new EventHubButtonInfo(gameEvent.TargetEventId, gameEvent.TargetEventType, gameEvent.HubButtonLabelLocKey));
                    }
                }
            }

            return events;
        }

        public void ShowEventWindow(Settings.EventType eventType, int eventId)
        {
            // A negative id stands for the coming-soon entry, which opens a dialog instead of an
            // event.
            if (eventId < 0)
            {
                Settings.GameEvents events = SingletonBehaviour<Settings.GameEvents>.Instance;

                if (events == null)
                {
                    return;
                }

                DateTime eventTime = events.ComingSoonEventDate;
                bool isSuccessConnection = ClientProgress.Instance.IsLastConnectionSuccess;
                bool isNowActive = DateTime.UtcNow > eventTime;

                // The date is shown only while the client is connected and the coming-soon date
                // lies ahead; otherwise the no-connection window appears.
                if (!isSuccessConnection || isNowActive)
                {
                    ConnectionLostInfoWindow window = Instantiate(WindowPrefabs.Instance.noConnectionWindowPrefab);
                    window.ShowNoConnection();
                }
                else
                {
                    var dialog = Instantiate(WindowPrefabs.Instance.textDialogPrefab);

                    string header = Localizer.Instance.Localize(events.LocKeyTitle);

                    // D2 pads to two digits, so day 5 and month 3 become 05 and 03; a four-digit
                    // year is unchanged.
                    string year = eventTime.Year.ToString("D2");
                    string month = eventTime.Month.ToString("D2");
                    string day = eventTime.Day.ToString("D2");

                    string text = string.Empty;
                    // If the localized text cannot be formatted with day, month and year, the date
                    // is appended after the plain text as day.month.year.
                    if (!Localizer.Instance.LocalizeAndFormat(events.LocKeyText, out text, day, month, year))
                        text = Localizer.Instance.Localize(events.LocKeyText) + string.Format("{0}.{1}.{2}", day, month, year);

                    dialog.Show(header, text, "OK");
                }

                return;
            }

            // Event types not listed here do nothing.
            switch (eventType)
            {
                case Settings.EventType.Bank:
                    // Bank reminders lead to the currency store rather than an event screen.
                    OpenStoreButton.ShowStore();
                    break;

                case Settings.EventType.BigBoss:
                    // The selected id and type are stored before the state switch.
                    LastSelectedEventId = eventId;
                    LastSelectedEventType = eventType;
                    StateManager.SetState(StateManager.State.Event);
                    break;

                case Settings.EventType.Invasion:
                    LastSelectedEventId = eventId;
                    LastSelectedEventType = eventType;
                    StateManager.SetState(StateManager.State.Event);
                    break;

                case Settings.EventType.UniqueSku:
                    // The first hero found in the notification's rewards is handed to the hero
                    // collection screen before switching to the Heroes state.
                    var hero = GetUniqueHeroFromEvent(eventId);
                    HeroCollectionScreen.UniqueHero = hero;
                    StateManager.SetState(StateManager.State.Heroes);
                    break;

                case Settings.EventType.PvP:
                    LastSelectedEventId = eventId;
                    LastSelectedEventType = eventType;
                    StateManager.SetState(StateManager.State.Event);
                    break;
            }
        }

        /// <summary>
        /// Walks groups, then rewards, then heroes in order and returns the first non-null hero, or
        /// null when none exists.
        /// </summary>
        private static HeroSettings GetUniqueHeroFromEvent(int eventId)
        {
            NotificationSettings notificationInfo = MultitonBehaviour<object, NotificationSettings>.AllInstances.FirstOrDefault(r =>
                r.TargetEventId == eventId);
            foreach (var group in notificationInfo.Groups)
            {
                foreach (var r in group.Rewards)
                {
                    HeroSettings[] heroes = r.Heroes;
                    foreach (var hero in heroes)
                    {
                        if (hero != null)
                        {
                            return hero;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns cached progress only when it exists, matches the id and is not outdated;
        /// otherwise it requests fresh progress and returns null, and the answer arrives through
        /// ActualizeEvent or NoActualProgressForEvent and their events.
        /// </summary>
        public EventActualInfo GetEventActualInfo(int eventId)
        {
            EventActualInfo eventInfo = null;
            if (!actualEvents.TryGetValue(eventId, out eventInfo) || eventInfo == null || eventInfo.EventId != eventId)
            {
                ClientProgress.Instance.RequestProgressForEvent(eventId);
                return null;
            }

            if (eventInfo.IsDataOutdated)
            {
                ClientProgress.Instance.RequestProgressForEvent(eventId);
                return null;
            }

            return eventInfo;
        }

        /// <summary>
        /// Does nothing when the event has no cached progress.
        /// </summary>
        public void UpdateEventAttemptsInCache(int eventId, int newAttempts)
        {
            EventActualInfo eventInfo = null;
            if (actualEvents.TryGetValue(eventId, out eventInfo) && eventInfo != null)
            {
                eventInfo.UpdateAttempts(newAttempts);
            }
        }

        public LinkedList<EventActualInfo> GetAllActualEvents()
        {
            LinkedList<EventActualInfo> result = new LinkedList<EventActualInfo>();

            // Null entries left by clearing or finished events are skipped.
            if (actualEvents != null)
                foreach (var actualInfoPair in actualEvents)
                {
                    if (actualInfoPair.Value != null)
                        result.AddLast(actualInfoPair.Value);
                }

            return result;
        }

        public event Action<EventActualInfo> EventActualInfoUpdated = (a) => { };

        public event Action<int> EventActualInfoFailed = a => { };

        /// <summary>
        /// Adds a null entry when the id is missing, so the next GetEventActualInfo call requests
        /// fresh data.
        /// </summary>
        public void ClearEventActualInfo(int eventId)
        {
            actualEvents[eventId] = null;
        }

        /// <summary>
        /// Unlike progress, a stale rating is still returned while a refresh is requested; null
        /// comes back only when nothing is cached for the id.
        /// </summary>
        public PlayerRatingInfo[] GetEventRating(int eventId)
        {
            RatingInfo eventRating = null;

            if (!eventsRating.TryGetValue(eventId, out eventRating) || eventRating == null || eventRating.EventId != eventId)
            {
                ClientProgress.Instance.RequestEventRating(eventId);
                return null;
            }

            if (!eventRating.IsActual)
            {
                ClientProgress.Instance.RequestEventRating(eventId);
            }

            return eventRating.Rating;
        }

        public void UpdateEventRating(int eventId, PlayerRatingInfo[] playersRating)
        {
            // The cache stores an empty array in place of null, while RatingsUpdated receives the
            // array exactly as passed in.
            eventsRating[eventId] = new RatingInfo
            {
                EventId = eventId,
                Rating = playersRating ?? new PlayerRatingInfo[0]
            };

            RatingsUpdated(playersRating);
        }

        public void ClearAllEventsRating()
        {
            eventsRating.Clear();
        }

        public void FailedUpdateEventRating()
        {
            RatingsUpdatingFailed();
        }

        public event Action<PlayerRatingInfo[]> RatingsUpdated = (a) => { };

        public event Action RatingsUpdatingFailed = () => { };

        #endregion


        /// <summary>
        /// Duplicate reports for an id already waiting are ignored, but the progress entry is
        /// cleared, the hub button removal is announced and the finished flow is attempted every
        /// time.
        /// </summary>
        public void TryToShowEventRewardReceivingWindow(int eventId, EventStatus status, long place, long scores, IEnumerable<Local.Reward> rewards)
        {
            if (!finishedEventsRewards.ContainsKey(eventId))
            {
                finishedEventsRewards[eventId] = new FinishedEventInfo(eventId, status, place, scores, rewards);
            }

            actualEvents[eventId] = null;
            EventEndDetected(eventId);

            StartCoroutine(ShowFinishedEventWindow());
        }

        /// <summary>
        /// Handler exceptions are logged as warnings so the caller's flow continues.
        /// </summary>
        public void EventEndDetected(int eventId)
        {
            if (RemoveGameEvent != null)
            {
                try
                {
                    RemoveGameEvent(eventId);
                }
                catch (Exception e)
                {
                    Debug.LogWarningF("Some error while RemoveGameEvent: {0}", e);
                }
            }
        }

        /// <summary>
        /// Scans from the last group backwards and returns the highest index whose inclusive grade
        /// range contains the player's grades; with ranges 0–9 and 5–20 and grade 7, the result is
        /// 1. Returns -1 when no range matches.
        /// </summary>
        public int GetEventGroupIndexForCurrentPlayer(Settings.EventSettings eventInfo)
        {
            var groups = eventInfo.Groups;
            int groupsCount = groups.Length;
            int grade = PlayerProgress.Instance.GradesCollected;

            for (int index = groupsCount - 1; index >= 0; --index)
            {
                if (groups[index].GradesCollectedCondition.Min <= grade &&
                    groups[index].GradesCollectedCondition.Max >= grade)
                {
                    return index;
                }
            }

            return -1; //ERROR CASE!
        }

        /// <summary>
        /// Waits until the end of the given number of frames, then runs the action if it is not
        /// null.
        /// </summary>
        private IEnumerator ExecuteWithDelayInFrames(int framesNumberToPass, Action act)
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

        /// <summary>
        /// Confirm handler of a reminder window: it ends the reminder chain and opens the event
        /// that window announced.
        /// </summary>
        private void ShowEventWindow()
        {
            RestoreBackgroundRaycaster();
            IsReminderWindowShowing = false;

            if (lastEventNotification != null)
            {
                ShowEventWindow(lastEventNotification.TargetEventType, lastEventNotification.TargetEventId);
            }
        }

        private bool IsEventActualForPlayer(NotificationSettings info, bool isNeedToCheckActual = true)
        {
            // PvP reminders stay hidden until the PvP tutorial has been shown.
            if (info.TargetEventType == Settings.EventType.PvP && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvP))
            {
                return false;
            }

            // Bank and UniqueSku reminders depend on a bank item with the target id that is actual
            // and not a periodic deal whose time is up.
            if (info.TargetEventType == Settings.EventType.Bank || info.TargetEventType == Settings.EventType.UniqueSku)
            {
                var bankItem =
                    MultitonBehaviour<object, BankItemSettings>.AllInstances.FirstOrDefault(
                        item => item.Id == info.TargetEventId && !item.DealPeriodicAndTimeIsUp && item.IsActual);

                if (bankItem == null)
                {
                    return false;
                }

                bool isPlayerMissingEventHero = false;

                // Looks for the first hero of the deal that is neither in the squad nor in the
                // collection.
                foreach (var eventHeroId in bankItem.HeroesConverted)
                {
                    var playerEventHero =
                        PlayerProgress.Instance.HeroesInSquadAndCollection.FirstOrDefault(
                            playerHero => playerHero.Settings.Id == eventHeroId);

                    var isHeroFound = playerEventHero != null;
                    if (!isHeroFound)
                    {
                        isPlayerMissingEventHero = true;
                        break;
                    }
                }

                bool isPlayerMissingEventItem = false;

                // Looks for the first item of the deal that is in no inventory slot.
                foreach (var eventItemId in bankItem.Items)
                {
                    var playerItem =
                        PlayerProgress.Instance.Inventory.Slots.FirstOrDefault(
                            playerSlot => playerSlot.Item != null && playerSlot.Item.Settings.Id == eventItemId);

                    var playerHasEventItem = playerItem != null;
                    if (!playerHasEventItem)
                    {
                        isPlayerMissingEventItem = true;
                        break;
                    }
                }

                // The deal counts only while the player lacks at least one of its heroes or items;
                // a deal listing neither heroes nor items returns false.
                return isPlayerMissingEventHero || isPlayerMissingEventItem;
            }

            // Other event types need cached progress that reports IsActual, unless the caller
            // passes false.
            if (isNeedToCheckActual)
            {
                EventActualInfo actualEventInfo = null;
                actualEvents.TryGetValue(info.TargetEventId, out actualEventInfo);
                if (actualEventInfo == null || !actualEventInfo.IsActual)
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsProductAvailable(NotificationSettings info)
        {
            bool isAvaliableForPlayer = true;

            // Only this notification Id is restricted; every other notification is available.
            if (info.Id == 210015)
            {
                DateTime playerStartedGameDateTime = PlayerProgress.Instance.FirstDateTime;
                TimeSpan checkingDaysSpan = new TimeSpan(5, 0, 0, 0);
                DateTime checkDate = playerStartedGameDateTime.Add(checkingDaysSpan);
                // Seconds left until five days after the player's first start; at four days after
                // the start the delta is positive and the offer is available, at six days it is
                // negative and it is not.
                double htlDateDelta = (checkDate - DateTime.UtcNow).TotalSeconds;
                if (htlDateDelta <= 0)
                {
                    isAvaliableForPlayer = false;
                }
                else
                {
                    isAvaliableForPlayer = isAvaliableForPlayer && true;
                }
            }

            return isAvaliableForPlayer;
        }

        #region State subscriber

        /// <summary>
        /// Shows finished event windows once the Hub state has started.
        /// </summary>
        void Elsarex.Framework.ISubscriber<StateChangeData, StateManager.State>.Event(StateChangeData eventData, StateManager.State eventId)
        {
            // Reacts only once a state has finished starting.
            if (eventData.Event != StateManager.StateEvent.StartCompleted)
            {
                return;
            }

            if (eventId == StateManager.State.Hub)
            {
                // Entering the Hub retries the finished-event windows that were deferred while the
                // player was elsewhere.
                StartCoroutine(ShowFinishedEventWindow());
            }
        }

        #endregion

        private IEnumerator ShowFinishedEventWindow()
        {
            // Does not start while a reminder is showing, another run is active or any window is
            // open; a later Hub start or reward report tries again.
            if (IsReminderWindowShowing || isShowingFinishedEventWindow || UI.BaseWindow.AllWindows.Count > 0)
            {
                yield break;
            }

            isShowingFinishedEventWindow = true;
            DisableBackgroundRaycaster();

            while (finishedEventsRewards.Keys.Any())
            {
                // Leaving the Hub stops the loop, and the entries not yet processed stay for the
                // next run.
                if (StateManager.IsSwitching || StateManager.CurrentState != StateManager.State.Hub)
                {
                    break;
                }

                var finishedEvent = finishedEventsRewards.FirstOrDefault();
                int eventId = finishedEvent.Key;
                FinishedEventInfo eventInfo = finishedEvent.Value;
                // Removed before processing, so an entry is never handled twice even if the
                // coroutine stops while waiting.
                finishedEventsRewards.Remove(eventId);

                // Rewards are granted only if the player's progress does not already record this
                // event as received.
                if (!PlayerProgress.Instance.IsRewardForEventReceived(eventId))
                {
                    var rewards = eventInfo.Rewards;
                    // Rewards are granted only when the event reports them as achieved and a
                    // reward list exists; otherwise a lose window is shown.
                    bool hasRewardsToTake = eventInfo.IsRewardAchived && rewards != null;
                    NotificationSettings reminderInfo =
                        MultitonBehaviour<object, NotificationSettings>.AllInstances.FirstOrDefault(
                            reminder => reminder.TargetEventId == eventId);

                    EventNotificationScreen reminderWindow = null;

                    if (hasRewardsToTake)
                    {
                        foreach (var reward in rewards)
                        {
                            PlayerProgress.Instance.TakeReward(reward);

                            try
                            {
                                // An analytics failure is logged and does not stop the remaining
                                // rewards from being granted.
                                GameAnalyticsTracker.ObtainGameRewardFromPlace(reward, GameAnalyticsTracker.ObtainPlace.Event, eventId);
                            }
                            catch
                            {
                                Debug.LogErrorF("Cannot track analytics for event rewards. eventId = {0}", eventId);
                            }
                        }
                    }

                    // Marks the event locally and on the server before any window is shown.
                    PlayerProgress.Instance.SetEventRewardReceived(eventId);
                    ClientProgress.Instance.EventRewardReceived(eventId);

                    Debug.LogWarningF("(1)Received rewards for event with id = {0}", eventId);

                    if (reminderInfo != null)
                    {
                        reminderWindow = Instantiate(WindowPrefabs.Instance.eventNotificationWindow);
                        if(hasRewardsToTake)
                            reminderWindow.ShowWinWindow(reminderInfo, eventInfo.Place, eventInfo.Scores, texturesController, rewards);
                        else
                            reminderWindow.ShowLoseWindow(reminderInfo, eventInfo.Status == Protocol.Common.EventReward.StatusType.RewardIsNotDeserved, eventInfo.Place, eventInfo.Scores, texturesController);
                    }

                    if (hasRewardsToTake)
                    {
                        BaseWindow rewardsInfoDialog = reminderWindow;

                        // Without notification settings for the event, a generic text dialog
                        // stands in as the window after whose closing the rewards are shown.
                        if (rewardsInfoDialog == null)
                        {
                            var defaultDialog = Instantiate(WindowPrefabs.Instance.textDialogPrefab);
                            defaultDialog.LocalizeAndShow("no answer", "delayed reward descr");
                            rewardsInfoDialog = defaultDialog;
                        }

                        bool allRewardsShown = false;
                        if (eventShower == null)
                        {
                            Debug.LogWarningF("(2)Event rewards shower instantiated!");
                            eventShower = Instantiate(WindowPrefabs.Instance.dummyEventShowerWindow);
                        }

                        eventShower.ShowRewardsOnClosing(rewardsInfoDialog, rewards, () => allRewardsShown = true);

                        // Polls every 0.2 seconds until the shower's callback reports that every
                        // reward has been shown, which keeps reward windows of several events from
                        // overlapping.
                        while (!allRewardsShown)
                        {
                            yield return new WaitForSeconds(0.2f);
                        }
                    }

                    Debug.LogWarningF("(6)Event rewards for event with id: {0} receiving finished!", eventId);
                    ClientProgress.Instance.Send(new Protocol.Common.EventRewardReceived(eventId));
                }

                // Announced for every entry, including events whose rewards had already been
                // received.
                EventEndDetected(eventId);
            }

            RestoreBackgroundRaycaster();
            isShowingFinishedEventWindow = false;
        }

        /// <summary>
        /// For each recorded Id, keeps the record while a positive expiry lies in the future, or
        /// while a negative (bank) record's deal is actual and not a periodic deal that has run
        /// out; everything else, including a missing key read as 0, is removed.
        /// </summary>
        private static void DeleteOldEvents()
        {
            int[] idsArray = PlayerPrefsX.GetIntArray(EVENT_SHOWED_ARRAY_IDS_PREF);
            if (idsArray.Length == 0)
            {
                return;
            }

            List<int> idsList = idsArray.ToList();

            foreach (int id in idsArray)
            {
                long eventExpDate = PlayerPrefsX.GetLong(EVENT_SHOWED_PREF + id);

                if (eventExpDate > 0 && eventExpDate > GameCore.CurrentTimeUtc.TotalSeconds())
                {
                    continue;
                }

                if (eventExpDate < 0)
                {
                    Settings.BankItemSettings bankDeal =
                        MultitonBehaviour<object, Settings.BankItemSettings>.AllInstances.FirstOrDefault(
                            it => {
                                // The pref key holds a notification Id, so the bank deal is found
                                // through that notification's target id.
                                Settings.NotificationSettings reminderInfo = MultitonBehaviour<object, Settings.NotificationSettings>.AllInstances.FirstOrDefault(notif => notif.Id == id);
                                return reminderInfo != null && it.Id == reminderInfo.TargetEventId;
                            }
                        );
                    if(bankDeal != null && bankDeal.IsActual && (!bankDeal.DealPeriodicAndTimeIsUp || !bankDeal.IsPeriodic))
                    {
                         continue;
                    }
                }
                #region Remove old event ids

                idsList.Remove(id);
                // The array is written back after each removal, so the stored list stays
                // consistent even if a later step fails.
                PlayerPrefsX.SetIntArray(EVENT_SHOWED_ARRAY_IDS_PREF, idsList.ToArray());
                PlayerPrefsX.DeleteLongKey(EVENT_SHOWED_PREF + id);
                Debug.Log("Old event id deleted from prefs: " + id + " (exp date: " + eventExpDate + " < " + GameCore.CurrentTimeUtc.TotalSeconds() + ")");

                #endregion
            }
        }

        #region Unity

        protected void Awake()
        {
            // Subscribing to every state is what lets the Hub StartCompleted event trigger the
            // finished-event windows.
            StateManager.Subscribe(this, StateManager.State.All);
            // Pruning runs once when the singleton is created.
            DeleteOldEvents();
        }

        protected void OnDestroy()
        {
            StateManager.UnSubscribe(this, StateManager.State.All);
        }

        #endregion

        private static EventsController instance = null;
    }
}
