/*
 * Drives the post-battle reward screen for three flows, chosen by StateManager.CurrentState: an
 * adventure battle, an event battle and a PvP match. Show first stores the last PvP game-end info.
 * It then wires the buttons but disables them at once, picks the button labels, builds the reward
 * slots for the current flow and starts ShowSquadHeroes. That coroutine plays squad XP and
 * level-up animations, then waits on the rank-up, reward, tutorial, chest and rate-me windows one
 * after another. EnableClose turns the buttons back on when that sequence ends, and Hide leaves to
 * the state that matches the flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Settings;
using GameEvent;
using Local;
using UI.BattleReward.LevelUp;
using UI.DialogWindows;
using UI.HeroInfo;
using UI.Inventory;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace UI.BattleReward
{
    // The UI.Rarity component hides the settings enum inside namespace UI.
    using Rarity = Game.Settings.Rarity;
    using BattleInfo = Local.BattleInfo;
    /// <summary>
    /// Receives taps anywhere on the screen through IPointerClickHandler and maps each one to a
    /// squad slot. It also owns the coroutines of the reward sequence, so destroying or disabling
    /// it stops them, except the ones started through Coroutiner.
    /// </summary>
    public class BattleRewardScreen : TutorialBase, IPointerClickHandler
    {
        /// <summary>
        /// Animator triggers for completedStatusAnimator, set one frame later by
        /// PlayCompletedStatusAnimation; Show uses the "pve" trigger for adventure battles and the
        /// "pvp" trigger for PvP matches.
        /// </summary>
        private const string TRIGGER_PLAY_PVE = "pve";
        private const string TRIGGER_PLAY_PVE_EMPTY = "pve_empty";
        private const string TRIGGER_PLAY_PVP = "pvp";

        [SerializeField]
        private HeroCollectionSquadIcon squadIconPrefab = null;
        [SerializeField]
        private Button goToSquadButton = null;
        [SerializeField]
        private Button goToBattleButton = null;
        [SerializeField]
        private Button replayButton1 = null;
        [SerializeField]
        public Button backButton = null;
        /// <summary>
        /// Parent rects for the squad icons, one per slot index. ShowSquadHeroes creates
        /// squadSlots[i] inside entry i, and ItemByPointerData hit-tests taps against them, so the
        /// list needs at least MaxSquadSize entries.
        /// </summary>
        [SerializeField]
        private List<RectTransform> squadSlotsTransforms = null;
        /// <summary>
        /// Gained-XP labels matched to squad slots by index; every entry is reset to dashes, and
        /// only slots that hold a hero get a "+ N xp" text.
        /// </summary>
        [SerializeField]
        private Text[] squadXpAmounts = null;
        [SerializeField]
        private RectTransform rewardSlotRoot = null;
        [SerializeField]
        private RewardSlotShower rewardSlotShowerPrefab = null;
        [SerializeField]
        private Slider gloryProgressBar = null;
        [SerializeField]
        private Text gloryProgressText = null;
        [SerializeField]
        private Text gloryHintText = null;
        [SerializeField]
        private Image gloryRankUnlockIcon = null;
        [SerializeField]
        private Image itemIcon = null;
        [SerializeField]
        private Image gemIcon = null;
        [SerializeField]
        private Image heroIcon = null;
        [SerializeField]
        private Image emptyIcon = null;
        [SerializeField]
        private GameObject rarityRoot = null;
        /// <summary>
        /// Rarity badges that RaritySetEnabled reads directly at indices 0 to 3 for Common, Rare,
        /// Epic and Legendary.
        /// </summary>
        [SerializeField]
        private GameObject[] rarities = null;
        [SerializeField]
        private Transform coinsUnlockIcon = null;
        [SerializeField]
        private Text leftButtonText = null;
        [SerializeField]
        private Text rightButtonText = null;
        /// <summary>
        /// tutSecondBattle, tutAboutGlory and tutAboutReward are the text lists handed to
        /// TutorialPanel in EnableClose.
        /// </summary>
        [SerializeField]
        private List<string> tutSecondBattle = default(List<string>);
        [SerializeField]
        private List<string> tutAboutGlory = default(List<string>);
        [SerializeField]
        private List<string> tutAboutReward = default(List<string>);
        [SerializeField]
        private List<string> tutFirstHero = default(List<string>);
        [SerializeField]
        private List<string> tutFirstItem = default(List<string>);
        /// <summary>
        /// tutPvpText and tutPvpButton are passed to the PvP unlock window in ShowSquadHeroes as
        /// its text and its button text.
        /// </summary>
        [SerializeField]
        private string tutPvpText = "tut pvp text";
        [SerializeField]
        private List<string> tutPvp = default(List<string>);
        [SerializeField]
        private string tutPvpButton = "tut pvp but";
        /// <summary>
        /// tutPortalText is used for the first portal window; tutPortalActivationText is used for
        /// the window shown when this battle's gold first lifts the player to the portal cost.
        /// </summary>
        [SerializeField]
        private string tutPortalText = "tut portal text";
        [SerializeField]
        private List<string> tutPortal;
        [SerializeField]
        private string tutPortalActivationText = "portpamit";
        /// <summary>
        /// tutSquadSlotText and tutSquadSlotButton label the squad-slot reward window, and only the
        /// first time it is shown.
        /// </summary>
        [SerializeField]
        private string tutSquadSlotText = "tut squad slot text";
        [SerializeField]
        private List<string> tutSquadSlot = default(List<string>);
        [SerializeField]
        private string tutSquadSlotButton = "tut squad slot but";
        /// <summary>
        /// panelObject anchors the glory tutorial panel, and rewardObject is the target of the
        /// reward tutorial highlight in EnableClose.
        /// </summary>
        [SerializeField]
        private GameObject panelObject = null;
        [SerializeField]
        private GameObject rewardObject = null;

        [SerializeField]
        private WinstrickController winstrickController = null;

        [SerializeField]
        private RateMeDialog rateMeDialog = null;

        [SerializeField]
        private Animator completedStatusAnimator = null;
        /// <summary>
        /// Earned-star icons. Show activates index i when i is below
        /// LastPvEBattleInfo.LastAttemptStars, so two stars show indices 0 and 1 and hide the rest.
        /// </summary>
        [SerializeField]
        private GameObject[] stars = null;
        /// <summary>
        /// Star frames, hidden in the PvP flow by DisableStarSlots; their count is the maximum star
        /// count used by the replay check in EnableClose.
        /// </summary>
        [SerializeField]
        private GameObject[] starSlots = null;
        [SerializeField]
        private GameObject plashka = null;

        /// <summary>
        /// Animator trigger names set on the item and hero info windows after they are
        /// instantiated, to play their receiving animation.
        /// </summary>
        [SerializeField]
        private string itemReceivingTriggier = null;
        [SerializeField]
        private string heroReceivingTriggier = null;

        /// <summary>
        /// blockInfoStandard and blockInfoEvent are shown one at a time: the event flow shows the
        /// event block, while adventure and PvP show the standard block. EnableClose treats a null
        /// EventInfoSettings on blockInfoEvent as a screen that is not an event.
        /// </summary>
        [SerializeField]
        private RectTransform blockInfoStandard = null;
        [SerializeField]
        public EventInfoBlock blockInfoEvent = null;

        [SerializeField]
        private RatingPlayerItem ratingPlayerItemPrefab = null;
        [SerializeField]
        private Sprite defaultRatingResultIcon = null;

        /// <summary>
        /// Parents for the local player's rating row: the event flow uses the first one, and a PvP
        /// match with a running PvP event uses the second.
        /// </summary>
        [SerializeField]
        private RectTransform selfRatingItemRootEventPvE = null;
        [SerializeField]
        private RectTransform selfRatingItemRootEventPvP = null;

        /// <summary>
        /// Glory panel, hidden in PvP when the rating row takes its place.
        /// </summary>
        [SerializeField]
        private RectTransform gloryPanelRoot = null;

        /// <summary>
        /// Panels disabled and re-enabled together with the buttons by BlockGUI.
        /// </summary>
        [SerializeField]
        private RectTransform treasuryPanel = null;
        [SerializeField]
        private RectTransform rewardPanel = null;

        /// <summary>
        /// Local player's rating row, created on the first Show that needs one and reused
        /// afterwards; OnEventActualInfoUpdated rebuilds it with place and scores.
        /// </summary>
        private RatingPlayerItem selfRatingItem = null;


        /// <summary>
        /// Gates TryShowHeroInfo; it is turned on at the end of Show and cleared by BlockGUI while
        /// a transition is pending.
        /// </summary>
        private bool TapOnHeroEnabled { get; set; }
        /// <summary>
        /// Last result of the server connection check; it keeps its previous value when
        /// CheckServerAvailability skips the check.
        /// </summary>
        public bool IsServerAvailable { get; private set; }

        /// <summary>
        /// Squad icons by slot index. The array is allocated once at
        /// SquadSettings.Instance.MaxSquadSize and filled lazily, so later Shows rebuild the
        /// existing icons instead of creating new ones.
        /// </summary>
        private HeroCollectionSquadIcon[] squadSlots = null;
        /// <summary>
        /// Enumerator for WaitEventProgress, assigned in the event flow;
        /// ResetWaitEventProgressRoutine stops and clears it, and WaitEventProgress clears it when
        /// it runs to the end.
        /// </summary>
        private IEnumerator waitEventProgressRoutine = null;
        /// <summary>
        /// Used by the tutorial branch of EnableClose, which sets it false and then uses it as the
        /// enable flag for the next-battle and replay buttons.
        /// </summary>
        private bool checkLifesInUpdate = true;

        /// <summary>
        /// Copy of the PvP game-end result, taken at the start of Show because Show clears the
        /// shared HandlerGameEnd value; it is read later for the PvP chest and for the rate-me
        /// decision.
        /// </summary>
        private Protocol.PvP.GameEnd lastOnlineGameEndInfo = null;

        /// <summary>
        /// Static and not assigned in this class. It picks the right button label, decides between
        /// starting the next battle and repeating the same one, and drives the lose counter.
        /// </summary>
        public static bool IsLastBattleWin { get; set; }
        /// <summary>
        /// True once EnableClose has enabled the end-of-screen buttons; it is not set on the
        /// tutorial path that enables only the squad button.
        /// </summary>
        public bool IsRewardsShowed { get; private set; }

        /// <summary>
        /// Reset to false by Show; set to true when a PvP game end carries treasury info but a
        /// negative chest slot.
        /// </summary>
        public bool CanShowExtraChest { get; private set; }

        /// <summary>
        /// Read live from InstancesSystem on each access; it is null when no battle is current,
        /// which ReplayBattle handles by hiding the screen.
        /// </summary>
        public BattleInfo LastPvEBattleInfo
        {
            get
            {
                return SingletonBehaviour<InstancesSystem>.Instance.CurrentBattleInfo;
            }
        }

        private bool _isPvEChestResultReceived = false;
        /// <summary>
        /// Screen-side flag for the adventure chest. ShowSquadHeroes sets it after consuming the
        /// treasury controller's flag, and ShowPveChestInRewards ends its wait on it and resets it
        /// to false for the next battle.
        /// </summary>
        public bool IsPvEChestResultReceived
        {
            get { return _isPvEChestResultReceived; }

            set
            {
                _isPvEChestResultReceived = value;
                if (value)
                {
                    Debug.Log("PvE chest result received");
                }
            }
        }

        /// <summary>
        /// After this call, ShowSquadHeroes and EnableClose skip the first-time windows and
        /// tutorial panels keyed by these six types, such as the squad-slot text, the first-hero
        /// jump to Heroes and the RewardInfo highlight.
        /// </summary>
        static void Skip()
        {
            TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvP);
            TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal);
            TutorialTriggers.Showed(TutorialTriggers.TutorialType.SquadSlot);
            TutorialTriggers.Showed(TutorialTriggers.TutorialType.FirstHero);
            TutorialTriggers.Showed(TutorialTriggers.TutorialType.FirstItem);
            TutorialTriggers.Showed(TutorialTriggers.TutorialType.RewardInfo);
        }

        /// <summary>
        /// Skips null entries and buttons whose GameObject is gone, so optional buttons such as
        /// BuyAttemptsButton can be passed without a check; enabling goes through
        /// DisableUI.SetEnabled on the button's GameObject.
        /// </summary>
        void EnableButtons(bool enable, params Button[] buttons)
        {
            foreach (Button button in buttons)
            {
                if (button == null || button.gameObject == null)
                {
                    continue;
                }

                DisableUI.SetEnabled(button.gameObject, enable);
            }
        }

        /// <summary>
        /// Called only in the adventure flow. It unlocks the area achievement and reports it to
        /// analytics when the area is complete and IsAllBattlesCompleted(3) holds, and logs a
        /// warning when the area has no achievement id.
        /// </summary>
        private void CheckForSocialAchievements()
        {
            var area = StateAdventure.LastBattleInfo.Instance.Area;

            // Праверка на ачивку прохождения локации
            if (area.IsCompletedArea && area.IsAllBattlesCompleted(3))
            {
                if (area.AchievementId != null)
                {
                    Socials.SocialController.Instance.UnlockAchievement(area.AchievementId);
                    GameAnalyticsTracker.ObtainedAreaAchievement(area);
                }
                else
                {
                    Debug.LogWarning("[Game achievements]: Can't find area achievement id");
                }
            }
        }

        public void Show()
        {
            // Get last game end info for rate me dialog
            lastOnlineGameEndInfo = HAPClient.PvP.HandlerGameEnd.LastGameEndInfo;
            HAPClient.PvP.HandlerGameEnd.LastGameEndInfo = null; // clear lastGameEndInfo for next battle

            // Sets the camera on the parent canvas before anything on the screen is built.
            var canvas = UIHelper.FindParent<Canvas>(this.gameObject);
            UIHelper.SetCamera(canvas);

            // Cleared each time so that a value from the previous match does not carry over;
            // ShowSquadHeroes may set it again in the PvP flow.
            this.CanShowExtraChest = false;

            // Runs before the coroutines and reward slots are built. It instantiates the level-up,
            // rank-up and reward windows that apply to this result, between setting and clearing
            // BaseWindow.WindowToClose.
            FirstPopupInitialization();

            // Запустить активность для информации о событии
            EventsController.Instance.EventActualInfoUpdated -= OnEventActualInfoUpdated;
            // Removing the handler before adding it keeps exactly one subscription if Show runs
            // again; Hide removes it.
            EventsController.Instance.EventActualInfoUpdated += OnEventActualInfoUpdated;

            // The handlers are wired here, but the buttons are disabled right away; EnableClose
            // decides which ones come back once the reward sequence is done.
            goToSquadButton.onClick.AddListener(GoToSquadScreen);
            goToBattleButton.onClick.AddListener(GoToNextBattleOrReplay);
            replayButton1.onClick.AddListener(ReplayBattle);

            EnableButtons(false, goToSquadButton, backButton, goToBattleButton, replayButton1);

            // Asynchronous; the answer arrives later through CheckServer.
            CheckServerAvailability();

            // A coroutine runs synchronously up to its first yield, so the squad slots are built
            // before the switches below; the first real wait is for StateManager.IsSwitching to
            // end.
            StartCoroutine(ShowSquadHeroes());

            // Left button text. After a tutorial battle in SecondBattle it reads as main menu,
            // matching GoToSquadScreen, which sends the player to Hub in that case; FinalWords
            // shows exit, and every other state leads to the party screen.
            switch (PlayerProgress.Instance.Tutorial.CurrentState)
            {
                case Tutorial.State.SecondBattle:
                    if (StateAdventure.LastIsTutorial)
                    {
                        Localization.Localizer.LocalizeAndShow(leftButtonText, "main menu");
                    }
                    else
                    {
                        Localization.Localizer.LocalizeAndShow(leftButtonText, "rewards party");
                    }

                    break;
                case Tutorial.State.FinalWords:
                    Localization.Localizer.LocalizeAndShow(leftButtonText, "rewards exit");
                    break;
                default:
                    Localization.Localizer.LocalizeAndShow(leftButtonText, "rewards party");
                    break;
            }

            // Right button text: PvP always offers the next battle; the other flows offer the next
            // battle after a win and a replay after a loss, matching SetUpNextBattleButton.
            switch (StateManager.CurrentState)
            {
                case StateManager.State.BattleRewardPvP:
                    Localization.Localizer.LocalizeAndShow(rightButtonText, "rewards next battle");
                    break;
                default:
                    Localization.Localizer.LocalizeAndShow(rightButtonText, IsLastBattleWin ? "rewards next battle" : "rewards replay");
                    break;
            }

            // Set by the event and PvP branches when the local player's rating row is needed; it
            // stays null in the adventure flow.
            RectTransform needSetSelfRatingItemToRoot = null;
            switch (StateManager.CurrentState)
            {
                case StateManager.State.BattleReward:
                    {
                        CheckForSocialAchievements();
                        ShowRewardsAndLoot();

                        // Each star icon is shown only when its index is below the stars of the
                        // last attempt.
                        if (stars != null)
                        {
                            for (int i = 0; i < stars.Length; i++)
                            {
                                if (stars[i] != null)
                                {
                                    stars[i].SetActive(i < LastPvEBattleInfo.LastAttemptStars);
                                }
                            }
                        }

                        // The adventure flow hides the PvP rating root and shows the glory panel.
                        StartCoroutine(PlayCompletedStatusAnimation(TRIGGER_PLAY_PVE));
                        selfRatingItemRootEventPvP.gameObject.SetActive(false);
                        gloryPanelRoot.gameObject.SetActive(true);

                        break;
                    }

                case StateManager.State.BattleRewardEventPvP:
                    {
                        // Kept so that ResetWaitEventProgressRoutine can stop it when the event
                        // block reports that a battle can start or that the event has ended.
                        waitEventProgressRoutine = WaitEventProgress();

                        // Cached event ratings are cleared before the event block is shown and
                        // fresh progress is requested.
                        EventsController.Instance.ClearAllEventsRating();
                        ShowRewardsAndLootForEvent();

                        needSetSelfRatingItemToRoot = selfRatingItemRootEventPvE;

                        break;
                    }

                case StateManager.State.BattleRewardPvP:
                    {
                        EventsController.Instance.ClearAllEventsRating();
                        ShowRewardsAndLootForPvp();
                        completedStatusAnimator.enabled = false;
                        plashka.SetActive(true);
                        DisableStarSlots();
                        StartCoroutine(PlayCompletedStatusAnimation(TRIGGER_PLAY_PVP));

                        // Предполжим, что в данный момент времени запущено одно событие PvP.
                        int currentPvpEventId = -1;
                        LinkedList<EventActualInfo> allActualEvents = EventsController.Instance.GetAllActualEvents();
                        foreach (EventActualInfo actualInfo in allActualEvents)
                        {
                            foreach (Game.Settings.EventSettings eventSettings in Game.Settings.EventSettings.AllInstances)
                            {
                                if (eventSettings.Type == Game.Settings.EventType.PvP && actualInfo.EventId == eventSettings.EventId)
                                {
                                    currentPvpEventId = actualInfo.EventId;
                                    break;
                                }
                            }

                            if (currentPvpEventId > 0)
                            {
                                // Найдено событие, запущенное в данный момент времени.
                                break;
                            }
                        }

                        // With a running PvP event, the rating row replaces the glory panel and
                        // progress for that event is requested; OnEventActualInfoUpdated rebuilds
                        // the row when the event info arrives.
                        bool showSelfRatingItem = currentPvpEventId > 0;
                        selfRatingItemRootEventPvP.gameObject.SetActive(showSelfRatingItem);
                        gloryPanelRoot.gameObject.SetActive(!showSelfRatingItem);

                        if (showSelfRatingItem)
                        {
                            needSetSelfRatingItemToRoot = selfRatingItemRootEventPvP;
                            HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.RequestProgressForEvent(currentPvpEventId);
                        }

                        break;
                    }
            }

            if (needSetSelfRatingItemToRoot != null)
            {
                // Created once with worldPositionStays false, then its position and scale are
                // reset so the row sits at its root's origin at unit scale.
                if (selfRatingItem == null)
                {
                    selfRatingItem = Instantiate(ratingPlayerItemPrefab);
                    selfRatingItem.transform.SetParent(needSetSelfRatingItemToRoot, false);
                    selfRatingItem.transform.localPosition = Vector3.zero;
                    selfRatingItem.transform.localScale = Vector3.one;
                }

                // Built with a place and scores of -1 until OnEventActualInfoUpdated supplies the
                // event's values.
                selfRatingItem.BuildForPlayer(PlayerRatingInfo.FromLocalPlayer(-1, -1), defaultRatingResultIcon, true);
            }

            // Taps on squad icons are accepted only from this point on.
            this.TapOnHeroEnabled = true;
        }

        private void OnEventActualInfoUpdated(EventActualInfo actualInfo)
        {
            // Ignores the update when this screen has no rating row or the info is null.
            if (selfRatingItem != null && actualInfo != null)
            {
                // Обновить данные о локальном игроке, когда придет информация о актуальном ивенте.
                selfRatingItem.BuildForPlayer(PlayerRatingInfo.FromLocalPlayer(actualInfo.Place, actualInfo.Scores), defaultRatingResultIcon, true);
            }
        }

        public void CheckServerAvailability()
        {
            // Asks the server only while the PvP tutorial has not been shown; otherwise
            // IsServerAvailable keeps its previous value.
            if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvP))
            {
                HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.CheckServerConnection(CheckServer);
            }
        }

        private void CheckServer(bool accessible)
        {
            this.IsServerAvailable = accessible;
        }

        /// <summary>
        /// Timeout for the event flow. Unless ResetWaitEventProgressRoutine stops it first, after 5
        /// seconds it leaves for Hub and opens the no-connection window.
        /// </summary>
        private IEnumerator WaitEventProgress()
        {
            yield return new WaitForSeconds(5f);
            StateManager.SetState(StateManager.State.Hub);

            var noConnection = Instantiate(WindowPrefabs.Instance.noConnectionWindowPrefab);
            noConnection.ShowNoConnection();
            waitEventProgressRoutine = null;
        }

        /// <summary>
        /// Does nothing when no routine is held; clearing the field lets it be called more than
        /// once.
        /// </summary>
        private void ResetWaitEventProgressRoutine()
        {
            if (waitEventProgressRoutine != null)
            {
                StopCoroutine(waitEventProgressRoutine);
                waitEventProgressRoutine = null;
            }
        }

        private void CheckAndShowSetEffect()
        {
        }

        /// <summary>
        /// PvP results carry no stars, so the frames are hidden; null entries are skipped.
        /// </summary>
        private void DisableStarSlots()
        {
            if (starSlots != null)
            {
                foreach (GameObject slot in starSlots)
                {
                    if (slot != null) slot.SetActive(false);
                }
            }
        }

        /// <summary>
        /// WaitForSeconds(0) moves the trigger to a later frame instead of setting it during Show.
        /// </summary>
        IEnumerator PlayCompletedStatusAnimation(string trigger)
        {
            yield return new WaitForSeconds(0);
            completedStatusAnimator.SetTrigger(trigger);
        }

        /// <summary>
        /// Instantiates a level-up window if the last level-up of any squad hero raised its level,
        /// a rank-up window if the grade or the rank rose, and the universal reward window if the
        /// newest LastReward entry holds converted heroes or items. Only the last LastReward entry
        /// is inspected. The windows are created while BaseWindow.WindowToClose is true, and the
        /// flag is cleared afterwards.
        /// </summary>
        void FirstPopupInitialization()
        {
            BaseWindow.WindowToClose = true;
            var playerProgress = PlayerProgress.Instance;

            // A null hero or a hero without LastLevelUpInfo does not count, and Level must exceed
            // PreviousLevel.
            if (playerProgress.Squad.Heroes.Any(hero => (hero != null && hero.LastLevelUpInfo != null && hero.LastLevelUpInfo.Level > hero.LastLevelUpInfo.PreviousLevel)))
            {
                var window = Instantiate(WindowPrefabs.Instance.levelUpWindowPrefab);
            }


            if (playerProgress.LastLevelUpInfo != null)
            {
                if (playerProgress.LastLevelUpInfo.Grade > playerProgress.LastLevelUpInfo.PreviousGrade ||
                    playerProgress.LastLevelUpInfo.Rank > playerProgress.LastLevelUpInfo.PreviousRank)
                {
                    var window = Instantiate(WindowPrefabs.Instance.rankUpWindowPrefab);
                }
            }


            if (playerProgress.LastReward != null && playerProgress.LastReward.Count > 0)
            {
                if (playerProgress.LastReward[playerProgress.LastReward.Count - 1].HeroesConverted.Length > 0 ||
                    playerProgress.LastReward[playerProgress.LastReward.Count - 1].Items.Length > 0)
                {
                    var win = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                }
            }

            BaseWindow.WindowToClose = false;
        }

        /// <summary>
        /// Unsubscribes first so that event info arriving after the screen is left does not rebuild
        /// the rating row. It then picks the next state by flow: adventure goes to Map, PvP to
        /// LoadingPvP, event to Event and anything else to Hub.
        /// </summary>
        public void Hide()
        {
            // Break a session for event info
            EventsController.Instance.EventActualInfoUpdated -= OnEventActualInfoUpdated;

            switch (StateManager.CurrentState)
            {
                case StateManager.State.BattleReward:
                    StateManager.SetState(StateManager.State.Map);
                    break;
                case StateManager.State.BattleRewardPvP:
                    StateManager.SetState(StateManager.State.LoadingPvP);
                    break;
                case StateManager.State.BattleRewardEventPvP:
                    StateManager.SetState(StateManager.State.Event);
                    break;
                default:
                    StateManager.SetState(StateManager.State.Hub);
                    break;
            }
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // The click sound plays only when the tap landed on a squad slot, even if
            // TryShowHeroInfo then declines.
            RectTransform item = this.ItemByPointerData(eventData.position);
            if (item != null)
            {
                this.TryShowHeroInfo(item);
                SoundClick.Play();
            }
        }

        /// <summary>
        /// Opens nothing while taps are disabled. For an icon with a local hero it opens the full
        /// hero window; otherwise it opens a locked view of the settings hero. Closing the window
        /// rebuilds the icon so that changes made in the window show up. A locked icon also opens
        /// the locked-hero dialog, with the transition to the party enabled.
        /// </summary>
        public void TryShowHeroInfo(RectTransform item)
        {
            if (!this.TapOnHeroEnabled)
            {
                return;
            }

            if (item != null)
            {
                // The icon is a child of the slot rect, so GetComponentInChildren finds it.
                HeroCollectionIconBase icon = item.GetComponentInChildren<HeroCollectionIconBase>();
                if (icon != null)
                {
                    if (icon.SelfHeroLocal != null || icon.SelfHero != null)
                    {
                        var dialog = Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);
                        if (dialog == null)
                        {
                            Debug.LogWarning("CollectionSlotButton.OnPointerClick() failed : Instantiate(heroInfoWindowPrefab) returned null");
                            return;
                        }

                        if (icon.SelfHeroLocal != null)
                        {
                            dialog.Build(icon.SelfHeroLocal, PlayerProgress.Instance.Tutorial.IsComplete, null, false);
                        }
                        else
                        {
                            dialog.BuildLocked(icon.SelfHero);
                        }

                        dialog.Closed += () =>
                        {
                            icon.BuildForHero(icon.SelfHeroLocal, icon.SelfHero);
                        };
                    }
                }

                if (icon != null && icon.IsLocked)
                {
                    var lockedHeroInfo = Instantiate(WindowPrefabs.Instance.lockedHeroInfoInfoDialog);
                    lockedHeroInfo.IsEnabledTransitionToParty = true;
                }
            }
        }

        /// <summary>
        /// Returns the first slot rect that contains the screen point as seen from Camera.main, or
        /// null when the tap missed every slot.
        /// </summary>
        private RectTransform ItemByPointerData(Vector2 pointer)
        {
            return squadSlotsTransforms.FirstOrDefault(i => RectTransformUtility.RectangleContainsScreenPoint(i, pointer, Camera.main));
        }

        /// <summary>
        /// Runs the post-battle sequence on this screen, waiting on each step before the next:
        /// glory bar and next-rank preview, squad slots, XP and level-up animations hero by hero,
        /// then rank-up and reward windows, first-hero and first-item windows, PvP and portal
        /// unlock windows, the PvP chest and the rate-me dialog. EnableClose runs near the end, or
        /// early when the slot setup fails. The tutorial jumps to Heroes or Hub end the sequence
        /// without it.
        /// </summary>
        IEnumerator ShowSquadHeroes()
        {          
            var player = PlayerProgress.Instance;
            // Fill ratio of current to target glory; for example, 150 of 300 gives 0.5.
            gloryProgressBar.normalizedValue = (float)PlayerProgress.Instance.Glory / (float)PlayerProgress.Instance.TargetGlory;
            // At the last rank index there is no next rank; for example, with 10 ranks a grade of
            // 9 or more shows the full-rank text instead of a glory count.
            bool isPlayerHasMaxLevel = player.Grade >= PlayerSettings.Instance.Rank.Length - 1;
            if (isPlayerHasMaxLevel)
            {
                Localization.Localizer.LocalizeAndShow(gloryProgressText, "full rang");
            }
            else
            {
                gloryProgressText.text = string.Format("{0}/{1}", player.Glory, player.TargetGlory);
            }

            var squadMembers = player.Squad.Heroes;
            // All unlock icons start hidden, so below at most one of them is shown, and none at
            // max rank.
            this.coinsUnlockIcon.gameObject.SetActive(false);
            this.gloryRankUnlockIcon.gameObject.SetActive(false);
            this.itemIcon.gameObject.SetActive(false);
            this.gemIcon.gameObject.SetActive(false);
            this.heroIcon.gameObject.SetActive(false);
            this.emptyIcon.gameObject.SetActive(false);
            RaritySetEnabled(false);
            // Previews the next rank's reward with the first kind that matches, in this order:
            // none, gold, diamonds, items, heroes, squad slots, then the empty icon. A reward with
            // both gold and items shows only the coins icon.
            if (!isPlayerHasMaxLevel)
            {
                var reward = PlayerSettings.Instance.Rank[player.Grade + 1].Reward;
                if (reward == null)
                {
                    this.emptyIcon.gameObject.SetActive(true);
                }
                else if (reward.Gold > 0)
                {
                    this.coinsUnlockIcon.gameObject.SetActive(true);
                }
                else if (reward.Diamond > 0)
                {
                    this.gemIcon.gameObject.SetActive(true);
                }
                else if (reward.Items != null && reward.Items.Length > 0)
                {
                    // Only the first item or hero is shown, together with its rarity badge.
                    RaritySetEnabled(true, reward.Items.First().Rarity);
                    this.itemIcon.gameObject.SetActive(true);
                    this.itemIcon.sprite = GameObjectsImagesUtils.LoadItemImage(reward.Items.FirstOrDefault());
                }
                else if (reward.Heroes != null && reward.Heroes.Length > 0)
                {
                    RaritySetEnabled(true, reward.Heroes.First().Rarity);
                    this.heroIcon.gameObject.SetActive(true);
                    this.heroIcon.sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(reward.Heroes.FirstOrDefault(), null, GameObjectsImagesUtils.HeroImageType.Icon);
                }
                else if (reward.SquadSlots > 0)
                {
                    this.gloryRankUnlockIcon.gameObject.SetActive(true);
                }
                else
                {
                    this.emptyIcon.gameObject.SetActive(true);
                }
            }

            Localization.Localizer.LocalizeAndShow(this.gloryHintText, "rang descr");

            // Allocated once per component at the global maximum squad size; the player's squad
            // settings must agree, or the sequence stops.
            if (squadSlots == null)
            {
                squadSlots = new HeroCollectionSquadIcon[SquadSettings.Instance.MaxSquadSize];
            }

            int slotsCount = player.Squad.Settings.MaxSquadSize;
            // On a mismatch no slots are built or animated, but EnableClose still runs so the
            // player can leave.
            if (slotsCount != squadSlots.Length)
            {
                Debug.LogError("ShowSquadHeroes failed : squad size inconsistent with GUI");
                EnableClose();
                yield break;
            }

            // Slots without a hero keep the dashes.
            foreach (Text xp in squadXpAmounts)
            {
                xp.text = "------";
            }

            for (int i = 0; i < slotsCount; i++)
            {
                if (squadSlots[i] == null)
                {
                    squadSlots[i] = UIHelper.CreateAligned(squadIconPrefab, squadSlotsTransforms[i]);
                    if (squadSlots[i] == null)
                    {
                        Debug.LogWarning("ShowSquadHeroes failed : Could not create a gameobject with SquadSlotWithProgress component");
                        EnableClose();
                        yield break;
                    }
                }

                // Indices inside the squad array get a hero or an empty icon; indices past it show
                // a locked slot.
                if (i < squadMembers.Length)
                {
                    if (squadMembers[i] != null)
                    {
                        // Gained XP is the sum of ReceivedExperience over all level-up records;
                        // for example, 40 and 60 give "+ 100 xp". A hero with no LastLevelUpInfo
                        // shows +0.
                        int gainedXp = squadMembers[i].LastLevelUpInfo == null ? 0 : squadMembers[i].AllLevelUps.Sum(levelup => levelup.ReceivedExperience);
                        squadXpAmounts[i].text = string.Format("+ {0} xp", gainedXp);
                    }

                    if (squadMembers[i] == null)
                    {
                        squadSlots[i].BuildEmpty();
                    }
                    else
                    {
                        squadSlots[i].BuildForHero(squadMembers[i], squadMembers[i].Settings);
                        // Sets the icon back to the level and XP from before the battle, so the
                        // later animation runs from the old values to the new ones.
                        var lvlUpInfo = squadMembers[i].FirstLevelUpInfo;
                        if (lvlUpInfo != null)
                        {
                            squadSlots[i].SetHeroLevelAndExp(lvlUpInfo.PreviousLevel, HeroProgress.GetNormalizedExperience(lvlUpInfo.PreviousExperience, lvlUpInfo.PreviousTargetExperience));
                        }

                    }
                }
                else
                {
                    squadSlots[i].BuildLocked();
                }
            }

            // The animations wait until the state switch has finished, and then one more frame.
            while (StateManager.IsSwitching)
            {
                yield return null;
            }

            yield return null;

            // Heroes are animated one after another; each hero's level-up windows must close
            // before the next hero starts.
            for (int i = 0; i < slotsCount; i++)
            {
                if (squadSlots[i].SelfHeroLocal != null)
                {
                    yield return StartCoroutine(ShowHeroesExpReceiving(squadSlots[i], squadSlots[i].SelfHeroLocal));
                }
            }

            var info = player.LastLevelUpInfo;
            // The rank changed, so the rank-up window is awaited until it is destroyed, which the
            // Unity null check reports as null.
            if (info != null && info.PreviousGrade != info.Grade)
            {
                var window = OpenRankUpWindow();
                while (window != null)
                {
                    yield return null;
                }

                bool rewardShowed = false;

                // True until the squad-slot tutorial has been shown once.
                bool squadSlot = !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.SquadSlot);
                // A bigger squad gets the squad-slot reward window. The tutorial text and button
                // are attached only while squadSlot is true, and the trigger is then marked so
                // they appear once.
                if (info.PreviousSquadSize < info.SquadSize)
                {
                    var squadRewardWindow = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                    squadRewardWindow.Show(UniversalRewardWindow.Special.SquadSlot, delegate { rewardShowed = true; }, delegate { rewardShowed = true; }, squadSlot ? tutSquadSlotText : null, squadSlot ? tutSquadSlotButton : null);

                    if (squadSlot)
                    {
                        TutorialTriggers.Showed(TutorialTriggers.TutorialType.SquadSlot);
                    }
                }
                else
                {
                    // No new slot, so the tutorial jump below is off. The current grade's gold
                    // wins over diamonds, and with neither, nothing is shown.
                    squadSlot = false;
                    int gold = PlayerSettings.Instance.Rank[player.Grade].GetGold(player.GradesCollected);
                    int diamonds = PlayerSettings.Instance.Rank[player.Grade].GetDiamond(player.GradesCollected);
                    // With no gold and a squad that was already at the maximum size, no window is
                    // opened.
                    if (gold <= 0 && info.PreviousSquadSize == SquadSettings.Instance.MaxSquadSize)
                    {
                        rewardShowed = true;
                    }
                    else if (gold > 0)
                    {
                        var win = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                        win.Show(gold, delegate { rewardShowed = true; }, delegate { rewardShowed = true; });
                    }
                    else if (diamonds > 0)
                    {
                        var win = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                        win.ShowDiamonds(diamonds, delegate { rewardShowed = true; }, delegate { rewardShowed = true; });
                    }
                    else
                    {
                        rewardShowed = true;
                    }
                }

                // Both window callbacks set rewardShowed, so any way of closing the window resumes
                // the sequence.
                while (!rewardShowed)
                {
                    yield return null;
                }

                // After the first squad-slot reward, the portal and PvP introductions are marked
                // as shown and the player is sent to Heroes; the sequence ends there without
                // EnableClose.
                if (squadSlot)
                {
                    if (PlayerProgress.Instance.Info.Portal && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Portal))
                    {
                        TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal);
                    }
                    if (PlayerProgress.Instance.Info.PvP && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvP))
                    {
                        TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvP);
                    }

                    StateManager.SetState(StateManager.State.Heroes);

                    yield break;
                }
            }

            // Only the newest LastReward entry is shown as hero and item windows.
            if (player.LastReward != null && player.LastReward.Count > 0)
            {
                var reward = player.LastReward[player.LastReward.Count - 1];
                if (reward.HeroesConverted != null)
                {
                    foreach (var hero in reward.HeroesConverted)
                    {
                        if (hero != null)
                        {
                            // The first-hero tutorial applies only when it was never shown and the
                            // player owns more than one hero, counting both squad and collection.
                            bool firstHero = !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.FirstHero) && player.HeroesInSquadAndCollection.Count() > 1;
                            if (firstHero)
                            {
                                TutorialTriggers.Showed(TutorialTriggers.TutorialType.FirstHero);
                            }

                            // Waits until the hero window is closed; the hero shown is the
                            // player's own copy, looked up by id.
                            yield return StartCoroutine(ShowHeroReceiving(player.GetPlayersHero(hero.Id), firstHero));

                            if (firstHero)
                            {
                                if (PlayerProgress.Instance.Info.Portal && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Portal))
                                {
                                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal);
                                }
                                if (PlayerProgress.Instance.Info.PvP && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvP))
                                {
                                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvP);
                                }

                                // After the first hero, the player goes straight to Heroes with
                                // IsHeroJustRewarded set, which ends the sequence.
                                TutorialHeroes.IsHeroJustRewarded = true;
                                StateManager.SetState(StateManager.State.Heroes);

                                yield break;
                            }

                        }
                    }
                }

                if (reward.Items != null)
                {
                    foreach (var item in reward.Items)
                    {
                        if (item != null)
                        {
                            // The first-item tutorial needs the inventory to be unlocked; it is
                            // marked and reported to analytics before the window opens.
                            bool firstItem = PlayerProgress.Instance.Info.Inventory && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.FirstItem);
                            if (firstItem)
                            {
                                TutorialTriggers.Showed(TutorialTriggers.TutorialType.FirstItem);
                                GameAnalyticsTracker.TutorialStep(GameAnalyticsTracker.TutorialSteps.TutorialStep26);
                            }

                            yield return StartCoroutine(ShowItemReceiving(item, firstItem));

                            if (firstItem)
                            {
                                if (PlayerProgress.Instance.Info.Portal && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Portal))
                                {
                                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal);
                                }

                                if (PlayerProgress.Instance.Info.PvP && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvP))
                                {
                                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvP);
                                }

                                // After the first item, the sequence ends by going to Hub.
                                StateManager.SetState(StateManager.State.Hub);

                                yield break;
                            }
                        }
                    }
                }
            }

            // Set by the callbacks of the PvP unlock window; when true, the player is sent to Hub
            // instead of finishing here.
            bool needChangeState = false;

            // PvP introduction. It needs PvP unlocked, its tutorial unseen, the main tutorial
            // complete and a successful last connection. The window opens only if neither the hub
            // nor the FirstPvP trigger has shown it, but the PvP trigger is marked either way, so
            // this block runs once.
            if (PlayerProgress.Instance.Info.PvP && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvP) &&
                PlayerProgress.Instance.Tutorial.IsComplete && HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsLastConnectionSuccess)
            {
                if (!TutorialHub.IsShowed(PlayerProgress.GameActivities.Activity.PvP) && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.FirstPvP))
                {
                    var rewardShowed = false;
                    var win = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                    // The first callback sets only needChangeState and the second sets both flags;
                    // either one ends the wait below.
                    win.Show(UniversalRewardWindow.Special.PvP, delegate { needChangeState = true; }, delegate { rewardShowed = true; needChangeState = true; }, tutPvpText, tutPvpButton);
                    while (!rewardShowed && !needChangeState)
                    {
                        yield return null;
                    }

                }
                TutorialTriggers.Showed(TutorialTriggers.TutorialType.PvP);
            }

            if (needChangeState)
            {
                // Leaving for Hub also marks the portal introduction as seen when the portal is
                // unlocked.
                if (PlayerProgress.Instance.Info.Portal && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Portal))
                {
                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal);
                }
                StateManager.SetState(StateManager.State.Hub);
                yield break;
            }

            // On the first portal visit after the tutorial, the intro is shown once. Later, the
            // activation window appears when this battle's gold lifted the player to the portal
            // cost. Example: with cost 500, gold 520 and reward 40, the gold before was 480, so
            // the window shows; with gold 600 it was 560, so it does not.
            if (PlayerProgress.Instance.Info.Portal && PlayerProgress.Instance.Tutorial.IsComplete)
            {
                // Показать окно только один теперь при первом успешном прохождении порта
                if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Portal))
                {
                    if (!TutorialHub.IsShowed(PlayerProgress.GameActivities.Activity.Portal))
                    {
                        var rewardShowed = false;
                        var win = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                        win.Show(UniversalRewardWindow.Special.Portal, delegate { rewardShowed = true; }, delegate { rewardShowed = true; }, tutPortalText);
                        while (!rewardShowed)
                        {
                            yield return null;
                        }
                    }

                    // Чтобы показать окно хотя бы 1 раз в новой версии
                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal);
                }
                else if (player.LastReward != null && player.LastReward.Count > 0)
                {
                    var reward = player.LastReward[player.LastReward.Count - 1];
                    if (player.Gold >= PortalSettings.Instance.Cost && player.Gold - reward.Gold < PortalSettings.Instance.Cost)
                    {
                        var rewardShowed = false;
                        var win = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                        win.Show(UniversalRewardWindow.Special.Portal, delegate { rewardShowed = true; }, delegate { rewardShowed = true; }, tutPortalActivationText);
                        while (!rewardShowed)
                        {
                            yield return null;
                        }
                    }
                }
            }

            // PvP chest. A Chest value of 0 or more is a treasury slot whose chest window is
            // awaited and then reported. A negative Chest with treasury info sets
            // CanShowExtraChest instead.
            if (StateManager.CurrentState == StateManager.State.BattleRewardPvP)
            {
                var lastGameEndInfo = this.lastOnlineGameEndInfo;
                if (lastGameEndInfo != null && lastGameEndInfo.Reward != null && lastGameEndInfo.Reward.Treasury != null)
                {
                    if (lastGameEndInfo.Reward.Chest >= 0)
                    {
                        TreasureChestSettings chestSettings = SingletonMonoBehaviour<TreasuryController>.Instance.GetChestSettingsInSlot(lastGameEndInfo.Reward.Chest);
                        if (chestSettings != null)
                        {
                            var win = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                            win.ShowTreasuryChest(chestSettings.Id, "chest_title_get", chestSettings.GetMessage, "chest_btn_get");
                            while (win != null)
                            {
                                yield return null;
                            }

                            GameAnalyticsTracker.ObtainedChest(chestSettings);
                        }
                    }
                    else
                    {
                        this.CanShowExtraChest = true;
                    }
                }
            }

            if (needChangeState)
            {
                StateManager.SetState(StateManager.State.Hub);
                yield break;
            }

            // Rate-me dialog: after a PvP match only when the status is not Defeat, and otherwise
            // whenever RateMeDialog.NeedShow holds; a one-second pause follows its closing.
            if (lastOnlineGameEndInfo != null)
            {
                // The status is compared by its enum name.
                if (lastOnlineGameEndInfo.Status.ToString() != "Defeat" && RateMeDialog.NeedShow)
                {
                    var win = Instantiate(rateMeDialog);
                    while (win != null)
                    {
                        yield return null;
                    }

                    yield return new WaitForSeconds(1);
                }
            }
            else
            {
                if (RateMeDialog.NeedShow)
                {
                    var win = Instantiate(rateMeDialog);
                    while (win != null)
                    {
                        yield return null;
                    }

                    yield return new WaitForSeconds(1);
                }
            }
            // The buttons are released here, so the area animation and the adventure chest
            // handling below run with the buttons already enabled.
            EnableClose();

            if (StateAdventure.LastBattleInfo != null)
            {
                // The area reward animation plays when the completed area count has grown past the
                // count recorded for the battle.
                int count = StateAdventure.ComputeCompletedAreasCount();

                if (StateBattle.LastCompletedAreasCount < count)
                {
                    StateAdventure.PlayAreaRewardReceivingAnimation(0);
                }
            }

            // Adventure chest not yet taken: uses the first chest of the newest reward entry and
            // stops when there is none.
            if (StateManager.CurrentState == StateManager.State.BattleReward && !StateAdventure.LastBattleInfo.ChestTaken)
            {
                Local.Reward reward = player.LastReward == null || player.LastReward.Count <= 0
                    ? null
                    : player.LastReward[player.LastReward.Count - 1];
                TreasureChestSettings chest = reward != null && reward.TreasureChests != null && reward.TreasureChests.Length > 0
                    ? reward.TreasureChests[0]
                    : null;

                if (chest == null)
                {
                    yield break;
                }

                // Asks the treasury controller to wait only if its result has not arrived yet,
                // then polls its flag every frame.
                if (!SingletonMonoBehaviour<TreasuryController>.Instance.IsPvEChestResultReceived)
                {
                    SingletonMonoBehaviour<TreasuryController>.Instance.WaitForChest();
                }

                while (!SingletonMonoBehaviour<TreasuryController>.Instance.IsPvEChestResultReceived)
                {
                    yield return null;
                }

                // Consumes the controller's flag and raises this screen's flag, which ends the
                // wait in ShowPveChestInRewards.
                SingletonMonoBehaviour<TreasuryController>.Instance.IsPvEChestResultReceived = false;
                IsPvEChestResultReceived = true;
                TreasureChestSettings chestSettings = SingletonMonoBehaviour<TreasuryController>.Instance.LastLostTreasuryChest;
                // No lost chest means the chest was granted, so it is marked taken and its reward
                // window is awaited.
                if (chestSettings == null)
                {
                    StateAdventure.LastBattleInfo.ChestTaken = true;
                    var chestWindow = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                    chestWindow.ShowTreasuryChest(chest.Id, "chest_title_get", chest.GetMessage, "chest_btn_get");
                    while (chestWindow != null)
                    {
                        yield return null;
                    }

                    yield break;
                }
            }
        }

        /// <summary>
        /// With enable false, only the root is hidden and the rarity is ignored. Otherwise every
        /// badge is hidden and the one for Common, Rare, Epic or Legendary is shown; any other
        /// value leaves all badges off.
        /// </summary>
        void RaritySetEnabled(bool enable, Rarity rarity = new Rarity())
        {
            if (!enable)
            {
                this.rarityRoot.SetActive(false);
                return;
            }

            this.rarityRoot.SetActive(true);
            foreach (var rarityIcon in this.rarities)
            {
                rarityIcon.SetActive(false);
            }

            switch (rarity)
            {
                case Rarity.Common:
                    this.rarities[0].SetActive(true);
                    break;
                case Rarity.Rare:
                    this.rarities[1].SetActive(true);
                    break;
                case Rarity.Epic:
                    this.rarities[2].SetActive(true);
                    break;
                case Rarity.Legendary:
                    this.rarities[3].SetActive(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Static, so the count of consecutive losses survives across screen instances. Every third
        /// loss in a row forces the bank event reminders and waits until they close, for example at
        /// losses 3 and 6; a win resets the count to 0.
        /// </summary>
        private static int loseCounter = 0;
        IEnumerator CheckAndShowEventReminderWindow()
        {
            if (!IsLastBattleWin)
            {
                loseCounter++;
                if (loseCounter % 3 == 0)
                {
                    EventsController.Instance.ForceShowBankEventsReminders();
                    while (EventsController.Instance.IsReminderWindowShowing)
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                loseCounter = 0;
            }
            yield break;
        }

        /// <summary>
        /// For each level-up record that raised the level, plays the XP bar animation from the
        /// previous XP, waits EXP_ANIMATION_TIME, then opens the level-up window and waits for it
        /// to close. It ends with an animation to the current XP, starting from 0 after any
        /// level-up and otherwise from the last record's previous XP. Example: 80 of 100 XP plus 50
        /// raises level 3 to 4, the window opens, then the bar animates from 0 to 30.
        /// </summary>
        static IEnumerator ShowHeroesExpReceiving(HeroCollectionSquadIcon squadIcon, HeroProgress hero)
        {
            if (hero == null)
            {
                yield break;
            }

            HeroProgress.LevelUpInfo[] levelUps = hero.AllLevelUps.ToArray();
            if (levelUps.Length == 0)
            {
                yield break;
            }

            bool wasLevelUp = false;
            int lastExp = 0;
            foreach (var levelUpInfo in levelUps)
            {
                // Records the starting XP of every entry, including entries without a level gain,
                // so the final animation starts from the last one.
                lastExp = levelUpInfo.PreviousExperience;
                if (levelUpInfo.Level <= levelUpInfo.PreviousLevel)
                {
                    continue;
                }

                wasLevelUp = true;
                squadIcon.PlayExpAnimation(levelUpInfo.PreviousLevel, levelUpInfo.PreviousExperience, levelUpInfo.PreviousTargetExperience, levelUpInfo.PreviousTargetExperience, levelUpInfo.Level);
                yield return new WaitForSeconds(HeroCollectionSquadIcon.EXP_ANIMATION_TIME);

                var window = Instantiate(WindowPrefabs.Instance.levelUpWindowPrefab);
                if (window == null)
                {
                    Debug.LogWarning("OpenLevelUpWindow failed : Instantiate(levelUpWindowPrefab) returned null");
                }
                else
                {
                    window.Build(hero, levelUpInfo);
                }

                // The wait ends only through Closed, so each window holds back the next record
                // until the player closes it.
                bool isLevelUpInfoWindowClosed = false;
                window.Closed += () =>
                {
                    isLevelUpInfoWindowClosed = true;
                };
                while (!isLevelUpInfoWindowClosed)
                {
                    yield return null;
                }
            }

            squadIcon.PlayExpAnimation(hero.CurrentLevel, wasLevelUp ? 0 : lastExp, hero.Expirience, hero.TargetExp, hero.CurrentLevel);
        }

        /// <summary>
        /// Builds the hero window in its receiving state and waits until the end of the frame
        /// before firing the receive animation. It then plays the receive sound and waits for
        /// Closed. In the tutorial, the confirm button uses its own text key.
        /// </summary>
        IEnumerator ShowHeroReceiving(HeroProgress hero, bool isTutorial)
        {
            HeroInfoWindow heroInfoWindow = Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);
            heroInfoWindow.Build(hero, false, null, false);
            string confirmButtonText = Localization.Localizer.Instance.Localize(isTutorial ? "tut first hero but" : "ok");
            heroInfoWindow.SetUpReceivingState(confirmButtonText);
            yield return new WaitForEndOfFrame();

            Animator animator = heroInfoWindow.GetComponent<Animator>();
            animator.SetTrigger(heroReceivingTriggier);

            bool heroInfoShown = false;
            Sounds.PlaySound("recieve_items_stretched", 0f, 0.35f, null);
            heroInfoWindow.Closed += () =>
            {
                heroInfoShown = true;
            };
            while (!heroInfoShown)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Same pattern as ShowHeroReceiving, for an item with a fresh ItemProgress built from its
        /// settings; in the tutorial, the confirm button shows the equip text.
        /// </summary>
        IEnumerator ShowItemReceiving(ItemSettings item, bool isTutorial)
        {
            InventoryItemInfoWindow itemInfoWindow = Instantiate(WindowPrefabs.Instance.inventoryItemInfoWindow);
            itemInfoWindow.Build(item, new ItemProgress(item), null);

            if (isTutorial)
            {
                itemInfoWindow.SetConfirmButtonText(Localization.Localizer.Instance.Localize("heroes equip"));
            }

            yield return new WaitForEndOfFrame();
            Animator animator = itemInfoWindow.GetComponent<Animator>();
            animator.SetTrigger(itemReceivingTriggier);

            Sounds.PlaySound("recieve_items_stretched", 0f, 0.35f, null);

            bool itemInfoShown = false;
            itemInfoWindow.Closed += () =>
            {
                itemInfoShown = true;
            };
            while (!itemInfoShown)
            {
                yield return null;
            }
        }

        /// <summary>
        /// True only for a non-null reward with no converted heroes, items, gold or diamonds but
        /// some glory, for example a reward of just 20 glory. Chests are not looked at. Such
        /// entries get no reward slot.
        /// </summary>
        private bool IsRewardContainsOnlyGlory(Local.Reward reward)
        {
            if (reward != null)
                return  ((reward.HeroesConverted == null || reward.HeroesConverted.Length < 1) &&
                         (reward.Items == null || reward.Items.Length < 1) && 
                         (reward.Gold < 1) && (reward.Diamond < 1)) && (reward.Glory > 0);
            return false;
        }

        /// <summary>
        /// Shows the event block in place of the standard one and subscribes to its state, close
        /// and start-battle events, removing each handler first so that repeated calls keep one
        /// subscription each. It then shows the last started event, requests its progress and marks
        /// the block as being after a battle.
        /// </summary>
        private void ShowRewardsAndLootForEvent()
        {
            this.blockInfoEvent.gameObject.SetActive(true);
            this.blockInfoStandard.gameObject.SetActive(false);

            // ## Заинтересованные объекты
            blockInfoEvent.EventStateChanged -= OnEventStateChanged;
            blockInfoEvent.EventStateChanged += OnEventStateChanged;

            blockInfoEvent.NeedClose -= OnEventEnd;
            blockInfoEvent.NeedClose += OnEventEnd;

            blockInfoEvent.NeedStartBattle -= StartEventBattle;
            blockInfoEvent.NeedStartBattle += StartEventBattle;
            // ## Заинтересованные объекты

            var settings = EventsController.Instance.LastStartedEventInfo;
            blockInfoEvent.Show(settings.Type, settings.EventId);

            // Собщить серверу, что игрок достунил экрана для ивента (для логов).
            HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.RequestProgressForEvent(settings.EventId);

            blockInfoEvent.IsAfterBattle = true;
        }

        /// <summary>
        /// Adds one slot for each non-empty reward entry that is not only glory, then the PvP chest
        /// slot.
        /// </summary>
        private void ShowRewardsAndLootForPvp()
        {
            blockInfoEvent.gameObject.SetActive(false);
            blockInfoStandard.gameObject.SetActive(true);

            if (PlayerProgress.Instance.LastReward != null)
            {
                foreach (var reward in PlayerProgress.Instance.LastReward)
                {
                    if (reward != null && !reward.IsEmpty && !IsRewardContainsOnlyGlory(reward))
                    {
                        var rewardSlot = Instantiate(rewardSlotShowerPrefab);
                        rewardSlot.transform.SetParent(rewardSlotRoot, false);
                        rewardSlot.BuildForReward(reward, false, false, false, true);
                    }
                }
            }

            ShowPvpChestInRewards();
        }

        /// <summary>
        /// Adds a chest slot for the treasury slot reported by the last PvP game end. It does
        /// nothing when the result has no treasury info, and logs an error when the game-end info
        /// or the slot's chest is missing.
        /// </summary>
        private void ShowPvpChestInRewards()
        {
            var lastGameEndInfo = this.lastOnlineGameEndInfo;
            if (lastGameEndInfo != null)
            {
                Protocol.PvP.GameEnd.RewardInfo rewardInfo = lastGameEndInfo.Reward;
                if (rewardInfo == null || rewardInfo.Treasury == null)
                {
                    return;
                }

                TreasureChestSettings chestSettings = SingletonMonoBehaviour<TreasuryController>.Instance.GetChestSettingsInSlot(rewardInfo.Chest);

                if (chestSettings != null)
                {
                    var rewardSlot = Instantiate(rewardSlotShowerPrefab);
                    rewardSlot.transform.SetParent(rewardSlotRoot, false);

                    // Это состояние доступности сундука экрана. Тут хочу показать доступный сундук награждения с кнопкой без обратного отсчета.
                    rewardSlot.BuildForChest(chestSettings.Id, rewardInfo.Chest, false, false, false, true);
                }
                else
                {
                    Debug.LogErrorF("chest if slot {0} is NULL", rewardInfo.Chest);
                }
            }
            else
            {
                Debug.LogErrorF("Last game end info is NULL");
            }
        }

        /// <summary>
        /// Adventure rewards. Without current battle info, it lists the LastReward entries the way
        /// the PvP flow does. With battle info, reward i belongs to star i+1, and afterwards the
        /// battle is reported to analytics along with any rise in total stars and completed
        /// battles.
        /// </summary>
        private void ShowRewardsAndLoot()
        {
            this.blockInfoEvent.gameObject.SetActive(false);
            this.blockInfoStandard.gameObject.SetActive(true);

            // Проверить наличие ифнормации по бою
            if (SingletonBehaviour<InstancesSystem>.Instance == null || SingletonBehaviour<InstancesSystem>.Instance.CurrentBattleInfo == null)
            {
                // Assumes LastReward is not null; an empty list hides the slot root.
                if (PlayerProgress.Instance.LastReward.Count < 1)
                {
                    rewardSlotRoot.gameObject.SetActive(false);
                    return;
                }

                foreach (var reward in PlayerProgress.Instance.LastReward)
                {
                    if (reward != null && !reward.IsEmpty && !IsRewardContainsOnlyGlory(reward))
                    {
                        var rewardSlot = Instantiate(rewardSlotShowerPrefab);
                        rewardSlot.transform.SetParent(rewardSlotRoot, false);
                        rewardSlot.BuildForReward(reward, false, false, false, true);
                    }
                }

                return;
            }

            var battleInfo = SingletonBehaviour<InstancesSystem>.Instance.CurrentBattleInfo;
            // Star counts are turned into the highest reward index they cover, so 2 stars cover
            // indices 0 and 1.
            var battleStars = battleInfo.Stars - 1;
            var battlePreviousStars = battleInfo.PreviousStars - 1;

            // Отобразить сетки с сундуками.
            for (int i = 0, count = SingletonBehaviour<InstancesSystem>.Instance.CurrentBattleInfo.GetRewardInfosCount(); i < count; ++i)
            {
                Local.Reward reward = SingletonBehaviour<InstancesSystem>.Instance.CurrentBattleInfo.GetRewardInfoByIndex(i);

                bool isChest = reward.TreasureChests != null && reward.TreasureChests.Length > 0;

                // A reward is locked when its index is at or past this attempt's stars, and
                // received when it is below the previous best. Example: Stars 2 and PreviousStars
                // 1 give index 0 received, index 1 newly earned and index 2 locked.
                bool isLocked = battleStars < i;
                bool isReceived = battlePreviousStars >= i;

                // Нужно отображать сундуки которые есть не зависимо от того, проходили ли их раньше и есть ли звезда.

                if (isChest)
                {
                    // Chest rewards follow their own rules: received once the chest was taken, and
                    // locked while a lost chest is pending or when it was not taken and the last
                    // attempt's stars do not reach this index.
                    isReceived = battleInfo.ChestTaken;
                    isLocked = SingletonMonoBehaviour<TreasuryController>.Instance.LastLostTreasuryChest != null ||
                               (!isReceived && battleInfo.LastAttemptStars - 1 < i);
                    // Runs on Coroutiner, and the slot is added only after the chest result wait,
                    // so the chest slot can appear after the other slots.
                    Coroutiner.StartCoroutine(ShowPveChestInRewards(reward, isLocked, isReceived));
                }
                else
                {
                    if (reward == null || reward.IsEmpty || IsRewardContainsOnlyGlory(reward))
                    {
                        continue;
                    }

                    var rewardSlot = Instantiate(rewardSlotShowerPrefab);
                    rewardSlot.transform.SetParent(rewardSlotRoot, false);
                    rewardSlot.BuildForReward(reward, isLocked, isReceived, false, true);
                }
            }
            GameAnalyticsTracker.EndBattlePvE(StateAdventure.ComputeBattleNumber(battleInfo), battleInfo.LastAttemptStars);

            // The totals are recorded before the refresh, so only increases are reported.
            int prevStarCount = StateAdventure.TotalStarsCount;
            int prevCompletedBattles = StateAdventure.TotalCompletedBattles;

            StateAdventure.RefreshAdventureStatistics();

            if (prevStarCount < StateAdventure.TotalStarsCount)
            {
                GameAnalyticsTracker.ChangeAmountStarsPvE(StateAdventure.TotalStarsCount);
            }
            if (prevCompletedBattles < StateAdventure.TotalCompletedBattles)
            {
                GameAnalyticsTracker.ChangeAmountCompletedBattlesPvE(StateAdventure.TotalCompletedBattles);
            }
        }

        /// <summary>
        /// Waits for the adventure chest result, then adds its slot. The loop runs while neither
        /// the treasury controller nor this screen has the result, the chest is neither locked nor
        /// received, and either 3 seconds have not passed or the last connection succeeded. With a
        /// good connection it waits for the result without a time limit.
        /// </summary>
        private IEnumerator ShowPveChestInRewards(Local.Reward rew, bool isLocked, bool isChecked)
        {
            if (rew == null)
            {
                yield break;
            }

            // Пришел запрос от сервера о том, удачный ли результат попытки доступа к сундуку
            // В случае с ошибкой соединения с сервером решить, что сундук в состоянии LOCKED
            // В случае если сундук слот не найден
            Debug.Log("Waiting for chest...");
            float delay = 3;
            while (!SingletonMonoBehaviour<TreasuryController>.Instance.IsPvEChestResultReceived && !this.IsPvEChestResultReceived && !isLocked && !isChecked
                    && (!(delay < 0) || HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsLastConnectionSuccess))
            {
                yield return null;
                // Unscaled time is used, so a paused time scale does not stop the countdown.
                delay -= Time.unscaledDeltaTime;
            }
            this.IsPvEChestResultReceived = false; // обнуляем для последующего боя
            // Timed out with no connection, so the chest is shown locked.
            if (delay < 0 && !HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsLastConnectionSuccess)
            {
                isLocked = true;
                Debug.Log("Locked chest state after delay");
            }

            TreasureChestSettings chest = rew.TreasureChests[0];
            // A negative slot means the chest is not in the treasury, which locks it unless it was
            // already received.
            int slot = SingletonMonoBehaviour<TreasuryController>.Instance.GetLastSlotWithId(chest.Id);
            if (slot < 0 && !isChecked)
            {
                isLocked = true;
            }

            // Locked or received chests show the reward's own settings; otherwise the chest in the
            // found slot is shown. A locked chest is passed with slot -999.
            TreasureChestSettings chestInSlot = isLocked || isChecked ? chest : SingletonMonoBehaviour<TreasuryController>.Instance.GetChestSettingsInSlot(slot);
            Debug.Log("Chest in slot: " + chestInSlot);
            if (chestInSlot != null)
            {
                var rewardSlot = Instantiate(rewardSlotShowerPrefab);
                rewardSlot.transform.SetParent(rewardSlotRoot, false);
                rewardSlot.BuildForChest(chestInSlot.Id, isLocked ? -999 : slot, isLocked, isChecked, false, true);
            }
            else
            {
                Debug.LogErrorF("chest if slot {0} is NULL", slot);
            }
        }

        /// <summary>
        /// Builds the rank-up window if it was created. The result may be null, and the caller
        /// waits for the window to be destroyed.
        /// </summary>
        private RankUpWindow OpenRankUpWindow()
        {
            var window = Instantiate(WindowPrefabs.Instance.rankUpWindowPrefab);
            if (window == null)
            {
                Debug.LogWarning("OpenRankUpWindow failed : Instantiate(rankUpWindowPrefab) returned null");
            }
            else
            {
                window.Build();
            }
            return window;
        }

        /// <summary>
        /// Releases the screen once the reward sequence ends. The first time, it runs the
        /// RewardInfo tutorial instead and returns, then calls itself again once that tutorial is
        /// finished. Tutorial states get a reduced set of buttons; otherwise the buttons depend on
        /// the flow and the stars.
        /// </summary>
        private void EnableClose()
        {
            List<GameAnalyticsTracker.TutorialSteps> analyticsSteps = null;
            if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.RewardInfo))
            {
                // The standard info block is highlighted with the glory text in a bottom panel.
                // The callback given to Highlight moves the highlight to the reward object with
                // the reward text. Finishing that panel marks RewardInfo as shown, resets the
                // highlight and calls EnableClose again once the panel is hidden, this time
                // skipping this branch.
                SingletonMonoBehaviour<TutorialHighlight>.Instance.Highlight(this.blockInfoStandard.gameObject,
                    UIHelper.FindRootCanvas(this.gameObject), delegate
                    {
                        SingletonMonoBehaviour<TutorialHighlight>.Instance.Highlight(rewardObject,
                            UIHelper.FindRootCanvas(this.gameObject));
                        // The lambda captures analyticsSteps and assigns the step 9 list when it
                        // runs; the step 7 list set below goes to the bottom panel.
                        analyticsSteps = new List<GameAnalyticsTracker.TutorialSteps>()
                        {
                            GameAnalyticsTracker.TutorialSteps.TutorialStep9
                        };
                        TutorialPanel.Show(rewardObject, delegate
                        {
                            TutorialTriggers.Showed(TutorialTriggers.TutorialType.RewardInfo);
                            SingletonMonoBehaviour<TutorialHighlight>.Instance.Reset();
                            TutorialPanel.Hide(delegate
                            {
                                EnableClose();
                            });
                            GameAnalyticsTracker.TutorialStep(GameAnalyticsTracker.TutorialSteps.TutorialStep8);
                        }, tutAboutReward, analyticsSteps);
                    });

                analyticsSteps = new List<GameAnalyticsTracker.TutorialSteps>()
                {
                    GameAnalyticsTracker.TutorialSteps.TutorialStep7
                };
                TutorialPanel.ShowBottom(panelObject, delegate
                {
                    SingletonMonoBehaviour<TutorialHighlight>.Instance.Reset();
                }, tutAboutGlory, analyticsSteps);
                return;
            }

            switch (PlayerProgress.Instance.Tutorial.CurrentState)
            {
                // During the first tutorial battle, only the next-battle button works.
                case Tutorial.State.FirstBattle:
                    EnableButtons(false, goToSquadButton, backButton, replayButton1);
                    EnableButtons(true, goToBattleButton);
                    this.IsRewardsShowed = true;
                    return;
                case Tutorial.State.SecondBattle:
                case Tutorial.State.FinalWords:
                    // After a tutorial battle, only the highlighted squad button works; its panel
                    // ends in GoToSquadScreen, which goes to Hub in these states. IsRewardsShowed
                    // stays false on this path.
                    if (StateAdventure.LastIsTutorial)
                    {
                        EnableButtons(true, goToSquadButton);
                        EnableButtons(false, backButton);
                        checkLifesInUpdate = false;
                        EnableButtons(checkLifesInUpdate, goToBattleButton, replayButton1);
                        SingletonMonoBehaviour<TutorialHighlight>.Instance.Highlight(goToSquadButton.gameObject, UIHelper.FindRootCanvas(this.gameObject));
                        analyticsSteps = new List<GameAnalyticsTracker.TutorialSteps>()
                        {
                            GameAnalyticsTracker.TutorialSteps.TutorialStep15
                        };
                        TutorialPanel.Show(goToSquadButton.gameObject, delegate
                        {
                            SingletonMonoBehaviour<TutorialHighlight>.Instance.Reset();
                            TutorialPanel.Hide(delegate { GoToSquadScreen(); });
                        }, tutSecondBattle, analyticsSteps, true, TutorialPanel.TutorialActionType.onEnd, null);
                        return;
                    }
                    break;
            }

            // Screens that are not events: the squad button follows whether the heroes collection
            // is unlocked, and back and next battle are on. Replay needs a current battle outside
            // the event flow and fewer stars than star slots. Example: 3 slots and 2 stars allow a
            // replay, while 3 stars do not; PvP counts as 0 stars.
            if (blockInfoEvent.EventInfoSettings == null)
            {
                EnableButtons(PlayerProgress.Instance.Info.HeroesCollection, goToSquadButton);
                EnableButtons(true, backButton, goToBattleButton);
                int ratableStars = (StateManager.CurrentState == StateManager.State.BattleReward) ? LastPvEBattleInfo.LastAttemptStars : 0;
                int maximumStars = starSlots.Length;
                bool canReplay = (SingletonBehaviour<InstancesSystem>.Instance.CurrentBattleInfo != null &&
                    StateManager.CurrentState != StateManager.State.BattleRewardEventPvP && ratableStars < maximumStars);
                EnableButtons(canReplay, replayButton1);
            }

            this.IsRewardsShowed = true;
        }

        /// <summary>
        /// Called by the event block. A battle that cannot start blocks the GUI, and a battle that
        /// can start stops the event timeout and unblocks it. IsBattleStarted is read first because
        /// BlockGUI overwrites it. If no battle was started, back is enabled so the player can
        /// leave.
        /// </summary>
        private void OnEventStateChanged(bool canStartBattle)
        {
            bool wasBattleStarted = this.blockInfoEvent.IsBattleStarted;

            // Блокируем любые взаимодействия с интервейсом если была начата битва в событии. Не важно, можно ее начать или нет (если не хватило жизней).
            this.BlockGUI(!canStartBattle);
            if (canStartBattle)
            {
                // Можно начать ивент бой, остановить рутину(таймер) по перерисовки окна для перехода в менюшку
                ResetWaitEventProgressRoutine();
            }
            else
            {
                if (!wasBattleStarted)
                {
                    EnableButtons(true, backButton);
                }
            }
        }

        /// <summary>
        /// The event is over: stops the timeout and leaves only the back button enabled.
        /// </summary>
        private void OnEventEnd()
        {
            ResetWaitEventProgressRoutine();

            EnableButtons(false, goToSquadButton, goToBattleButton, blockInfoEvent.BuyAttemptsButton);
            EnableButtons(true, backButton);
        }

        void GetReward()
        {
            Hide();
        }

        /// <summary>
        /// Polls every frame until LoadingPvP is current, waits for the end of that frame, then
        /// calls OnStartSearchClick on its LoadingPvP component.
        /// </summary>
        IEnumerator AutoStartSearchPVP()
        {
            // Ждем пока окно загрузится
            while (StateManager.CurrentState != StateManager.State.LoadingPvP)
            {
                yield return null;
            }
            yield return new WaitForEndOfFrame();
            StateManager.Current.GetComponent<LoadingPvP>().OnStartSearchClick();
            yield return null;
        }

        /// <summary>
        /// Handler for the right button; the not-enough-lives dialog can also run it again.
        /// </summary>
        void GoToNextBattleOrReplay()
        {
            var isLegitBattle = PlayerProgress.Instance.Tutorial.IsComplete;
            // Before the tutorial is complete and while PvE2 has not been shown, the button blocks
            // the GUI, hides the screen and forces the Map state.
            if (!isLegitBattle && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvE2))
            {
                this.BlockGUI();
                Hide();
                StateManager.SetState(StateManager.State.Map, true);
                return;
            }

            var curState = StateManager.CurrentState;

            // Ignored while a state switch is running, or when lives are short outside the event
            // flow; HasNotEnoughLifes then opens its dialog.
            if (StateManager.IsSwitching || (curState != StateManager.State.BattleRewardEventPvP && this.HasNotEnoughLifes()))
            {
                return;
            }

            // The GUI is blocked before the branch for each flow; a branch whose request is
            // refused unblocks it again.
            BlockGUI();

            switch (curState)
            {
                case StateManager.State.BattleRewardPvP:
                    // PvP checks the treasury slots first. On approval it goes to LoadingPvP and
                    // starts the search through Coroutiner; on refusal it unblocks the GUI.
                    SingletonMonoBehaviour<TreasuryController>.Instance.CheckSlotsBeforeBattle(delegate(bool approved)
                    {
                        if (approved)
                        {
                            StateManager.SetState(StateManager.State.LoadingPvP);
                            Coroutiner.StartCoroutine(AutoStartSearchPVP());
                        }
                        else
                        {
                            BlockGUI(false);
                        }
                    }, true);
                    break;
                case StateManager.State.BattleRewardEventPvP:
                    StartEventBattle();
                    break;
                default:
                    this.SetUpNextBattleButton();
                    break;
            }
        }

        /// <summary>
        /// Blocks the GUI and hands the start over to the event block; it is also subscribed to the
        /// block's NeedStartBattle.
        /// </summary>
        void StartEventBattle()
        {
            BlockGUI();
            this.blockInfoEvent.StartEventBattle();
        }

        /// <summary>
        /// Replays the current adventure battle after the lives and switching checks, or hides the
        /// screen when no battle is current.
        /// </summary>
        void ReplayBattle()
        {
            if (this.HasNotEnoughLifes())
            {
                return;
            }

            if (StateManager.IsSwitching)
            {
                return;
            }

            var lastBattleInfo = this.LastPvEBattleInfo;
            if (lastBattleInfo == null)
            {
                Hide();
                return;
            }

            StateAdventure.StartBattleByInfo(lastBattleInfo);
        }

        /// <summary>
        /// PvP costs PvpActivationCostLifes and every other flow costs 1. When lives are short, it
        /// opens the not-enough-lives dialog and returns true. If the dialog then closes with
        /// enough lives, not by going to the Bank and not for lack of money, it runs
        /// GoToNextBattleOrReplay again. Example: cost 2 with 1 life opens the dialog; after buying
        /// lives up to 3, closing it retries.
        /// </summary>
        bool HasNotEnoughLifes()
        {
            var lifesCost = StateManager.CurrentState == StateManager.State.BattleRewardPvP ? 
                PlayerSettings.Instance.PvpActivationCostLifes : 1;
            if (PlayerProgress.Instance.Lifes < lifesCost)
            {
                var window = Instantiate(WindowPrefabs.Instance.notEnoughLifesDialogPrefab);
                if (window != null)
                {
                    window.Show();
                    window.Closed += () =>
                    {
                        if (PlayerProgress.Instance.Lifes >= lifesCost && window.ClosedByState != StateManager.State.Bank && !window.IsClosedDueToNoMoney)
                        {
                            this.GoToNextBattleOrReplay();
                        }
                    };
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Next adventure battle: after a loss the current battle is replayed, and after a win the
        /// next one starts. With no next battle, a last area opens the no-more-areas window and an
        /// incomplete area opens the unlock window with the collected and required stars; a
        /// completed area falls through to Hide.
        /// </summary>
        private void SetUpNextBattleButton()
        {
            var battleToStart = this.LastPvEBattleInfo;
            if (IsLastBattleWin)
            {
                battleToStart = StateAdventure.NextBattleInfo;
                if (battleToStart == null)
                {
                    if (this.LastPvEBattleInfo.Instance.Area.Next == null)
                    {
                        var win = Instantiate(WindowPrefabs.Instance.universalConfirmWindowPrefab);
                        if (win != null)
                        {
                            win.ShowNoMoreArea();
                            BlockGUI(false);
                            return;
                        }
                    }
                    else
                    {
                        Area area = this.LastPvEBattleInfo.Instance.Area;
                        if (!area.IsCompleted(PlayerProgress.Instance))
                        {
                            var win = Instantiate(WindowPrefabs.Instance.unlockNewAreaWindow);
                            if (win != null)
                            {
                                win.Build(StateAdventure.ComputeCollectedStarsCount(area), area.StarsCountToComplete, area.Next, area);
                                win.Closed += () =>
                                {
                                    BlockGUI(false);
                                };
                            }

                            return;
                        }
                    }
                }
            }

            if (battleToStart == null)
            {
                Hide();
                return;
            }

            // A chest on the target battle that has not been taken needs the treasury. Offline, a
            // warning window still lets the player start on confirm; online, the slots are checked
            // first.
            TreasureChestSettings chest = battleToStart.SearchChestInReward();
            bool isChestOnLastBattle = chest != null && !battleToStart.ChestTaken;
            int chestId = chest != null ? chest.Id : -1;

            if (isChestOnLastBattle)
            {
                // Пробуем захватить слот и получить инфо о слотах
                if (!HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsLastConnectionSuccess)
                {
                    var win = Instantiate(WindowPrefabs.Instance.treasureChestWarning);
                    win.SetUpTurnOnInternet(chestId);
                    win.Confirm += () =>
                    {
                        StateAdventure.StartBattleByInfo(battleToStart);
                    };
                    win.Closed += () =>
                    {
                        BlockGUI(false);
                    };
                    return;
                }

                SingletonMonoBehaviour<TreasuryController>.Instance.CheckSlotsBeforeBattle(delegate(bool approved)
                {
                    if (approved)
                    {
                        StateAdventure.StartBattleByInfo(battleToStart);
                    }
                    else
                    {
                        BlockGUI(false);
                    }
                }, false);
            }
            else
            {
                StateAdventure.StartBattleByInfo(battleToStart);
            }
        }

        void GoToSquadScreen()
        {
            // After a tutorial battle in the SecondBattle or FinalWords state it returns to Hub;
            // every other case opens Heroes.
            switch (PlayerProgress.Instance.Tutorial.CurrentState)
            {
                case Tutorial.State.FinalWords:
                    if (StateAdventure.LastIsTutorial)
                    {
                        StateManager.SetState(StateManager.State.Hub);
                        return;
                    }
                    else
                    {
                        // Переходим в экран взаимодействия с отрядом
                        break;
                    }
                case Tutorial.State.SecondBattle:
                    if (StateAdventure.LastIsTutorial)
                    {
                        StateManager.SetState(StateManager.State.Hub);
                        return;
                    }
                    else
                    {
                        // Переходим в экран взаимодействия с отрядом
                        break;
                    }
                default:
                    // Переходим в экран взаимодействия с отрядом
                    break;
            }

            StateManager.SetState(StateManager.State.Heroes);
        }

        /// <summary>
        /// Disables or re-enables the squad, back, next-battle and buy-attempts buttons plus the
        /// treasury and reward panels, and blocks taps on heroes. It also stores the flag in
        /// blockInfoEvent.IsBattleStarted, which OnEventStateChanged reads.
        /// </summary>
        public void BlockGUI(bool block = true)
        {
            this.TapOnHeroEnabled = !block;
            EnableButtons(!block, goToSquadButton, backButton, goToBattleButton, blockInfoEvent.BuyAttemptsButton);

            if (treasuryPanel != null && treasuryPanel.gameObject != null)
                DisableUI.SetEnabled(treasuryPanel.gameObject, !block, true, true);
            if (rewardPanel != null && rewardPanel.gameObject != null)
                DisableUI.SetEnabled(rewardPanel.gameObject, !block, true, true);

            this.blockInfoEvent.IsBattleStarted = block;
        }
    }
}
