/*
 * Runs the portal screen, which asks a PortalNetwork to activate the portal and then reveals each
 * received hero, hero soul or item in turn. The activate button calls PortalNetwork.ActivatePortal
 * while the screen is idle, and the network's start, failure and success events drive the
 * animators and re-enable the buttons. On success the received objects go into recvItems.
 * PlayNextAnimation takes the first one, sets state and starts the matching hero, soul or item
 * coroutine, and each coroutine ends by turning the activate button into "continue". Pressing it
 * closes the current window, and AfterAnimation resets state, destroys the windows and then plays
 * the next object or restores the idle buttons.
 */
using System.Collections.Generic;
using System.Linq;
using UI.BattleReward.LevelUp;
using UI.CurrencyStore;
using UI.HeroInfo;
using UI.Inventory;
using UI.Portal;
using UnityEngine;
using UnityEngine.UI;

public class PortalScreen : StateAbstract
{
    private const float HERO_ICON_SIZE_MULTIPLIER = 2.2f;
    private const string ACTIVATE_LOC_KEY = "activate";
    private const string CONTINUE_LOC_KEY = "continue";

    /// <summary>
    /// Seconds until the free portal (ServerTimers "portal", as HubButton reads it) is ready; 0 when
    /// it is ready or its time is unknown.
    /// </summary>
    public static int GetDelayForUserNotificationInSeconds
    {
        get
        {
            var portalTimer = ServerTimers.Get("portal");
            // Left is divided by 1000 and truncated, so a Left of 2500 gives 2; a missing timer or
            // a non-positive Left gives 0.
            return portalTimer != null && portalTimer.Left > 0 ? (int)(portalTimer.Left / 1000) : 0;
        }
    }

    #region Serialized fields

    [Header("Locker doors")]
    [SerializeField] private Animator lockerAnimator;
    [SerializeField] private string lockerIsOpenedParam = string.Empty;

    [Header("Soul animator")]
    [SerializeField] private Animator soulStarAnimator;
    [SerializeField] private string soulStarShowTrigger = string.Empty;
    [SerializeField] private string soulStarHideTrigger = string.Empty;
    [SerializeField] private Animator recvItemAnimator;

    [Header("Info window")]
    [SerializeField] string infoWindowCloseTrigger = string.Empty;
    [SerializeField] private string heroTransitionTrigger = string.Empty;
    [SerializeField] private string itemTransitionTrigger = string.Empty;
    [SerializeField] private string itemInfoWindowShowTrigger = string.Empty;
    [SerializeField] private string recvItemTrigger = string.Empty;

    [Header("Text fields")]
    [SerializeField] private Text activeButtonText;
    [SerializeField] private GameObject activatePortalText;


    [Header("Items params")]
    [SerializeField] private RectTransform itemObject;
    [SerializeField] private Image[] itemImages;
    [SerializeField] private RectTransform heroPosition;
    [SerializeField] private RectTransform itemPosition;

    [Header("Prefabs")]
    [SerializeField] private HeroInfoWindow heroInfoPrefab;
    [SerializeField] private InventoryItemInfoWindow itemInfoPrefab;
    [SerializeField] private ImageSetter transitionPrefab;

    [Header("Main Animator")]
    [SerializeField] private Animator portalAnimator;
    [SerializeField] private string portalStartConnectionTrigger = string.Empty;
    [SerializeField] private string portalConnectedTrigger = string.Empty;
    [SerializeField] private string portalCloseConnectionTrigger = string.Empty;

    [Header("Snake animator")]
    [SerializeField] private Animator snakeAnimator;
    [SerializeField] private string snakeClosedParamName = string.Empty;

    [Header("Buttons")]
    [SerializeField] private Button activateButton;
    [SerializeField] private Button backButton;
    [SerializeField] private Button shopButton;

    [Header("Timings")]
    [SerializeField] private float recvItemAppearDelay = 1.0f;
    [SerializeField] private float recvItemInfoWindowAppearDelay = 3.5f;
    [SerializeField] private float DoorsDelayAfterSoul = 1.0f;
    [SerializeField] private float DoorsDelayAfterReceivingAllItems = 1.0f;
    [SerializeField] private float DelayBeforeFirstExpAnimation = 0.5f;

    [SerializeField] private float DelayParticlesClearing = 0.2f;
    [Header("Bright flash animator")]
    [SerializeField] private Animator brightFogAnimator;
    [SerializeField] private string BrightFogStateName = string.Empty;
    #endregion

    private PortalNetwork portalNetwork;
    private ParticleSystem[] particles;
    private Animator heroInfoWindowAnimator;
    private HeroInfoWindow heroInfoWindow;
    private InventoryItemInfoWindow itemInfoWindow;
    private Animator itemInfoWindowAnimator;
    private PortalObjectInfo recvItemInfo;
    /// <summary>
    /// Objects still waiting to be revealed. OnReceiveItems replaces the whole list, and
    /// PlayNextAnimation removes its first entry.
    /// </summary>
    private List<PortalObjectInfo> recvItems = new List<PortalObjectInfo>();
    /// <summary>
    /// Holds the back and shop buttons, added in Awake. The activate button is not in this list and
    /// is switched separately.
    /// </summary>
    private List<Button> buttonsToBlock = new List<Button>();

    /// <summary>
    /// Static means idle; any other value names the reveal in progress, which OnActiveButtonClicked
    /// uses to pick the window or animator to close.
    /// </summary>
    private PortalState state = PortalState.Static;

    private bool IsPlaying { get { return state != PortalState.Static; } }

    #region Overridden methods

    public override void OnActivate()
    {
        
    }
    public override void OnDeactivate()
    {
       
    }

    #endregion

    #region AdditionalMethods

    /// <summary>
    /// Only the first object is started here; each later one is chained from AfterAnimation once
    /// the previous reveal is dismissed.
    /// </summary>
    private void OnReceiveItems(List<PortalObjectInfo> objects)
    {
        recvItems = objects;
        PlayNextAnimation();
    }

    protected void PlayNextAnimation()
    {
        // An empty list leaves the screen and all buttons as they are.
        if (!recvItems.Any())
            return;
        portalAnimator.SetTrigger(portalConnectedTrigger);
        brightFogAnimator.Play(BrightFogStateName);
        snakeAnimator.SetBool(snakeClosedParamName, false);

        Sounds.PlaySound("recieve_items", 0.0f, 0.35f);
        recvItemInfo = recvItems[0];
        recvItems.RemoveAt(0);

        // Locks the activate button until the chosen coroutine calls SetActivateButtonState with
        // the "continue" key.
        SwitchOffButtons();

        itemObject.gameObject.SetActive(true);
        SetImage(recvItemInfo.ImagePath, recvItemInfo.IsItem);

        foreach (var particle in particles)
        {
            particle.Clear();
            particle.Play();
        }
        // Clears and restarts the same particles a second time, after DelayParticlesClearing
        // seconds.
        StartCoroutine(ClearParticlesAfterDelay());

        // The final else belongs to this outer if, so items take the item branch; heroes split
        // into soul or hero by IsNeedRecvSoul.
        if (!recvItemInfo.IsItem)
            if (!IsNeedRecvSoul(recvItemInfo.BaseHeroInfo))
            {
                state = PortalState.HeroReceiving;
                StartCoroutine(HeroReceieveAnimation(recvItemInfo));
            }
            else
            {
                state = PortalState.SoulReceiving;
                StartCoroutine(SoulReceieveAnimation(recvItemInfo));
            }
        else
        {
            state = PortalState.ItemReceiving;
            StartCoroutine(ItemReceieveAnimation(recvItemInfo));
        }
    }

    private System.Collections.IEnumerator ClearParticlesAfterDelay()
    {
        yield return new WaitForSeconds(DelayParticlesClearing); //particles start before this statement
        foreach (var particle in particles)
        {
            particle.Clear();
            particle.Play();
        }
    }

    /// <summary>
    /// Returns true when the received hero gained no level. With a level-up record, previous 5 and
    /// current 5 gives a soul, and previous 4 and current 5 gives a hero. Without a record, it
    /// gives a soul only at max level.
    /// </summary>
    private bool IsNeedRecvSoul(Game.Settings.HeroSettings recvHero)
    {
        Local.HeroProgress heroProgress = Local.PlayerProgress.Instance.GetPlayersHero(recvHero.Id);
        if (heroProgress.LastLevelUpInfo == null)
            return heroProgress.CurrentLevel >= heroProgress.Settings.MaxLevel;
        return heroProgress.LastLevelUpInfo.PreviousLevel >= heroProgress.CurrentLevel;
    }

    /// <summary>
    /// Has two roles. During a reveal it is the "continue" button: it closes the current window and
    /// schedules AfterAnimation. When idle it requests activation and blocks back and shop until a
    /// network event unblocks them.
    /// </summary>
    private void OnActiveButtonClicked()
    {
        if (IsPlaying)
        {
            switch (state)
            {
                case PortalState.HeroReceiving:
                    if (heroInfoWindowAnimator != null)
                        heroInfoWindowAnimator.SetTrigger(infoWindowCloseTrigger);
                    break;
                case PortalState.ItemReceiving:
                    if (itemInfoWindow != null)
                        itemInfoWindow.Close();
                    break;
                case PortalState.SoulReceiving:
                    soulStarAnimator.SetTrigger(soulStarHideTrigger);
                    break;
            }
            StartCoroutine(AfterAnimation(DoorsDelayAfterReceivingAllItems));
        }
        else
        {
            // If ActivatePortal returns false, the method returns before any button is changed.
            if (!portalNetwork.ActivatePortal())
                return;
            ChangeButtonsInteractivity(false);
        }
        // Reached in both branches, so the activate button is disabled at once and cannot be
        // clicked again before state changes.
        SwitchOffButtons();
    }

    /// <summary>
    /// Waits the delay so the close animations started by the click can play before the windows are
    /// destroyed. State returns to Static before chaining, so the next PlayNextAnimation sets a
    /// fresh state.
    /// </summary>
    protected System.Collections.IEnumerator AfterAnimation(float delay)
    {
        yield return new WaitForSeconds(delay);

        state = PortalState.Static;
        if (heroInfoWindow != null)
        {
            Destroy(heroInfoWindow.gameObject);
            heroInfoWindow = null;
        }
        if (itemInfoWindow != null)
        {
            Destroy(itemInfoWindow.gameObject);
            itemInfoWindow = null;
        }

        if (recvItems.Count == 0)
            SwitchOnButtons();
        else
            PlayNextAnimation();
    }

    /// <summary>
    /// Restores the idle screen: the "activate" label and text, an enabled activate button, opened
    /// locker doors, and unblocked back and shop buttons.
    /// </summary>
    private void SwitchOnButtons()
    {
        activatePortalText.SetActive(true);
        SetActivateButtonState(ACTIVATE_LOC_KEY, true);
        ChangeButtonsInteractivity(true);
    }

    /// <summary>
    /// Closes the locker doors and hides the activate text; back and shop keep their current
    /// interactivity.
    /// </summary>
    private void SwitchOffButtons()
    {
        activateButton.interactable = false;
        activatePortalText.SetActive(false);
        lockerAnimator.SetBool(lockerIsOpenedParam, false);
    }

    /// <summary>
    /// Moves the hero icon into a new info window. Level 0 or no level-up record unlocks "continue"
    /// straight away; otherwise it waits for the exp animation and the level-up window.
    /// </summary>
    private System.Collections.IEnumerator HeroReceieveAnimation(PortalObjectInfo receivedObj)
    {
        yield return new WaitForSeconds(recvItemAppearDelay);
        recvItemAnimator.SetTrigger(recvItemTrigger);
        snakeAnimator.SetBool(snakeClosedParamName, true);
        yield return new WaitForSeconds(recvItemInfoWindowAppearDelay);

        heroInfoWindow = Instantiate(heroInfoPrefab);
        heroInfoWindowAnimator = heroInfoWindow.GetComponent<Animator>();
        Local.HeroProgress hero = Local.PlayerProgress.Instance.GetPlayersHero(receivedObj.BaseHeroInfo.Id);
        heroInfoWindow.BuildForPortal(receivedObj.BaseHeroInfo, hero);

        yield return null; //this pause is necessary to make position getting works correctly
        ImageSetter transitObj = Instantiate(transitionPrefab);
        // Passing false keeps the transition's local layout relative to the new window.
        transitObj.transform.SetParent(heroInfoWindow.transform, false);
        transitObj.setUpImage(receivedObj.ImagePath, true);
        itemObject.gameObject.SetActive(false);
        transitObj.GetComponent<Animator>().SetTrigger(heroTransitionTrigger);

        // A level-0 hero, or one without LastLevelUpInfo, has nothing to animate from.
        if (hero.CurrentLevel == 0 || hero.LastLevelUpInfo == null)
        {
            // Continue is unlocked immediately because no exp animation or level-up window
            // follows.
            SetActivateButtonState(CONTINUE_LOC_KEY, true);
        }
        else
        {
            yield return new WaitForSeconds(DelayBeforeFirstExpAnimation);
            heroInfoWindow.HeroPortrait.PlayExpAnimation(true);
            // The handler unsubscribes itself, so it runs once for this reveal.
            heroInfoWindow.HeroPortrait.AnimationFinished += OnExpAnimationFinished;
        }
    }

    /// <summary>
    /// Continue stays locked until the level-up window closes. If the window instance is null, the
    /// method logs and returns without unlocking continue.
    /// </summary>
    private void OnExpAnimationFinished(Local.HeroProgress hero)
    {
        heroInfoWindow.HeroPortrait.AnimationFinished -= OnExpAnimationFinished;

        LevelUpWindow levelUpWindow = Instantiate(UI.WindowPrefabs.Instance.levelUpWindowPrefab);
        if (levelUpWindow == null)
        {
            Debug.LogWarning("OpenLevelUpWindow failed : Instantiate(levelUpWindowPrefab) returned null");
            return;
        }
        levelUpWindow.Build(hero, hero.LastLevelUpInfo);
        levelUpWindow.Closed += () =>
        {
            heroInfoWindow.HeroPortrait.BuildActualHeroProgress(hero); //set HeroPortrait to show max (new) current exp as 0
            SetActivateButtonState(CONTINUE_LOC_KEY, true);
        };
    }

    /// <summary>
    /// A soul reveal uses no info window; it shows the soul star, and the click handler hides the
    /// star through soulStarHideTrigger.
    /// </summary>
    private System.Collections.IEnumerator SoulReceieveAnimation(PortalObjectInfo receivedObj)
    {
        yield return new WaitForSeconds(recvItemAppearDelay);
        recvItemAnimator.SetTrigger(recvItemTrigger);
         snakeAnimator.SetBool(snakeClosedParamName, true);
        yield return new WaitForSeconds(recvItemInfoWindowAppearDelay);
        
        itemObject.gameObject.SetActive(false);
        soulStarAnimator.SetTrigger(soulStarShowTrigger);

        yield return new WaitForSeconds(DoorsDelayAfterSoul);
        SetActivateButtonState(CONTINUE_LOC_KEY, true);
    }

    private System.Collections.IEnumerator ItemReceieveAnimation(PortalObjectInfo receivedObj)
    {
        yield return new WaitForSeconds(recvItemAppearDelay);
        recvItemAnimator.SetTrigger(recvItemTrigger);
        yield return new WaitForSeconds(recvItemInfoWindowAppearDelay);

        itemInfoWindow = Instantiate(itemInfoPrefab);
        itemInfoWindow.Build(receivedObj.ItemInfo, new Local.ItemProgress(receivedObj.ItemInfo));
        // With the toner and close button hidden, the window is dismissed through the continue
        // click, which calls itemInfoWindow.Close.
        itemInfoWindow.HideToner();
        itemInfoWindow.HideCloseButton();
        itemInfoWindowAnimator = itemInfoWindow.GetComponent<Animator>();
        yield return null; //this pause is necessary to make position getting works correctly
        itemInfoWindowAnimator.SetTrigger(itemInfoWindowShowTrigger);

        ImageSetter transitObj = Instantiate(transitionPrefab);
        transitObj.setUpImage(receivedObj.ImagePath, false);
        transitObj.transform.SetParent(itemInfoWindow.transform, false);
        itemObject.gameObject.SetActive(false);
        transitObj.GetComponent<Animator>().SetTrigger(itemTransitionTrigger);

        snakeAnimator.SetBool(snakeClosedParamName, true);
        
        SetActivateButtonState(CONTINUE_LOC_KEY, true);
    }

    /// <summary>
    /// Loads the sprite from Resources by path and places it at the hero or item anchor. Hero icons
    /// scale itemObject to 2.2, and items use 1. The scale is set on the shared itemObject, so each
    /// loop pass writes the same value.
    /// </summary>
    protected void SetImage(string imageName, bool item)
    {
        Sprite sprite = Resources.Load<Sprite>(imageName);
        foreach (var image in itemImages)
        {
            image.sprite = sprite; 
            image.SetNativeSize();
            if (!item)
                itemObject.localScale = HERO_ICON_SIZE_MULTIPLIER*Vector3.one; // big size of hero icons looks better
            else
                itemObject.localScale = Vector3.one;
            // The pivot comes from the sprite so the image aligns on the anchor position set next.
            image.rectTransform.pivot = UI.BattleLoading.HeroAvatar.GetPivot(sprite);
            image.rectTransform.position = !item ? heroPosition.position : itemPosition.position;
        }
    }

    #endregion

    #region System Methods

    /// <summary>
    /// Wires the network events before any click can call ActivatePortal; backButton's listener
    /// passes true to SetState, whereas BackButtonClicked passes false.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        particles = GetComponentsInChildren<ParticleSystem>();
        portalNetwork = new PortalNetwork();
        portalNetwork.ActivationFailed += OnReceiveFailed;
        portalNetwork.ActivationStart += OnStartConnection;
        portalNetwork.ActivationSucceded += OnReceiveItems;
        activateButton.onClick.AddListener(OnActiveButtonClicked);
        backButton.onClick.AddListener(() => StateManager.SetState(StateManager.State.Hub, true, 0f));
        shopButton.onClick.AddListener(() => OpenStoreButton.ShowStore());
        buttonsToBlock.Add(backButton);
        buttonsToBlock.Add(shopButton);
    }

    /// <summary>
    /// Enables the activate button, relabels it from the localization key and opens the locker
    /// doors.
    /// </summary>
    private void SetActivateButtonState(string locKey, bool isEnabled)
    {
        activateButton.interactable = true;
        Localization.Localizer.LocalizeAndShow(activeButtonText, locKey);
        lockerAnimator.SetBool(lockerIsOpenedParam, true);
    }

    /// <summary>
    /// Unblocks back and shop and keeps the "activate" label while the connection animation starts.
    /// </summary>
    private void OnStartConnection()
    {
        ChangeButtonsInteractivity(true);
        portalAnimator.SetTrigger(portalStartConnectionTrigger);
        snakeAnimator.SetBool(snakeClosedParamName, true);
        SetActivateButtonState(ACTIVATE_LOC_KEY, true);
    }

    /// <summary>
    /// Plays the close-connection animation and restores the "activate" label and the buttons, so
    /// activation can be requested again.
    /// </summary>
    private void OnReceiveFailed()
    {
        ChangeButtonsInteractivity(true);
        portalAnimator.SetTrigger(portalCloseConnectionTrigger);
        snakeAnimator.SetBool(snakeClosedParamName, true);
        SetActivateButtonState(ACTIVATE_LOC_KEY, true);
    }

    private void ChangeButtonsInteractivity(bool isInteractable)
    {
        buttonsToBlock.ForEach(delegate(Button button) { button.interactable = isInteractable; });
    }

    #endregion

    public override void BackButtonClicked()
    {
        // While back and shop are blocked during an activation request, the back action is
        // ignored.
        if (backButton.interactable)
            StateManager.SetState(StateManager.State.Hub, false, 0f);
    }
    public override bool IsCanShowUpdateAlert { get { return true; }}
}
