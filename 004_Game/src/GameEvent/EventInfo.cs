/*
 * Drives a Unity panel for one game event: description, type-specific images, banner, countdown,
 * player rating and reward tiers for the player's group. Show looks up the event's settings by id,
 * fills each part, starts a once-per-second countdown coroutine and reads the rating and progress
 * the events controller already holds; later updates arrive through controller events subscribed
 * in Awake. Progress updates store the player's reward group in a static cache shared by every
 * instance, which GetEventGroup reads when a panel opens. When time runs out, progress fails or
 * the server kicks the player for an invalid event id, an end dialog is shown and the controller
 * is told the event ended.
 */
namespace GameEvent
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Game.Common;
    using Game.Settings;
    using HAPClient.Progress;
    using Localization;
    using Match3.Game;
    using Protocol.Matchmaking;
    using UI.DialogWindows;
    using UnityEngine;
    using UnityEngine.UI;
    using EventType = Game.Settings.EventType;

    public class EventInfo : MonoBehaviour
    {
        /// <summary>
        /// SetEventImages gives each entry the target sprite of the event's type; the array is
        /// iterated without a null check, so it must be assigned whenever a matching type is shown.
        /// </summary>
        [SerializeField]
        private Image[] targetImage;
        [SerializeField]
        private NotificationImageView imageView;
        [SerializeField]
        private Text eventDescription;

        [SerializeField]
        private Image bigImage;

        /// <summary>
        /// bigBossImages, invasionImages and pvpImages are picked by EventInfoSettings.Type; any
        /// other type leaves all images as they were.
        /// </summary>
        [SerializeField]
        private EventImages bigBossImages;

        [SerializeField]
        private EventImages invasionImages;

        [SerializeField]
        private EventImages pvpImages;

        [SerializeField]
        protected Button infoButton;

        [SerializeField]
        protected Transform rewardsContainer;
        
        [SerializeField]
        private RewardSlotShower rewardShowerPrefab;

        [SerializeField]
        protected Text eventTimerText;

        [SerializeField]
        protected Transform playerRatingRoot;

        [SerializeField]
        protected UI.RatingPlayerItem playerRatingBlockPrefab;

        /// <summary>
        /// Serializable so the sprite pairs can be filled in the inspector.
        /// </summary>
        [Serializable]
        public class EventImages
        {
            public Sprite bigSprite;
            public Sprite targetSprite;
        }

        /// <summary>
        /// Both events start with empty delegates, so they can be invoked without a null check even
        /// when nobody subscribed.
        /// </summary>
        public event Action NeedClose = () => { };
        public event Action<bool> RatingStateChanged = (bool isAvailable) => { };

        /// <summary>
        /// Set only when the event type matches one of the three image sets; it is passed as the
        /// icon of the player rating block.
        /// </summary>
        public Sprite TargetImageSprite { get; private set; }
        public EventSettings EventInfoSettings { get; protected set; }
        public Text EventDescriptionLabel
        {
            get { return eventDescription; }
        }

        /// <summary>
        /// This class only reads it, in ForcedCloseWindow, where a value above 0 selects the losing
        /// end text.
        /// </summary>
        protected long currentProgress = -1;
        /// <summary>
        /// -1 means no known reward group, and UpdateRewards then leaves the rewards container
        /// empty.
        /// </summary>
        protected int eventGroup = -1;
        protected int eventId = -1;
        private DateTime eventExpirationDate = DateTime.MinValue;
        protected PlayerRatingInfo localPlayerRatingInfo;
        /// <summary>
        /// Static, so it outlives any single panel and every instance sees the last group reported
        /// for an event id.
        /// </summary>
        protected static Dictionary<int, int> eventsGroupCache = new Dictionary<int, int>();

        private IEventStarter eventStarter;
        /// <summary>
        /// Kept so Show can stop a running countdown before starting a new one, leaving one timer
        /// per panel.
        /// </summary>
        private IEnumerator timerUpdateCoroutine = null;
        /// <summary>
        /// A non-null value tells Update to request the remote banner once.
        /// </summary>
        private string imageUrl = null;
        private bool isImageLoadingStarted;
        private UI.RatingPlayerItem playerRatingBlock = null;
        /// <summary>
        /// Non-null while an end dialog is open, which stops a second one being stacked on top.
        /// </summary>
        private TextDialog lastShowedEventEndWindow = null;

        public virtual void Show(EventType eventType, int newEventId)
        {
            if (eventTimerText != null)
            {
                // Placeholder shown until the first countdown tick writes real digits.
                eventTimerText.text = "--:--:--:--";
            }
            EventInfoSettings = EventSettings.AllInstances.FirstOrDefault(item => item.EventId == newEventId);
            if (EventInfoSettings == null)
            {
                Debug.LogError("Not found eventId = " + newEventId);
                // An unknown id opens the connection-lost window; closing it raises NeedClose.
                ForcedCloseWindow(false);
                return;
            }
            eventId = newEventId;
            Localizer.LocalizeAndShow(eventDescription, EventInfoSettings.DescriptionLocalizationKey);
            
            // Comes from the static cache, so it is -1 until some progress update has reported a
            // group for this event.
            eventGroup = GetEventGroup(eventId);
            
            SetEventImages();
            SetUpBanner();

            eventExpirationDate = EventInfoSettings.ExpirationDateUTC;
            if (timerUpdateCoroutine != null)
            {
                StopCoroutine(timerUpdateCoroutine);
            }
            // The assignment inside the call keeps the new enumerator so a later Show or time-up
            // can refer to it.
            StartCoroutine(timerUpdateCoroutine = UpdateEventTimerPeriodic());

            // These two calls fill the panel from what the controller holds now; fresher data
            // comes later through the subscribed events.
            UpdatePlayerRatingInfo(EventsController.Instance.GetEventRating(EventInfoSettings.EventId));
            UpdateEventProgress(EventsController.Instance.GetEventActualInfo(EventInfoSettings.EventId));

            // A second rating refresh after 4 seconds; this != null uses Unity's destroyed-object
            // check, and it is skipped while the game state is switching.
            Coroutiner.InvokeAfterDelay(4, () =>
            {
                if (this != null && !StateManager.IsSwitching)
                {
                    UpdatePlayerRatingInfo(EventsController.Instance.GetEventRating(EventInfoSettings.EventId));
                }
            });

            // Rebuilds the rewards again a moment later, only if the panel still exists.
            Coroutiner.InvokeAfterDelay(0.01f, () =>
            {
                if (this != null)
                    UpdateRewards();
            });
        }

        /// <summary>
        /// Returns the cached group for the id, or -1 when none is cached; a warning is logged in
        /// both cases.
        /// </summary>
        public static int GetEventGroup(int id)
        {
            int group = 0;

            if (!eventsGroupCache.TryGetValue(id, out group))
            {
                Debug.LogWarning("NOT HAS CACHE FOR EVENT " + id);
                group = -1;
            }
            else
            {
                Debug.LogWarning("HAS CACHE FOR EVENT " + id + " group = " + group);
            }

            return group;
        }

        /// <summary>
        /// Acts only on kicks outside mode-controlled arenas with reason EventIdIsNotValid: it
        /// returns to the hub, shows the end dialog if none is open and notifies the controller.
        /// Closing this dialog just clears the field and does not raise NeedClose.
        /// </summary>
        private void OnKickedFromArena(Protocol.Matchmaking.KickedFromArena.ReasonType reason, Protocol.ArenaType arenaType)
        {
            if (arenaType != Protocol.ArenaType.ModeControlled && reason == Protocol.Matchmaking.KickedFromArena.ReasonType.EventIdIsNotValid)
            {
                StateManager.SetState(StateManager.State.Hub, false);

                if (lastShowedEventEndWindow == null)
                {
                    lastShowedEventEndWindow = Instantiate(UI.WindowPrefabs.Instance.textDialogPrefab);
                    lastShowedEventEndWindow.Closed += () => lastShowedEventEndWindow = null;
                    lastShowedEventEndWindow.LocalizeAndShow("event_finished_title", "event_finished_descr");
                }

                EventEndDetected();
            }
        }

        /// <summary>
        /// Uses the locally bundled banner named by PrimaryImageName; when that is missing it shows
        /// the generic "event_image" banner and stores the window image URL for Update to fetch.
        /// </summary>
        private void SetUpBanner()
        {
            if (imageView == null)
                return;

            var key = EventInfoSettings.PrimaryImageName;
            var primaryImage = GameObjectsImagesUtils.LoadEventBanner(key);

            if (primaryImage != null)
            {
                imageView.ReplaceWaitingSprite(primaryImage);
                imageUrl = null;
            }
            else
            {
                imageUrl = EventInfoSettings.WindowImageUrl;
                // Reset so that each Show needing a remote banner triggers exactly one request.
                isImageLoadingStarted = false;
                imageView.ReplaceWaitingSprite(GameObjectsImagesUtils.LoadEventBanner("event_image"));
            }
        }

        private void Update()
        {
            // Runs every frame but requests at most once per stored URL, because the flag stays
            // set until SetUpBanner runs again.
            if (!isImageLoadingStarted && imageUrl != null && imageView != null)
            {
                imageView.RequestImageByUrl(imageUrl);
                isImageLoadingStarted = true;
            }
        }

        private void SetEventImages()
        {
            EventImages eventImages = null;
            switch (EventInfoSettings.Type)
            {
                case EventType.BigBoss:
                    eventImages = bigBossImages;
                    break;
                case EventType.Invasion:
                    eventImages = invasionImages;
                    break;
                case EventType.PvP:
                    eventImages = pvpImages;
                    break;
            }

            if (eventImages != null)
            {
                if (bigImage != null)
                {
                    bigImage.sprite = eventImages.bigSprite;
                }

                foreach (var image in targetImage)
                {
                    image.sprite = eventImages.targetSprite;
                }

                TargetImageSprite = eventImages.targetSprite;
            }
        }

        /// <summary>
        /// Guarded because Show may have failed to find the settings.
        /// </summary>
        protected void EventEndDetected()
        {
            if (EventInfoSettings != null)
            {
                EventsController.Instance.EventEndDetected(EventInfoSettings.EventId);
            }
        }

        /// <summary>
        /// false opens the connection-lost window; true opens the event-finished dialog and
        /// notifies the controller even if a dialog was already open.
        /// </summary>
        protected void ForcedCloseWindow(bool isEventFinished)
        {
            if (!isEventFinished)
            {
                var noConnectionWindow = Instantiate(UI.WindowPrefabs.Instance.noConnectionWindowPrefab);
                noConnectionWindow.ShowConnectionLostSorry(true);
                noConnectionWindow.Closed += () => NeedClose();
            }
            else
            {
                if (lastShowedEventEndWindow == null)
                {
                    lastShowedEventEndWindow = Instantiate(UI.WindowPrefabs.Instance.textDialogPrefab);
                    string subTitleKey = "event_finished_descr";
                    // Example: an event that needs the boss killed, with currentProgress 5, shows
                    // "event_descr_2_pve_2_end_lose" instead of the normal finished text.
                    if (EventInfoSettings.IsNeedKillBossForRewards && currentProgress > 0)
                    {
                        subTitleKey = "event_descr_2_pve_2_end_lose";
                    }
                    // Closing this dialog frees the guard field and then asks the owner to close
                    // the panel.
                    lastShowedEventEndWindow.Closed += () =>
                    {
                        lastShowedEventEndWindow = null;
                        NeedClose();
                    };
                    lastShowedEventEndWindow.LocalizeAndShow("event_finished_title", subTitleKey);
                }
                EventEndDetected();
            }
        }

        protected void InvokeRatingStateChanged(bool isAvailable)
        {
            RatingStateChanged(isAvailable);
        }

        protected void OnProgressConnectionChanged(bool isConnected)
        {
            // Reacts only to a disconnect when the last connection also failed, and not when a
            // connection-lost window is already on top.
            if (isConnected || ClientProgress.Instance.IsLastConnectionSuccess)
            {
                return;
            }
            if (UI.BaseWindow.TopWindow() is ConnectionLostInfoWindow)
            {
                return;
            }
            var noConnectionWindow = Instantiate(UI.WindowPrefabs.Instance.noConnectionWindowPrefab);
            // Closing the window asks for this event's progress again, which reaches the panel
            // through EventActualInfoUpdated or EventActualInfoFailed.
            noConnectionWindow.Closed += () =>
            {
                ClientProgress.Instance.RequestProgressForEvent(EventInfoSettings.EventId);
            };
            noConnectionWindow.ShowNoConnection();
        }

        /// <summary>
        /// Each subscription here is undone in OnDestroy; the controller instance is null-checked
        /// there because it may already be gone.
        /// </summary>
        protected virtual void Awake()
        {
            if (infoButton != null)
            {
                infoButton.onClick.AddListener(ShowInfoWindow);
            }

            ConstructPlayerRatingBlock();
            EventsController.Instance.RatingsUpdated += UpdatePlayerRatingInfo;
            EventsController.Instance.RatingsUpdatingFailed += RatingUpdatingFailed;
            EventsController.Instance.EventActualInfoUpdated += UpdateEventProgress;
            EventsController.Instance.EventActualInfoFailed += FailedEventProgress;
            HAPClient.Progress.HandlerKickedFromArena.OnKickedFromArena += OnKickedFromArena;
        }

        protected virtual void OnDestroy()
        {
            if (infoButton != null)
            {
                infoButton.onClick.RemoveListener(ShowInfoWindow);
            }
            HAPClient.Progress.HandlerKickedFromArena.OnKickedFromArena -= OnKickedFromArena;
            if (EventsController.Instance != null)
            {
                EventsController.Instance.RatingsUpdated -= UpdatePlayerRatingInfo;
                EventsController.Instance.RatingsUpdatingFailed -= RatingUpdatingFailed;
                EventsController.Instance.EventActualInfoUpdated -= UpdateEventProgress;
                EventsController.Instance.EventActualInfoFailed -= FailedEventProgress;
            }
        }

        protected virtual void ShowInfoWindow()
        {
            if (StateManager.IsSwitching)
            {
                return;
            }
            var textDialog = Instantiate(UI.WindowPrefabs.Instance.textDialogPrefab);
            // The key comes from the lowercased type name, so PvP gives
            // "information_descr_pvp_event".
            string subTitleKey = string.Format("information_descr_{0}_event", EventInfoSettings.Type.ToString().ToLower());
            textDialog.LocalizeAndShow("information_title", subTitleKey);
        }

        protected virtual void OnEnable()
        {
            // Only a subclass that implements IEventStarter is registered with the match-3
            // interface, and only while enabled.
            eventStarter = this as IEventStarter;
            if (eventStarter != null)
            {
                Match3.Game.Interface.Register(eventStarter);
            }
            ClientProgress.Instance.Subscribe(OnProgressConnectionChanged);
        }

        protected virtual void OnDisable()
        {
            if (eventStarter != null)
            {
                Match3.Game.Interface.Unregister(eventStarter);
            }
            ClientProgress.Instance.Unsubscribe(OnProgressConnectionChanged);
        }

        /// <summary>
        /// Rebuilds from scratch: one slot per non-empty reward of the current group, each labelled
        /// "&lt;description&gt; 1-&lt;MaxTurns&gt;". Example: a description localized as "Top" with
        /// MaxTurns 20 gives "Top 1-20".
        /// </summary>
        protected void UpdateRewards()
        {
            ClearRewardsContainer();

            if (eventGroup < 0)
            {
                return;
            }

            List<Local.Reward> rewardsLocal = new List<Local.Reward>();

            foreach (var r in EventInfoSettings.Groups[eventGroup].Rewards)
            {
                rewardsLocal.Add(new Local.Reward(r.Gold, r.Glory, r.MaxTurns, r.Diamond, r.Items, r.Heroes, r.TreasureChests));
            }

            int[] rewardTurns = new int[rewardsLocal.Count];

            // Copies MaxTurns per index; the loop direction does not change the result.
            for (int i = rewardsLocal.Count - 1; i >= 0; --i)
            {
                rewardTurns[i] = rewardsLocal[i].MaxTurns;
            }

            // Index i stays aligned with the settings' reward list and RewardsDescrLocKey,
            // including rewards skipped as empty.
            for (int i = 0; i < rewardsLocal.Count; ++i)
            {
                var r = rewardsLocal[i];

                if (r == null || r.IsEmpty)
                    continue;

                var item = AddRewardSlotToContainer();
                item.BuildForReward(r, false, false, true, true);

                // When a description key is missing, the slot stays built but gets no label.
                if (EventInfoSettings.Groups == null || EventInfoSettings.Groups[eventGroup] == null || EventInfoSettings.Groups[eventGroup].RewardsDescrLocKey == null || EventInfoSettings.Groups[eventGroup].RewardsDescrLocKey[i] == null)
                {
                    Debug.Log("Null with group:" + eventGroup + " and reward list " + i);
                    continue;
                }

                var localized = Localizer.Instance.Localize(EventInfoSettings.Groups[eventGroup].RewardsDescrLocKey[i]);

                var targetLabel = string.Format("{0} {1}-{2}", localized, 1, rewardTurns[i]);
                item.ShowTarget(false, true, targetLabel);
            }
        }

        protected virtual void UpdatePlayerRatingInfo(PlayerRatingInfo[] playersRating)
        {
            // A null array reports the rating as unavailable; a list without the local player
            // leaves localPlayerRatingInfo null.
            localPlayerRatingInfo = playersRating == null ? null : playersRating.FirstOrDefault(player => player.IsSelf);
            InvokeRatingStateChanged(playersRating != null);

            if (playerRatingBlock == null)
                return;

            // -1 place and score stand for a player not found in the rating.
            long place = -1;
            long score = -1;
            if (localPlayerRatingInfo != null)
            {
                place = localPlayerRatingInfo.Place;
                score = localPlayerRatingInfo.Result;
            }

            playerRatingBlock.BuildForPlayer(PlayerRatingInfo.FromLocalPlayer(place, score), TargetImageSprite, true);
        }

        /// <summary>
        /// Returns true once the event has ended, which stops the periodic coroutine; ending clears
        /// the controller's cached info and closes through the event-finished path.
        /// </summary>
        protected virtual bool UpdateEventTimer(TimeSpan timeToFinish)
        {
            if (timeToFinish.TotalSeconds.CompareTo(0d) <= 0)
            {
                EventsController.Instance.ClearEventActualInfo(EventInfoSettings.EventId);
                ForcedCloseWindow(isEventFinished: true);
                if (eventTimerText != null)
                    eventTimerText.text = "--:--:--:--";
                return true;
            }

            // D2 sets a minimum width, so 1 day 2 h 3 min 4 s shows "01:02:03:04", while 120 days
            // shows three day digits.
            if (eventTimerText != null)
                eventTimerText.text =
                string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}",
                              timeToFinish.Days,
                              timeToFinish.Hours,
                              timeToFinish.Minutes,
                              timeToFinish.Seconds);

            return false;
        }

        /// <summary>
        /// Runs for updates of any event; only one matching this panel's id changes the cache,
        /// otherwise the group is restored from the cache or set to -1. Rewards are rebuilt either
        /// way.
        /// </summary>
        protected virtual void UpdateEventProgress(EventActualInfo actualEventInfo)
        {
            int oldGroup = -1;
            if (!EventInfo.eventsGroupCache.TryGetValue(this.eventId, out oldGroup))
                oldGroup = -1;

            if (actualEventInfo != null && actualEventInfo.EventId == this.eventId)
            {                
                EventInfo.eventsGroupCache[this.eventId] = eventGroup = actualEventInfo.Group;
            }
            else
            {
                eventGroup = oldGroup;
            }

            UpdateRewards();
        }

        /// <summary>
        /// A failed progress request for this event is treated as the event having finished.
        /// </summary>
        protected virtual void FailedEventProgress(int eventId)
        {
            if (EventInfoSettings != null && EventInfoSettings.EventId == eventId)
            {
                ForcedCloseWindow(isEventFinished: true);
            }
        }

        private void ConstructPlayerRatingBlock()
        {
            if (playerRatingBlockPrefab == null)
            {
                return;
            }
            if (playerRatingBlock != null && playerRatingBlock.gameObject != null)
            {
                Destroy(playerRatingBlock.gameObject);
                playerRatingBlock = null;
            }
            playerRatingBlock = Instantiate(playerRatingBlockPrefab);
            // Assigning parent keeps world position, so local position and scale are reset right
            // after to sit at the root's origin.
            playerRatingBlock.transform.parent = playerRatingRoot;
            playerRatingBlock.transform.localPosition = Vector3.zero;
            playerRatingBlock.transform.localScale = Vector3.one;
        }

        private void RatingUpdatingFailed()
        {
            // The dialog appears only when no rating for the local player has been received yet.
            if (localPlayerRatingInfo == null)
            {
                var textDialog = Instantiate(UI.WindowPrefabs.Instance.textDialogPrefab);
                textDialog.LocalizeAndShow("no_rating_title", "no_rating_descr");
            }
        }

        private void ClearRewardsContainer()
        {
            // The result includes the container itself and inactive descendants, hence the skip
            // below; Destroy is deferred to the end of the frame, so slots added later in the same
            // call are not affected.
            Transform[] oldItems = rewardsContainer.GetComponentsInChildren<Transform>(true);
            foreach (var item in oldItems)
            {
                if (item != rewardsContainer)
                {
                    Destroy(item.gameObject);
                }
            }
            oldItems = null;
        }

        private RewardSlotShower AddRewardSlotToContainer()
        {
            RewardSlotShower result = Instantiate(rewardShowerPrefab);
            // worldPositionStays false keeps the prefab's local layout inside the container.
            result.transform.SetParent(rewardsContainer, false);
            return result;
        }

        private IEnumerator UpdateEventTimerPeriodic()
        {
            // Ticks once per second against GameCore's UTC time and ends after the first time-up
            // tick.
            while (true)
            {
                DateTime dateNow = GameCore.CurrentTimeUtc;
                TimeSpan timeToFinish = eventExpirationDate - dateNow;
                bool isTimeUp = UpdateEventTimer(timeToFinish);
                if (isTimeUp)
                {
                    yield break;
                }
                yield return new WaitForSeconds(1);
            }
        }
    }
}
