/*
 * Shows a dialog about an event starting or ending, a win or lose result, or a unique-hero offer.
 * ShowNotification, ShowWinWindow and ShowLoseWindow each run ConstructBaseAppearance to set the
 * theme colour, texts, banner, button labels and rating block. The bottom is then filled either
 * with one reward slot per reward part or with the unique-hero block and its countdown. DoAwake
 * closes other windows and subscribes UpdateRewards to EventsController, so fresh event info can
 * rebuild a shown notification with the server's group. Update starts the banner download once and
 * ticks the countdown, a coroutine closes the dialog when a tutorial panel appears, and Close
 * removes both event subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Game.Settings;
using HAPClient.Progress;
using HAPClient;
using Local;
using Localization;
using Match3.Common;
using UI;
using UI.Bank;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;
using Reward = Local.Reward;
using EventType = Game.Settings.EventType;

namespace GameEvent
{
    /// <summary>
    /// Панель с информацией об окончании или начале события.
    /// </summary>
    public class EventNotificationScreen : ConfirmDialog
    {
        /// <summary>
        /// Banner name loaded from event_banners as the waiting sprite when the event's
        /// PrimaryImageName has no local texture.
        /// </summary>
        public const string DEFAULT_PRIMARY_SPRITE_NAME = "event_image";

        [SerializeField]
        private Text titleLabel;

        [SerializeField]
        private Text[] descriptionLabels;

        [SerializeField]
        private NotificationImageView eventImageView;

        [SerializeField]
        private GameObject bottomWithRewards;

        [SerializeField]
        private GameObject bottomWithoutRewards;

        [SerializeField]
        private Image titleBackground;

        [SerializeField]
        private Image descrBackground;

        [SerializeField]
        private RectTransform rewardSlotRoot;

        [SerializeField]
        private RewardSlotShower rewardSlotShowerPrefab;

        [SerializeField]
        private RectTransform windowRectTransform;

        [SerializeField]
        private Button confirmButtonWithoutRewards;

        [SerializeField]
        private GameObject rewardLabelGroupGameObject;

        [SerializeField]
        private GameObject uniqueHeroGroupGameObject;

        [SerializeField]
        private Text unqiueHeroNameLabel;

        [SerializeField]
        private Text uniqueHeroSetNameLabel;

        [SerializeField]
        private Text uniqueHeroConditionLabel;

        [SerializeField]
        private Transform uniqueHeroIconRoot;

        [SerializeField]
        protected Transform playerRatingRoot;

        [SerializeField]
        protected RatingPlayerItem playerRatingBlockPrefab;

        [SerializeField]
        private Sprite bigBossResultSprite;

        [SerializeField]
        private Sprite invasionResultSprite;

        [SerializeField]
        private Sprite pvpResultSprite;

        // flag
        [SerializeField]
        private GameObject backgroundFlagGameObject;

        // paper
        [SerializeField]
        private GameObject backgroundPaperGameObject;

        // you got
        [SerializeField]
        private Text textYouGet;

        /// <summary>
        /// Позиция при отсутствии наград.
        /// </summary>
        [SerializeField]
        private Vector3 noRewardPosition = Vector3.zero;

        /// <summary>
        /// Remote banner URL still to be requested. SetBannerOptions sets it, clears it when a
        /// local banner exists, and Update reads it.
        /// </summary>
        private string imageUrl;

        /// <summary>
        /// Метки кнопок события. Кнопки переименовываются в отдельных случаях.
        /// </summary>
        [SerializeField]
        private Text[] buttonsLabels = new Text[0];

        /// <summary>
        /// Starts true, so LateUpdate leaves the window alone until ConstructRewards gets an empty
        /// reward list. From then on LateUpdate pins the window to noRewardPosition every frame.
        /// </summary>
        private bool rewardsExists = true;

        /// <summary>
        /// Makes Update send the URL request only once, even though imageUrl stays set afterwards.
        /// </summary>
        private bool isImageLoadingStarted;

        /// <summary>
        /// True while the unique-hero countdown runs. ConstructUniqueHeroInfoBlock sets it, and
        /// UpdateUniqueHeroBlock clears it when the stock is not positive.
        /// </summary>
        private bool isUniqueHeroWindow;

        /// <summary>
        /// UTC deadline of the unique-hero deal; Update closes the window once it is reached.
        /// </summary>
        private DateTime eventExpirationTime = default(DateTime);

        /// <summary>
        /// Server stock of the unique hero. It is -1 until UpdateUniqueHeroBlock reads a value, and
        /// Update shows dashes while it is not positive.
        /// </summary>
        private long uniqueHeroEventLimit;

        /// <summary>
        /// Localized format with {0} for the time left and {1} for the stock.
        /// </summary>
        private string uniqueHeroLimitTextPattern;

        /// <summary>
        /// Pool of slot views kept across ConstructRewards calls, so repeated rebuilds reuse slots
        /// instead of instantiating new ones.
        /// </summary>
        private List<RewardSlotShower> SlotShowers = new List<RewardSlotShower>();

        private BankItemSettings bankItemInfo;

        private RatingPlayerItem playerRatingBlock;

        private NotificationsTexturesController texController;
        /// <summary>
        /// Arguments of the last ShowNotification call, kept so UpdateRewards can rebuild the same
        /// notification when new event info arrives.
        /// </summary>
        private NotificationSettings reminderInfo;
        private bool isEventFinished;
        private NotificationsTexturesController newTexController;
        /// <summary>
        /// Latest info received from EventsController. Once set, its Group replaces the group
        /// passed to ShowNotification.
        /// </summary>
        private EventActualInfo actualEventInfo;
        /// <summary>
        /// Sends the progress request only once, because every matching update re-enters
        /// ShowNotification.
        /// </summary>
        private bool eventUpdateRequested;

        private void Start()
        {
            // Closes this window once a tutorial panel is shown; see CheckTutorialShowing.
            StartCoroutine(CheckTutorialShowing());
        }

        protected override void DoAwake()
        {
            // Runs first, so every open window except event notifications, blocking windows and
            // text dialogs is closed before base setup.
            CloseNonEventWindows();

            base.DoAwake();
            // Removing before adding leaves at most one subscription of this handler from this
            // instance.
            EventsController.Instance.EventActualInfoUpdated -= UpdateRewards;
            EventsController.Instance.EventActualInfoUpdated += UpdateRewards;
        }

        /// <summary>
        /// Stores the info in every case. ShowNotification is only called again when a notification
        /// was already shown for the same event id, and it then takes actualInfo.Group, so the
        /// rewards switch to the player's current group. Before the first ShowNotification,
        /// reminderInfo is null and nothing is rebuilt.
        /// </summary>
        private void UpdateRewards(EventActualInfo actualInfo)
        {
            actualEventInfo = actualInfo;
            if (this.reminderInfo != null && actualInfo != null && actualInfo.EventId == this.reminderInfo.TargetEventId)
            {
                ShowNotification(this.reminderInfo, isEventFinished, this.newTexController, actualInfo.Group);
            }
        }

        private void CloseNonEventWindows()
        {
            if (AllWindows.Count < 1)
            {
                return;
            }

            // The loop enumerates this snapshot rather than AllWindows itself while it closes
            // windows. The Stack constructor pushes in order, so windows are visited from the last
            // in AllWindows to the first.
            var windows = new Stack<BaseWindow>(AllWindows);
            var toClose = windows.Where((w) => w != null &&
                                          w.GetComponent<EventNotificationScreen>() == null && 
                                          w.GetComponent<BlockingWindow>() == null && 
                                          w.GetComponent<TextDialog>() == null);
            foreach(var window in toClose)
            {
                window.Close();
            }
        }

        // Update is called once per frame
        private void Update()
        {
            // imageUrl is null when a local banner was found, so no request is made in that case.
            if (!isImageLoadingStarted && imageUrl != null)
            {
                eventImageView.RequestImageByUrl(imageUrl);
                isImageLoadingStarted = true;
            }

            if (isUniqueHeroWindow)
            {
                DateTime now = DateTime.UtcNow;
                var leftExpirationTime = eventExpirationTime - now;
                // Closes as soon as the deadline is reached or has passed, before any label is
                // written.
                if (leftExpirationTime.TotalSeconds.CompareTo(0) <= 0)
                {
                    Close();
                    return;
                }

                // Example: with 1 day 2 h 3 min 4 s left and a stock of 5, the time reads
                // 01:02:03:04 and the pattern receives that string and 5. While the stock is not
                // positive, the time is --:--:--:-- and the count is "-".
                string timeString = uniqueHeroEventLimit > 0 ? string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", leftExpirationTime.Days, leftExpirationTime.Hours, leftExpirationTime.Minutes, leftExpirationTime.Seconds) : "--:--:--:--";
                uniqueHeroConditionLabel.text = uniqueHeroEventLimit > 0 ? string.Format(uniqueHeroLimitTextPattern, timeString, uniqueHeroEventLimit) : string.Format(uniqueHeroLimitTextPattern, timeString, "-");
            }
        }

        private void LateUpdate()
        {
            if (!rewardsExists)
            {
                // LateUpdate runs after every Update in the frame, so this position wins over any
                // set earlier in the same frame.
                this.windowRectTransform.localPosition = noRewardPosition;
            }
        }

        public override void Close()
        {
            // Both handlers are removed before base.Close, so no later update or stock callback
            // reaches this window.
            BankItem.UniqueSkuUpdated -= UpdateUniqueHeroBlock;
            EventsController.Instance.EventActualInfoUpdated -= UpdateRewards;
            base.Close();
        }

        protected override void InitButtons()
        {
            base.InitButtons();

            // Adds every pooled reward slot present when InitButtons runs to ButtonsToBlock, next
            // to the base buttons.
            if (SlotShowers != null)
            {
                foreach (var slot in SlotShowers)
                {
                    ButtonsToBlock.Add(slot.gameObject);
                }
            }
        }

        /// <summary>
        /// Builds a start or end reminder. It passes not-failed and no rating (place and result
        /// -1), so the button reads take reward when finished and go to otherwise.
        /// </summary>
        public void ShowNotification(NotificationSettings reminderInfo, bool isEventFinished,
                                     NotificationsTexturesController newTexController, int eventGroup)
        {
            ConstructBaseAppearance(isEventFinished, false, false, false, -1L, -1L, newTexController, reminderInfo);

            this.reminderInfo = reminderInfo;
            this.isEventFinished = isEventFinished;
            this.newTexController = newTexController;
            
            // Server info overrides the caller's group, which is also why UpdateRewards re-calls
            // this method.
            if (actualEventInfo != null)
            {
                eventGroup = actualEventInfo.Group;
            }

            // eventGroup must be a valid key or index of Groups. The Select is lazy, so every Any,
            // First or foreach below builds new Reward objects from the settings.
            var rewards = reminderInfo.Groups[eventGroup].Rewards
                                      .Select(item => new Reward(item.Gold, item.Glory, item.MaxTurns,
                                                                 item.Diamond, item.Items, item.Heroes, item.TreasureChests));
            // A UniqueSku event uses the unique-hero layout only when some reward hero is not
            // buyable; otherwise it gets the normal slot list.
            var isUniqueBankEvent = reminderInfo.TargetEventType == EventType.UniqueSku && 
                                    rewards.Any(r => r.HeroesConverted.Any(h => !h.IsBuyable));
            if (isUniqueBankEvent)
            {
                ConstructUniqueHeroInfoBlock(reminderInfo.TargetEventId, rewards);
            }
            else
            {
                ConstructRewards(rewards);
            }

            if (!eventUpdateRequested)
            {
                ClientProgress.Instance.RequestProgressForEvent(reminderInfo.TargetEventId);
                eventUpdateRequested = true;
            }

            // Bank events relabel textYouGet with the "you get" key.
            if (reminderInfo.TargetEventType == EventType.Bank)
            {
                Localizer.LocalizeAndShow(textYouGet, "you get");
            }
        }

        public void ShowWinWindow(NotificationSettings reminderInfo, long place, long scores, NotificationsTexturesController newTexController, IEnumerable<Reward> rewards)
        {
            // Finished and not failed: the button reads take reward, and the rating shows place
            // and scores unless the event is a Bank event.
            ConstructBaseAppearance(isEventFinished: true, isFailed: false, isFailedByPlayer: false, isNeedShowPlayerRating: true, 
                                    place: place, result: scores, newTexController: newTexController, reminderInfo: reminderInfo);

            ConstructRewards(rewards);
        }

        public void ShowLoseWindow(NotificationSettings reminderInfo, bool isFailedByPlayer, long place, long scores,
                                   NotificationsTexturesController newTexController)
        {
            ConstructBaseAppearance(isEventFinished: true, isFailed: true, isFailedByPlayer: isFailedByPlayer, isNeedShowPlayerRating: true, 
                                    place: place, result: scores, newTexController: newTexController, reminderInfo: reminderInfo);

            // The empty array makes ConstructRewards show the no-reward bottom and wire its
            // confirm button.
            ConstructRewards(new Reward[] { });
        }

        private void ConstructBaseAppearance(bool isEventFinished, bool isFailed, bool isFailedByPlayer, bool isNeedShowPlayerRating, 
                                            long place, long result,
                                            NotificationsTexturesController newTexController, NotificationSettings reminderInfo)
        {
            // Runs in order: theme colour, title and description, banner, button labels, then the
            // rating block.
            SetTheme(reminderInfo);
            SetTitleAndDescriptionText(reminderInfo, isEventFinished, isFailed, isFailedByPlayer);
            SetBannerOptions(reminderInfo, newTexController);
            SetConfirmButtonText(isEventFinished, isFailed);
            SetPlayerRating(reminderInfo, isNeedShowPlayerRating, place, result);
        }

        private void SetPlayerRating(NotificationSettings reminderInfo, bool isNeedShowPlayerRating, long place, long result)
        {
            var isBankTypeEvent = reminderInfo.TargetEventType == EventType.Bank;
            // Bank events never show the rating. In that case the flag background is shown instead
            // of the paper one.
            isNeedShowPlayerRating = isNeedShowPlayerRating && !isBankTypeEvent;

            backgroundFlagGameObject.SetActive(!isNeedShowPlayerRating);
            backgroundPaperGameObject.SetActive(isNeedShowPlayerRating);

            if (isNeedShowPlayerRating)
            {
                // A new rating block is instantiated each time the rating is shown.
                ConstructPlayerRatingItem();
                playerRatingBlock.BuildForLocalPlayer(place, result, GetEventResultSprite(reminderInfo), true);
            }
        }

        private void SetTheme(NotificationSettings reminderInfo)
        {
            var color = Color.red;
            // WindowThemeColor is stored without the '#', so "FF8800" is parsed as "#FF8800".
            // TryParseHtmlString writes its out value even on failure, so red is assigned again.
            if (!ColorUtility.TryParseHtmlString("#" + reminderInfo.WindowThemeColor, out color))
            {
                color = Color.red;
            }
            titleBackground.color = color;
            descrBackground.color = color;
        }

        private void SetBannerOptions(NotificationSettings reminderInfo, NotificationsTexturesController newTexController)
        {
            // A local texture at event_banners/PrimaryImageName is shown and cancels the download.
            // Otherwise the default banner is shown while waiting, and Update later requests
            // imageUrl.
            imageUrl = reminderInfo.WindowImageUrl;
            var localTexture = GameObjectsImagesUtils.LoadEventBanner(reminderInfo.PrimaryImageName);
            if (localTexture != null)
            {
                eventImageView.ReplaceWaitingSprite(localTexture);
                imageUrl = null;
            }
            else
            {
                eventImageView.ReplaceWaitingSprite(GameObjectsImagesUtils.LoadEventBanner(DEFAULT_PRIMARY_SPRITE_NAME));
            }
        }

        private void SetTitleAndDescriptionText(NotificationSettings reminderInfo, bool isEventFinished, bool isFailed, bool isFailedByPlayer)
        {
            Localizer.LocalizeAndShow(titleLabel, reminderInfo.WindowTitleLocKey);

            // Not finished uses the begin key. Finished and failed picks the by-player or by-all
            // lose key from isFailedByPlayer. Finished and not failed uses the win key. Every
            // description label gets the same text.
            var windowDescrLockKey = reminderInfo.WindowDescrBeginLocKey;
            if (isEventFinished)
            {
                if (isFailed)
                {
                    windowDescrLockKey = isFailedByPlayer ? reminderInfo.WindowDescrLoseByPlayerEndLocKey : reminderInfo.WindowDescrLoseByAllEndLocKey;
                }
                else
                {
                    windowDescrLockKey = reminderInfo.WindowDescrWinEndLocKey;
                }
            }

            foreach (var label in descriptionLabels)
            {
                Localizer.LocalizeAndShow(label, windowDescrLockKey);
            }
        }

        private void SetConfirmButtonText(bool isEventFinished, bool isFailed)
        {
            // Failed always shows ok, whatever isEventFinished is. Not failed shows take reward
            // when finished and go to otherwise.
            var confirmButtonLockKey = "ok";
            if (!isFailed)
            {
                confirmButtonLockKey = isEventFinished ? "take reward" : "go to";
            }

            foreach (var label in buttonsLabels)
            {
                Localizer.LocalizeAndShow(label, confirmButtonLockKey);
            }
        }

        private Sprite GetEventResultSprite(NotificationSettings reminderInfo)
        {
            // Types other than BigBoss, Invasion and PvP log a warning and return null, which is
            // passed on to BuildForLocalPlayer.
            Sprite resultSprite = null;

            switch (reminderInfo.TargetEventType)
            {
                case EventType.BigBoss:
                    resultSprite = bigBossResultSprite;
                    break;
                case EventType.Invasion:
                    resultSprite = invasionResultSprite;
                    break;
                case EventType.PvP:
                    resultSprite = pvpResultSprite;
                    break;
                default:
                    Debug.LogWarningF("[EventNotificationScreen](GetEventResultSprite): Unknown event type: {0}", reminderInfo.TargetEventType);
                    break;
            }

            return resultSprite;
        }

        private IEnumerator CheckTutorialShowing()
        {
            // Checks every half second while the coroutine lives and stops right after closing the
            // window.
            while (true)
            {
                if (TutorialPanel.IsShowed)
                {
                    Close();
                    yield break;
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        private void ConstructPlayerRatingItem()
        {
            // Setting transform.parent keeps the world transform, so local position and scale are
            // reset afterwards to put the block at the root's origin at unit scale.
            playerRatingBlock = Instantiate(playerRatingBlockPrefab);
            playerRatingBlock.transform.parent = playerRatingRoot;
            playerRatingBlock.transform.localPosition = Vector3.zero;
            playerRatingBlock.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Four lookups must each succeed: the first reward, its first non-buyable hero, the
        /// PlayerProgress set containing that hero's Id, and the bank item whose Id equals the
        /// event id. Any miss logs a warning and closes the window. On success it subscribes to
        /// stock updates, requests the stock, fills the labels and starts the countdown.
        /// </summary>
        private void ConstructUniqueHeroInfoBlock(int eventId, IEnumerable<Reward> rewards)
        {
            // Если несколько уникальных в наградах - показываем первого
            var firstReward = rewards.FirstOrDefault();
            if (firstReward == null)
            {
                Debug.LogWarningF("Unique hero event notification rewards is empty!");
                Close();
                return;
            }

            var uniqueHero = firstReward.HeroesConverted.FirstOrDefault(h => !h.IsBuyable);
            if (uniqueHero == null)
            {
                Debug.LogWarningF("Can't find unique hero in event notification rewards!");
                Close();
                return;
            }

            var uniqueHeroSet = PlayerProgress.Instance.SetsOfHeroes.FirstOrDefault(s => s.Heroes.Contains(uniqueHero.Id));
            if (uniqueHeroSet == null)
            {
                Debug.LogWarningF("Can't find unique hero (id = {0}) set!", uniqueHero.Id);
                Close();
                return;
            }

            bankItemInfo = MultitonBehaviour<object, BankItemSettings>.AllInstances.FirstOrDefault(p => p.Id == eventId);
            if (bankItemInfo == null)
            {
                Debug.LogWarningF("Can't find bank item for unique hero (id = {0}) event!", uniqueHero.Id);
                Close();
                return;
            }

            BankItem.UniqueSkuUpdated -= UpdateUniqueHeroBlock;
            BankItem.UniqueSkuUpdated += UpdateUniqueHeroBlock;
            // The stock arrives later through UniqueSkuUpdated. Until then the limit stays -1 and
            // Update shows dashes.
            ClientProgress.Instance.RequestProgressOfUniqueSku(bankItemInfo.Id);

            // Swaps the normal reward label group for the unique-hero group.
            rewardLabelGroupGameObject.SetActive(false);
            uniqueHeroGroupGameObject.SetActive(true);

            Localizer.LocalizeAndShow(unqiueHeroNameLabel, uniqueHero.ItemName);

            var setName = Localizer.Instance.Localize(uniqueHeroSet.settings.NameLocKey);
            var setNameFormat = Localizer.Instance.Localize("unique hero from set");
            // The localized format receives the localized set name as {0}.
            uniqueHeroSetNameLabel.text = string.Format(setNameFormat, setName);

            // Текст условия не отдельная лок. фраза, а состоящая из двух частей (time left, x heroes server limit)
            uniqueHeroLimitTextPattern = Localizer.Instance.Localize("unique hero limit left");

            eventExpirationTime = bankItemInfo.DealExpirationUTCTime;
            // Reset to -1 so the countdown shows dashes until the first stock update.
            uniqueHeroEventLimit = -1;
            isUniqueHeroWindow = true;

            // The icon slot shows the whole first reward, not split into parts, and is parented
            // without keeping its world position.
            var iconSlotShower = Instantiate(rewardSlotShowerPrefab);
            SlotShowers.Add(iconSlotShower);
            iconSlotShower.transform.SetParent(uniqueHeroIconRoot, false);
            iconSlotShower.BuildForReward(rewards.First(), false, false, true, true);
        }

        /// <summary>
        /// Обновляет информацию о количестве хирошек уникального юнита.
        /// </summary>
        private void UpdateUniqueHeroBlock()
        {
            // Ignores stock updates unless a unique-hero window is shown and its bank item is
            // known.
            if (!isUniqueHeroWindow || bankItemInfo == null)
            {
                return;
            }

            // A stock of 0 or less hides the unique block, restores the reward label group, stops
            // the countdown in Update and calls Clicked.
            uniqueHeroEventLimit = BankItem.UniqueSkuInStockByIdGet(bankItemInfo.Id);
            var uniqueEventConstructedSuccessfully = uniqueHeroEventLimit > 0;
            rewardLabelGroupGameObject.SetActive(!uniqueEventConstructedSuccessfully);
            uniqueHeroGroupGameObject.SetActive(uniqueEventConstructedSuccessfully);
            isUniqueHeroWindow = uniqueEventConstructedSuccessfully;

            // Эвент закрылся на сервере, но у игрока бесплатных героев не осталось -> закрываем ивент-уведомление
            if (!uniqueEventConstructedSuccessfully)
            {
                Clicked();
            }
        }

        /// <summary>
        /// Each non-empty reward is split by GetRewardParts, with one slot per part. Slots come
        /// from SlotShowers by running index, new ones are made only when the pool is too small,
        /// and surplus pooled slots are hidden. Example: a pool of 3 and 5 parts reuses slots 1–3
        /// and adds 2; a later call with 2 parts hides slots 3–5.
        /// </summary>
        private void ConstructRewards(IEnumerable<Reward> rewards)
        {
            // Any counts null and empty rewards too, so only a list with no entries selects the
            // no-reward bottom.
            rewardsExists = rewards.Any();
            bottomWithRewards.SetActive(rewardsExists);
            bottomWithoutRewards.SetActive(!rewardsExists);

            if (!rewardsExists)
            {
                // Removing before adding keeps a single listener when rewards are rebuilt.
                confirmButtonWithoutRewards.onClick.RemoveListener(OnConfirmClick);
                confirmButtonWithoutRewards.onClick.AddListener(OnConfirmClick);
                return;
            }

            rewardLabelGroupGameObject.SetActive(true);
            uniqueHeroGroupGameObject.SetActive(false);

            var showersCount = SlotShowers.Count;
            var invokeIndex = 0;
            foreach (var reward in rewards)
            {
                if (reward == null || reward.IsEmpty)
                {
                    continue;
                }

                var rewardParts = GetRewardParts(reward).ToArray();
                foreach (var part in rewardParts)
                {
                    invokeIndex++;
                    RewardSlotShower showerObject;
                    // invokeIndex is 1-based and is compared with the pool size taken at the start
                    // of this call.
                    if (showersCount < invokeIndex)
                    {
                        showerObject = Instantiate(rewardSlotShowerPrefab);
                        SlotShowers.Add(showerObject);
                    }
                    else
                    {
                        showerObject = SlotShowers[invokeIndex - 1];
                    }

                    showerObject.gameObject.SetActive(true);
                    // Passing false keeps the slot's local layout under rewardSlotRoot.
                    showerObject.transform.SetParent(rewardSlotRoot, false);
                    showerObject.BuildForReward(part, false, false, true, true);
                }
            }

            // Hides pooled slots from the first unused index up to the original pool size.
            for (var i = invokeIndex; i < showersCount; i++)
            {
                SlotShowers[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Splits a reward into single-resource rewards that all keep MaxTurns: gold, diamonds,
        /// glory, then one per item and one per hero, in that order. Example: 100 gold, 2 items and
        /// 1 hero give 4 parts. Items and HeroesConverted are read through Length.
        /// </summary>
        private IEnumerable<Reward> GetRewardParts(Reward reward)
        {
            var parts = new List<Reward>();

            var turns = reward.MaxTurns;
            if (reward.Gold > 0)
            {
                parts.Add(new Reward(reward.Gold, 0, turns, 0, null, null, null));
            }

            if (reward.Diamond > 0)
            {
                parts.Add(new Reward(0, 0, turns, reward.Diamond, null, null, null));
            }

            if (reward.Glory > 0)
            {
                parts.Add(new Reward(0, reward.Glory, turns, 0, null, null, null));
            }

            if (reward.Items.Length > 0)
            {
                parts.AddRange(reward.Items
                                     .Select(item => new Reward(0, 0, turns, 0,
                                                                new ItemSettings[] { item }, null, null)));
            }

            if (reward.HeroesConverted.Length > 0)
            {
                parts.AddRange(reward.HeroesConverted
                                     .Select(hero => new Reward(0, 0, turns, 0,
                                                                null, new HeroSettings[] { hero }, null)));
            }

            return parts;
        }
    }
}
