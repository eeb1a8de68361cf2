/*
 * Runs the daily bonus dialog: it shows hero and background art chosen by whether the bonus
 * controller reports Ready, sends an activation request through a DailyBonusNetwork object, and
 * then presents each received reward in turn. Rewards arrive as a list that becomes the queue
 * recvItems. PlayNextAnimation takes the head of that queue, sets state for its type and opens a
 * matching reward window. Each window's close callback calls PlayNextAnimation again, so the
 * rewards play one after another. A per-frame input coroutine lets a tap skip the connection
 * animation by setting skipAnimation, which also shortens the later delays. The fields state,
 * skipAnimation, recvItems and currentSound are shared by these callbacks.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Local;
using UI.HeroInfo;
using UI.Inventory;
using UI.DialogWindows;
using Game.Settings;

namespace UI
{
	public class DailyBonusDialog : SimpleWindow
	{
		public override bool IsOverlayCanvas
		{
			get { return false; }
		}

		public override bool CanHideOtherWindows
		{
			get { return true; }
		}

		public override bool CanOverlapOtherWindows
		{
			get { return true; }
		}

		private const string FREE_ACTIVATION_TIMER_ID = "dailybonus";
		private static ServerTimers.Timer activationTimer = null;

		/// <summary>
		/// Animator trigger names set in the Inspector. The connection, closed and force-stop names
		/// go through FireTriggerOfMainAnimator; the hero and chest names are set on the animators
		/// of the spawned reward windows.
		/// </summary>
		[SerializeField]
		private string startConnectionTrigger = string.Empty;

		[SerializeField]
		private string connectionTrigger = string.Empty;

		[SerializeField]
		private string closedTrigger = string.Empty;

		[SerializeField]
		private string forceStopTrigger = string.Empty;

		[SerializeField]
		private string heroReceivingShowTrigger = string.Empty;

		[SerializeField]
		private string itemReceivingShowTrigger = string.Empty;

		[SerializeField]
		private string soulReceivingShowTrigger = string.Empty;

		[SerializeField]
		private string chestReceivingShowTrigger = string.Empty;

		[SerializeField]
		private string currencyReceivingShowTrigger = string.Empty;

        [Header("Main Animator")]
        [SerializeField]
        private Animator mainAnimator;
        [Header("Text fields")]

        [SerializeField]
        private Text title;

        [SerializeField]
        private Text buttonText;

        [Header("Buttons")]

        [SerializeField]
        private Button activateButton;

        [SerializeField]
        private Button closeButton;

        [Header("Backgrounds")]

        [SerializeField]
        private Sprite[] backgroundImgs;

        [SerializeField]
        private Sprite notReadyBackgroundImg;

        [Header("Heroes")]

        [SerializeField]
        private Sprite[] heroImgs;

        [SerializeField]
        private Image displayingBackgroundImg; // Not ready image inherits it.

        [SerializeField]
        private Image displayingHeroImg;

        [Header("Timings")]

        [SerializeField]
        private float heroAppearDelay = 1f;

        [SerializeField]
        private float itemAppearDelay = 1f;

        /// <summary>
        /// Wait in seconds before every child particle system is cleared and restarted for a hero,
        /// chest or currency reward.
        /// </summary>
        [SerializeField]
        private float delayParticlesClearing = 0.2f;
        /// <summary>
        /// Portal sound loop. It starts when activation begins and is ended once the rewards start
        /// showing, or when activation fails.
        /// </summary>
        private SoundLoop currentSound;

		/// <summary>
		/// Static means idle. Any other value makes IsPlaying true. PlayNextAnimation sets a value
		/// for each reward type, and AfterAnimation sets it back to Static.
		/// </summary>
		private DailyBonus.DailyBonusState state = DailyBonus.DailyBonusState.Static;

		/// <summary>
		/// Handle to the running CheckConnection coroutine, or null when none runs. It stops
		/// ConnectionRequired from starting a second poller and lets the coroutine stop itself.
		/// </summary>
		private IEnumerator checkingConnection;

		private bool hasConnection;

		/// <summary>
		/// Set by SkipAnimation and cleared by OnActiveButtonClicked. While it is true, the appear
		/// delays, the particle restarts and the window show triggers are skipped.
		/// </summary>
		private bool skipAnimation;

		private DailyBonus.DailyBonusObjectInfo recvItemInfo;

		/// <summary>
		/// Rewards still waiting to be shown. OnReceiveItems replaces the whole list, and
		/// PlayNextAnimation consumes it from the front.
		/// </summary>
		private List<DailyBonus.DailyBonusObjectInfo> recvItems = new List<UI.DailyBonus.DailyBonusObjectInfo>();

        private ParticleSystem[] particles;

        /// <summary>
        /// GameObjects of these buttons are enabled or disabled together by
        /// ChangeButtonsInteractivity. While the list is empty, that call changes nothing.
        /// </summary>
        private List<Button> buttonsToBlock = new List<UnityEngine.UI.Button>();
        /// <summary>
        /// Seconds between a successful activation and the first reward. A skip during the wait
        /// cuts it short.
        /// </summary>
        private float recvItemsDelay = 2f;

        private bool IsPlaying
        {
            get{ return state != DailyBonus.DailyBonusState.Static; }
        }
        private void Start()
        {
        }
        private void Update()
        {
        }
		/// <summary>
		/// Starts polling only if no poll is already running. hasConnection is cleared first, and
		/// the success callback sets it again and redraws the UI.
		/// </summary>
		private void ConnectionRequired()
		{
            if (this.checkingConnection != null)
			{
				return;
			}
            this.hasConnection = false;
            this.checkingConnection = this.CheckConnection(delegate
            {
                this.hasConnection = true;
                this.RefreshUI();
            });
            base.StartCoroutine(this.checkingConnection);
		}

		/// <summary>
		/// Polls every 3 seconds. A nonzero server time counts as connected; otherwise the server
		/// is pinged and the loop waits again. On success the handle is stopped and cleared before
		/// the callback runs, so a later ConnectionRequired can start a new poll and this loop
		/// never resumes.
		/// </summary>
		private IEnumerator CheckConnection(Action onConnectionSuccess)
		{
			while (true)
			{
				if (ServerTimers.ServerTime != 0L)
				{
                    base.StopCoroutine(this.checkingConnection);
					this.checkingConnection = null;
					onConnectionSuccess();
				}
				else
				{
                    HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.Ping(null, null);
				}
				yield return new WaitForSeconds(3f);
			}
		}

		/// <summary>
		/// Returns at once while skipAnimation is set, so callers that need a trigger during a skip
		/// must fire it before setting the flag.
		/// </summary>
		private void FireTriggerOfMainAnimator(string targetTrigger)
		{
            if (this.skipAnimation)
            {
                return;
            }
		}

        /// <summary>
        /// Each reward window's close callback re-enters this method, which chains the rewards.
        /// Example with a queue of [Hero, Gold]: the first call opens the hero window with state
        /// HeroReceiving. Closing it calls this method again, which shows the gold dialog with
        /// state CurrencyReceiving. That dialog's callback makes a third call, which finds the
        /// queue empty and returns.
        /// </summary>
        protected void PlayNextAnimation()
        {
            if (!this.recvItems.Any<DailyBonus.DailyBonusObjectInfo>())
            {
                return;
            }
            this.FireTriggerOfMainAnimator(connectionTrigger);
            // The head is taken and removed before any coroutine starts, so a re-entrant call from
            // a closing window sees the next item and not this one.
            this.recvItemInfo = this.recvItems[0];
            this.recvItems.RemoveAt(0);

            this.SwitchOffButtons();
            // Only the five listed types open anything. An item of another type is removed from
            // the queue and nothing is shown for it.
            switch (this.recvItemInfo.Type)
            {
                case DailyBonus.DailyBonusObjectType.Item:
                    this.state = UI.DailyBonus.DailyBonusState.ItemReceiving;
                    this.StartCoroutine(ItemReceieveAnimation(this.recvItemInfo));
                    break;
                case DailyBonus.DailyBonusObjectType.Hero:
                    this.state = DailyBonus.DailyBonusState.HeroReceiving;
                    this.StartCoroutine(HeroReceieveAnimation(this.recvItemInfo));
                    if (!this.skipAnimation)
                    {
                        this.StartCoroutine(PlayParticlesAfterDelay());
                    }
                    break;
                case DailyBonus.DailyBonusObjectType.TreasureChest:
                    this.state = DailyBonus.DailyBonusState.TreasureReceiving;
                    this.StartCoroutine(TreasureReceieveAnimation(this.recvItemInfo));
                    if (!this.skipAnimation)
                    {
                        this.StartCoroutine(PlayParticlesAfterDelay());
                    }
                    break;
                case DailyBonus.DailyBonusObjectType.Gold:
                    this.state = DailyBonus.DailyBonusState.CurrencyReceiving;
                    this.StartCoroutine(GoldReceieveAnimation(this.recvItemInfo));
                    if (!this.skipAnimation)
                    {
                        this.StartCoroutine(PlayParticlesAfterDelay());
                    }
                    break;
                case DailyBonus.DailyBonusObjectType.Diamond:
                    this.state = DailyBonus.DailyBonusState.CurrencyReceiving;
                    this.StartCoroutine(DiamondReceieveAnimation(this.recvItemInfo));
                    if (!this.skipAnimation)
                    {
                        this.StartCoroutine(PlayParticlesAfterDelay());
                    }
                    break;
            }
        }

        /// <summary>
        /// Clear runs before Play so that each restarted system begins with no leftover particles.
        /// </summary>
        private IEnumerator PlayParticlesAfterDelay()
        {
            yield return new WaitForSeconds(delayParticlesClearing);

            foreach (var p in particles)
            {
                p.Clear();
                p.Play();
            }
        }

        /// <summary>
        /// Handles both the activation click from DailyBonusBehaviour and the closing of the hero
        /// window. It clears any skip first. While a reward is playing, it closes the open hero or
        /// item window that matches the state. Otherwise it asks the network object to activate,
        /// and fires the start trigger only if that call returns true.
        /// </summary>
        private void OnActiveButtonClicked()
		{
		    this.skipAnimation = false;
		    if (this.IsPlaying)
		    {
		        switch (this.state)
		        {
		            case DailyBonus.DailyBonusState.HeroReceiving:
		                if (this.heroInfoWindow != null)
		                {
		                    this.heroInfoWindow.Close();
		                }
		                break;
		            case DailyBonus.DailyBonusState.ItemReceiving:
		                if (this.itemInfoWindow != null)
		                {
		                    this.itemInfoWindow.Close();
		                }
		                break;
		        }
		    }
		    else
		    {
		        bool activated = this.dailyBonusNetwork.ActivateDailyBonus();
		        if (!activated)
		        {
		            return;
		        }
		        this.FireTriggerOfMainAnimator(this.startConnectionTrigger);
		    }
		}

	    /// <summary>
	    /// After the delay it returns to Static, then closes and forgets any hero or item window.
	    /// With the queue empty it re-enables the buttons; otherwise it shows the next reward.
	    /// </summary>
	    protected IEnumerator AfterAnimation(float delay)
	    {
	        yield return new WaitForSeconds(delay);
	        this.state = DailyBonus.DailyBonusState.Static;

            if (this.heroInfoWindow != null)
		    {
                this.heroInfoWindow.Close();
                this.heroInfoWindow = null;
		    }
            if (this.itemInfoWindow != null)
		    {
                this.itemInfoWindow.Close();
                this.itemInfoWindow = null;
		    }
		    if (this.recvItems.Count == 0)
		    {
                this.SwitchOnButtons();
		    }
		    else
		    {
                this.PlayNextAnimation();
		    }
	    }

	    /// <summary>
	    /// The UI is redrawn first so the art and texts match the controller state before the
	    /// buttons become usable.
	    /// </summary>
	    private void SwitchOnButtons()
		{
			RefreshUI();

			ChangeButtonsInteractivity(true);
		}

        private void SwitchOffButtons()
        {
        }

		/// <summary>
		/// Window showing the received hero. HeroReceieveAnimation sets it and AfterAnimation sets
		/// it back to null.
		/// </summary>
		private UI.HeroInfo.HeroInfoWindow heroInfoWindow;

		private UI.Inventory.InventoryItemInfoWindow itemInfoWindow;

		private Animator heroInfoWindowAnimator;

		private Animator itemInfoWindowAnimator;

        private RewardTreasuryChest chestWindow;

        private Animator chestWindowAnimator;

		/// <summary>
		/// The player's progress for the hero is looked up before the delay. The window is built in
		/// its receiving state with a localized "ok" label, and its Closed event calls
		/// OnActiveButtonClicked. One frame then passes before the animator is touched. If the
		/// prefab has no Animator, the coroutine ends there, and neither the PlayNextAnimation link
		/// nor the soul animation is set up.
		/// </summary>
		private IEnumerator HeroReceieveAnimation(DailyBonus.DailyBonusObjectInfo receivedObj)
        {
            Local.HeroProgress hero = PlayerProgress.Instance.GetPlayersHero(receivedObj.BaseHeroInfo.Id);

            if (!this.skipAnimation)
            {
                yield return new WaitForSeconds(this.heroAppearDelay);
            }

            heroInfoWindow = Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);
            heroInfoWindow.Build(receivedObj.BaseHeroInfo, hero, false);
            heroInfoWindow.SetUpReceivingState(Localization.Localizer.Instance.Localize("ok"));
            heroInfoWindow.Closed += OnActiveButtonClicked;
			
			heroInfoWindowAnimator = heroInfoWindow.GetComponent<Animator>();
			
			yield return null;
			
			if (heroInfoWindowAnimator == null)
			{
				yield break;
			}
			heroInfoWindowAnimator.enabled = true;
			if (!this.skipAnimation)
            {
                heroInfoWindowAnimator.SetTrigger(this.heroReceivingShowTrigger);
            }

            // no soul - no animation
            if( hero.CurrentSoulCount==0 )
            {
                heroInfoWindow.Closed += PlayNextAnimation;
            }
            // has soul
            else
            {
                // The portrait plays its soul animation. When it reports finished,
                // OnExpAnimationFinished rebuilds the portrait from the reported progress.
                heroInfoWindow.HeroPortrait.PlaySoulAddAnimation(true);
                heroInfoWindow.HeroPortrait.AnimationFinished += OnExpAnimationFinished;
                heroInfoWindow.Closed += PlayNextAnimation;
            }

        }

        /// <summary>
        /// The handler unsubscribes first, so a later finish event from the same portrait does not
        /// rebuild it again.
        /// </summary>
        void OnExpAnimationFinished(HeroProgress hero)
        {
            heroInfoWindow.HeroPortrait.AnimationFinished -= OnExpAnimationFinished;

            heroInfoWindow.HeroPortrait.BuildActualHeroProgress(hero);
        }

		/// <summary>
		/// An item has no delay and no show trigger. The window gets a new ItemProgress built from
		/// the item info, and Closed is linked to PlayNextAnimation before the yield, so the chain
		/// continues even without an Animator.
		/// </summary>
		private IEnumerator ItemReceieveAnimation(DailyBonus.DailyBonusObjectInfo receivedObj)
        {
            this.itemInfoWindow = Instantiate(WindowPrefabs.Instance.inventoryItemInfoWindow);
            this.itemInfoWindow.Build(receivedObj.ItemInfo, new ItemProgress(receivedObj.ItemInfo), null);
            this.itemInfoWindow.Closed += PlayNextAnimation;

            this.itemInfoWindowAnimator = this.itemInfoWindow.GetComponent<Animator>();
            
            yield return null;
            
            if (this.itemInfoWindowAnimator == null)
            {
                yield break;
            }
        }

		/// <summary>
		/// The chest window is not stored in a field; only its animator is kept. Closed is linked
		/// before the yield, and the show trigger fires only if an Animator exists and no skip is
		/// active.
		/// </summary>
		private IEnumerator TreasureReceieveAnimation(DailyBonus.DailyBonusObjectInfo receivedObj)
        {
            var window = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
            window.ShowTreasuryChest(receivedObj.ChestInfo.Id, "chest_title_get", "chest_title_get", "chest_btn_get");
            window.Closed += PlayNextAnimation;

            this.chestWindowAnimator = window.GetComponent<Animator>();

            yield return null;

            if (this.chestWindowAnimator == null)
            {
                yield break;
            }

            if (!this.skipAnimation)
            {
                this.chestWindowAnimator.SetTrigger(this.chestReceivingShowTrigger);
            }
        }

		/// <summary>
		/// The callback ignores isOk, so either answer moves on to the next reward.
		/// </summary>
		private IEnumerator GoldReceieveAnimation(DailyBonus.DailyBonusObjectInfo receivedObj)
        {
            if (!this.skipAnimation)
            {
                yield return new WaitForSeconds(this.heroAppearDelay);
            }

            ReceiveCurrencyDialog.ShowGoldForExpansiveAction(receivedObj.Gold, (isOk) => PlayNextAnimation());
            yield return null;
        }

		/// <summary>
		/// Diamonds have no appear delay and, as with gold, either answer moves on to the next
		/// reward.
		/// </summary>
		private IEnumerator DiamondReceieveAnimation(DailyBonus.DailyBonusObjectInfo receivedObj)
        {
            ReceiveCurrencyDialog.ShowDiamondsForExpansiveAction(receivedObj.Diamond, (isOk) => PlayNextAnimation());
            yield return null;
        }

        /// <summary>
        /// DailyBonusBehaviour must be fetched before RefreshUI, which subscribes to its
        /// ActivationClicked event.
        /// </summary>
        protected override void DoAwake()
        {
            base.DoAwake();
            dailyBonusBehaviour = GetComponent<DailyBonusBehaviour>();
            RefreshUI();
        }

        private DailyBonus.DailyBonusNetwork dailyBonusNetwork;
        private DailyBonusBehaviour dailyBonusBehaviour;

        /// <summary>
        /// Rescans the child particle systems, creates a new network object and wires its three
        /// events, and subscribes to the behaviour's click. The art is set only when a controller
        /// instance exists: Ready shows a random hero and background, and any other state hides the
        /// hero and uses the not-ready background. Both branches set the same title and button
        /// texts. The input loop is started on Coroutiner each time this runs.
        /// </summary>
        public void RefreshUI()
        {
            particles = GetComponentsInChildren<ParticleSystem>();

            dailyBonusNetwork = new DailyBonus.DailyBonusNetwork();
            dailyBonusNetwork.ActivationStart += OnStartConnection;
            dailyBonusNetwork.ActivationSucceded += OnReceiveItems;
            dailyBonusNetwork.ActivationFailed += OnReceiveFailed;

            dailyBonusBehaviour.ActivationClicked += this.OnActiveButtonClicked;
            if (global::DailyBonus.DailyBonusController.Instance != null)
            {
            var state = global::DailyBonus.DailyBonusController.Instance.CurrentState;
                if (state != global::DailyBonus.DailyBonusController.DailyBonusState.Ready)
                {
                    SetupHero(false);
                    SetupBackground(false);

                    Localization.Localizer.LocalizeAndShow(title, "daily_title", PlayerProgress.Instance.Name);
                    Localization.Localizer.LocalizeAndShow(buttonText, "daily_open");
                }
                else
                {
                    SetupHero(true);
                    SetupBackground(true);

                    Localization.Localizer.LocalizeAndShow(title, "daily_title", Local.PlayerProgress.Instance.Name);
                    Localization.Localizer.LocalizeAndShow(buttonText, "daily_open");
                }
            }

            Coroutiner.StartCoroutine(TrackButtonsClick());
        }

        /// <summary>
        /// Unity's == reports a destroyed component as null, so a network callback that arrives
        /// after the dialog is gone does nothing. Any sound still running is ended before a new
        /// loop starts, so only one plays at a time.
        /// </summary>
        private void OnStartConnection()
        {
            if (this == null)
            {
                return;
            }
            ChangeButtonsInteractivity(true);
            if (currentSound != null)
            {
                currentSound.End(false);
                currentSound = null;
            }
            currentSound = new SoundLoop("portal/start", "portal/loop", "portal/end", 0.5f);
            currentSound.Start();
        }

		/// <summary>
		/// The list is stored by reference rather than copied, so PlayNextAnimation removes items
		/// from the caller's own list.
		/// </summary>
		private void OnReceiveItems(List<DailyBonus.DailyBonusObjectInfo> objects)
		{
            this.recvItems = objects;
			StartCoroutine(ContinueAnimationAfterDelay(recvItemsDelay));
		}

        /// <summary>
        /// Counts down by frame time instead of using WaitForSeconds, so a skip that starts
        /// mid-wait ends the loop on the next frame. With the delay at 2 and 60 frames per second,
        /// that is about 120 frames without a skip.
        /// </summary>
        IEnumerator ContinueAnimationAfterDelay(float delay)
        {
            while(delay > 0f && !this.skipAnimation)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

			PlayNextAnimation();
            if (currentSound != null)
            {
                currentSound.End(true);
            }
        }

        /// <summary>
        /// The same destroyed-object guard applies here. The buttons are re-enabled, the closed
        /// trigger is fired and the sound loop is ended.
        /// </summary>
        private void OnReceiveFailed()
		{
            if (this == null)
            {
                return;
            }
            ChangeButtonsInteractivity(true);
            this.FireTriggerOfMainAnimator(this.closedTrigger);
            if (currentSound != null)
            {
                currentSound.End(false);
            }
		}

		private void ChangeButtonsInteractivity(bool isInteractable)
		{
			this.buttonsToBlock.ForEach((button) => DisableUI.SetEnabled(button.gameObject, isInteractable));
		}

		/// <summary>
		/// The force-stop trigger is fired before skipAnimation is set, because
		/// FireTriggerOfMainAnimator ignores triggers once the flag is true. The skip is also
		/// reported to analytics.
		/// </summary>
		private void SkipAnimation()
		{
            this.FireTriggerOfMainAnimator(this.forceStopTrigger);
            this.skipAnimation = true;
            GameAnalyticsTracker.SkipAnimation(GameAnalyticsTracker.SkipAnimationType.Portal);
		}

        /// <summary>
        /// The short-name hash of the main animator's current layer-0 state is compared with the
        /// hashes of three connection state names. A skip happens only while a reward is playing,
        /// no BaseWindow is open, one of those states is active and an EventSystem exists.
        /// </summary>
        private void SkipAnimationByTouch()
        {
            string[] animationTags = new string[]{
                "connection_opening",
                "connecting",
                "connected"
            };
            bool canBeSkipped = animationTags.Any<String>(
                (tag1) =>{
                    int tagHash = Animator.StringToHash(tag1);
                    return tagHash.Equals( this.mainAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash);
                }
            );
            if (IsPlaying && BaseWindow.AllWindows.Count == 0 && canBeSkipped)
            {
                var eventSystem = EventSystem.current;
                if (eventSystem != null)
                {
                    SkipAnimation();
                }
            }
        }

        /// <summary>
        /// Polls every frame while StateManager stays in the Portal state. On mobile, a press means
        /// the first touch has just begun; elsewhere, it is the left mouse button going down on
        /// this frame.
        /// </summary>
        private IEnumerator TrackButtonsClick()
        {
		    while (StateManager.CurrentState == StateManager.State.Portal)
		    {
		        int touchId = -1;
		        bool isTouched = Input.GetMouseButtonDown(0);
		        if (Application.isMobilePlatform)
		        {
		            isTouched = Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
		            if (isTouched)
		            {
		                touchId = Input.GetTouch(0).fingerId;
		            }
		        }

		        if (isTouched)
		        {
		            SkipAnimationByTouch();
		        }
		        yield return null;

		    }
        }

	    /// <summary>
	    /// Random.Range with int arguments excludes the upper bound, so three sprites give an index
	    /// of 0, 1 or 2. At least one sprite is needed when available is true.
	    /// </summary>
	    private void SetupHero(bool available)
	    {
	       if (available)
	       {
	          int heroIndex = UnityEngine.Random.Range(0, heroImgs.Length); 
		      displayingHeroImg.gameObject.SetActive(true);
		      displayingHeroImg.sprite = heroImgs[heroIndex];
	       }
	       else
	       {
	          displayingHeroImg.gameObject.SetActive(false);
	       }
	    }

	    private void SetupBackground(bool available)
	    {
	        // The index is drawn even when the not-ready sprite is used, so backgroundImgs must
	        // not be empty in either case.
	        int bgIndex = UnityEngine.Random.Range(0, backgroundImgs.Length);
	        if (available)
	        {
	            displayingBackgroundImg.sprite = backgroundImgs[bgIndex];
	        }
	        else
	        {
	            displayingBackgroundImg.sprite = notReadyBackgroundImg;
	        }
	    }
	}
}
