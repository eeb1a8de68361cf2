/*
 * Draws one battle marker on the adventure map and starts that battle when it is tapped. Assigning
 * BattleInfo picks a reward icon, shows stars, and sets one of three animator states: opened,
 * completed or closed. PlayOpenAnimation and PlayCompleteAnimation play the transitions that
 * AdventureMap asks for after a battle has just been won. A tap passes through the bank check, the
 * chest warnings and the lives check before StateAdventure starts the battle. A static flag shared
 * by all markers then blocks further taps. Triggers fire through a delayed coroutine that
 * re-enables the animator, which is otherwise switched off shortly after setup.
 */
using System;
using System.Collections;
using HAPClient.Progress;
using Local;
using Localization;
using UI;
using UI.DialogWindows;
using UI.PvEMap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdventureMapPointVisual : MonoBehaviour, IPointerClickHandler
{
    [NonSerialized]
    private BattleInfo battleInfo;
    /// <summary>
    /// False for battles that are neither completed nor opened; taps on such markers do nothing.
    /// </summary>
    private bool canOpened;

    private int battleNumber;
    private bool isBigMoney;

    [SerializeField]
    private float completeAnimationDelay = 0.1f;

    [SerializeField]
    private float openAnimationDelay = 0.8f;

    [SerializeField]
    private float clickedAnimationDuration = 0.8f;

    [SerializeField]
    private Animator rootAnimator;

    [SerializeField]
    private RectTransform heroIconRoot;

    [SerializeField]
    private Image heroIcon;

    [SerializeField]
    private RectTransform thingIconRoot;

    [SerializeField]
    private Image thingIcon;

    [SerializeField]
    private RectTransform moneyIconRoot;

    [SerializeField]
    private Image moneyIcon;

    [SerializeField]
    private RectTransform moneyBigIconRoot;

    [SerializeField]
    private Image moneyBigIcon;

    [SerializeField]
    private RectTransform chestIconRoot;

    [SerializeField]
    private Image chestIcon;

    /// <summary>
    /// Delay before the clicked trigger fires; clickedAnimationDuration is the separate delay
    /// before the battle actually starts.
    /// </summary>
    [SerializeField]
    private float clickedAnimationDelay;    

    [SerializeField]
    private Text battleNumberLabel;

    [SerializeField]
    private Transform sign;

    /// <summary>
    /// Seconds per full turn of the sign; at 8 it turns 45 degrees per second clockwise.
    /// </summary>
    [SerializeField]
    private float period = 8f;

    [SerializeField]
    private StarsIndicator starsIndicator;

    [SerializeField]
    private Sprite lockedHeroImage;

    [SerializeField]
    private Sprite lockedItemImage;

    [SerializeField]
    private Sprite lockedMoneyImage;

    [SerializeField]
    private Sprite lockedMoneyBigImage;

    [SerializeField]
    private Sprite lockedChestImage;

    /// <summary>
    /// Hides Component.transform behind a value cached in Awake.
    /// </summary>
    public UnityEngine.Transform transform { get; private set; }

    private bool isVisible = true;
    public bool IsVisible
    {
        get { return isVisible; }
        // Changes are ignored while a transition animation has been started; on becoming visible
        // again, the trigger for the stored state is set anew.
        set
        {
            if (value != isVisible && !IsActiveAnimation)
            {
                isVisible = value;
                gameObject.SetActive(value);
                if (isVisible)
                {
                    switch (state)
                    {
                        case States.Completed:
                            BuildForCompleted();
                            break;
                        case States.Opened:
                            BuildForOpened();
                            break;
                        default:
                            BuildForClosed();
                            break;
                    }
                }
            }
        }
    }

    public BattleInfo BattleInfo
    {
        get { return battleInfo; }
        // Setting null only fires the closed trigger and leaves icons, state and flags as they
        // were.
        set
        {
            battleInfo = value;
            if (battleInfo == null)
            {
                BuildForClosed();
                return;
            }

            // The marker counts as the last battle when no last battle is recorded or the ids
            // match; a closed battle clears the flag below.
            IsLastBattle = StateAdventure.LastBattleInfo == null || StateAdventure.LastBattleInfo.Id == battleInfo.Id;

            canOpened = true;           
            if (battleInfo.IsCompleted)
            {
                starsIndicator.gameObject.SetActive(true);
                starsIndicator.SetUp(battleInfo.Stars);
            }
            else
            {
                starsIndicator.gameObject.SetActive(false);
            }
            


            // Icon priority is hero, then item, then chest, then coins; all roots are hidden
            // first, so only one icon shows.
            var hero = battleInfo.SearchHeroInReward();
            var item = battleInfo.SearchItemInReward();
            var chest = battleInfo.SearchChestInReward();
            heroIconRoot.gameObject.SetActive(false);
            thingIconRoot.gameObject.SetActive(false);
            moneyIconRoot.gameObject.SetActive(false);
            moneyBigIconRoot.gameObject.SetActive(false);
            chestIconRoot.gameObject.SetActive(false);
            if (hero != null)
            {
                heroIconRoot.gameObject.SetActive(true);
                heroIcon.sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(hero,
                    null, GameObjectsImagesUtils.HeroImageType.Icon);
            }
            else if (item != null)
            {
                thingIconRoot.gameObject.SetActive(true);
                thingIcon.sprite = GameObjectsImagesUtils.LoadItemImage(item);
            }
            else if (chest != null)
            {
                chestIconRoot.gameObject.SetActive(true);
                chestIcon.sprite = GameObjectsImagesUtils.LoadTreasureChestImage(chest);
            }
            else
            {
                isBigMoney = false;
                if (battleInfo != null)
                {
                    // Coins count as big when the gold of the last reward entry reaches the
                    // instance's BigCoinsLimit: with a limit of 500, 500 gold shows the big icon
                    // and 499 the small one.
                    var reward = battleInfo.GetRewardInfoByIndex(battleInfo.GetRewardInfosCount() - 1);
                    if (reward != null && battleInfo.Instance != null)
                    {
                        var bigCoinsToLimitCount = battleInfo.Instance.BigCoinsLimit;
                        isBigMoney = reward.Gold >= bigCoinsToLimitCount;
                    }
                }
                moneyIconRoot.gameObject.SetActive(!isBigMoney);
                moneyBigIconRoot.gameObject.SetActive(isBigMoney);
            }

            // Completed takes precedence over opened, and only closed battles lose canOpened and
            // the last-battle flag.
            if (battleInfo.IsCompleted)
            {
                BuildForCompleted();
                state = States.Completed;
            }
            else if (battleInfo.IsOpened)
            {
                BuildForOpened();
                state = States.Opened;
            }
            else
            {
                IsLastBattle = false;
                canOpened = false;
                BuildForClosed();
                state = States.Closed;
            }

            // [ProgressiveTweening] Вырубаем аниматор успокоиться значениями до нужных триггеров.
            // Он нередко начинает шаманить уже после того, как конфигурация установлена.
            StartCoroutine(InvokeWithDelay(0.1f, () => {
                    rootAnimator.enabled = false;
            }));
            // Advances the animator once, so the state trigger just set takes effect before the
            // delayed disable.
            rootAnimator.Update(Time.deltaTime);
        }
    }

    public int BattleNumber
    {
        get { return battleNumber; }
        set
        {
            battleNumber = value;
            battleNumberLabel.text = battleNumber.ToString();
        }
    }

    public bool IsLastBattle { get; private set; }

    private enum States
    {
        Opened,
        Completed,
        Closed,
    }

    private const string TRIGGER_COMPLETED = "completed";
    private const string TRIGGER_OPENED = "opened";
    private const string TRIGGER_CLOSED = "closed";

    private const string TRIGGER_PLAY_COMPLETE = "complete";
    private const string TRIGGER_PLAY_OPEN = "open";
    private const string TRIGGER_PLAY_CLICKED = "clicked";

    /// <summary>
    /// Set by both play methods; while it is set, IsVisible ignores changes.
    /// </summary>
    public bool IsActiveAnimation { get; private set; }

    /// <summary>
    /// Resets every trigger so stale ones cannot fire, shows the opened state, then fires the
    /// complete transition after completeAnimationDelay.
    /// </summary>
    public void PlayCompleteAnimation()
    {
        IsActiveAnimation = true;
        ResetTriggers();
        BuildForOpened();
        StartCoroutine(InvokeWithDelay(completeAnimationDelay, () => 
            {
                rootAnimator.SetTrigger(TRIGGER_PLAY_COMPLETE);
            }));
    }

    /// <summary>
    /// Shows the closed state first, then fires the open transition after openAnimationDelay, which
    /// is 0.8 s by default.
    /// </summary>
    public void PlayOpenAnimation()
    {
        IsActiveAnimation = true;
        BuildForClosed();
        StartCoroutine(InvokeWithDelay(openAnimationDelay, () => 
            {
                rootAnimator.SetTrigger(TRIGGER_PLAY_OPEN);
            }));
    }

    /// <summary>
    /// Turns the animator back on before running the action; for the disabling call in BattleInfo,
    /// this means the animator is switched on and then straight off again.
    /// </summary>
    private IEnumerator InvokeWithDelay(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        rootAnimator.enabled = true;
        action();
    }

    private void ResetTriggers()
    {
        rootAnimator.ResetTrigger(TRIGGER_CLOSED);
        rootAnimator.ResetTrigger(TRIGGER_COMPLETED);
        rootAnimator.ResetTrigger(TRIGGER_OPENED);
        rootAnimator.ResetTrigger(TRIGGER_PLAY_COMPLETE);
        rootAnimator.ResetTrigger(TRIGGER_PLAY_OPEN);
        rootAnimator.ResetTrigger(TRIGGER_PLAY_CLICKED);
        rootAnimator.enabled = true;
    }

    /// <summary>
    /// While rewards remain untaken on a completed battle, the visible reward icon swaps to its
    /// locked sprite; the check order matches the root that BattleInfo activated.
    /// </summary>
    private void BuildForCompleted()
    {
        rootAnimator.SetTrigger(TRIGGER_COMPLETED);

        if (battleInfo.IsAllRewardsTaken)
        {
            return;
        }

        if (heroIconRoot.gameObject.activeSelf)
        {
            heroIcon.sprite = lockedHeroImage;
        }
        else if (thingIconRoot.gameObject.activeSelf)
        {
            thingIcon.sprite = lockedItemImage;
        }
        else if (chestIconRoot.gameObject.activeSelf)
        {
            chestIcon.sprite = lockedChestImage;
        }
        else if (moneyBigIconRoot.gameObject.activeSelf)
        {
            moneyBigIcon.sprite = lockedMoneyBigImage;
        }
        else
        {
            moneyIcon.sprite = lockedMoneyImage;
        }
    }

    private void BuildForClosed()
    {
        rootAnimator.SetTrigger(TRIGGER_CLOSED);
    }

    private void BuildForOpened()
    {
        rootAnimator.SetTrigger(TRIGGER_OPENED);
    }

    private States state = States.Closed;

    /// <summary>
    /// Shared by all markers: every Awake sets it true, and it turns false once any marker starts a
    /// battle, blocking taps until another marker is created.
    /// </summary>
    static bool canStartBattle = false;

    /// <summary>
    /// Taps are ignored in the bank state, for unset or closed battles, and while a battle start is
    /// under way.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (StateManager.CurrentState == StateManager.State.Bank)
            return;
        if (BattleInfo == null || !canOpened || !canStartBattle)
            return;

        SoundClick.Play();

        var chest = battleInfo.SearchChestInReward();
        // For an untaken chest, a warning appears when the last connection failed or the treasury
        // has no empty slot; confirming it continues to TryStartBattle, and otherwise nothing
        // starts.
        if (chest != null && !battleInfo.ChestTaken)
        {
            if (!ClientProgress.Instance.IsLastConnectionSuccess)
            {
                var window = Instantiate(WindowPrefabs.Instance.treasureChestWarning);
                window.SetUpTurnOnInternet(chest.Id);
                window.Confirm += () => TryStartBattle(eventData);
                return;
            }
            if (!TreasuryController.Instance.HasEmptySlots())
            {
                var window = Instantiate(WindowPrefabs.Instance.treasureChestWarning);
                window.SetUpNoSlotForChest(chest.Id);
                window.Confirm += () => TryStartBattle(eventData);
                return;
            }
        }
        TryStartBattle(eventData);
    }

    private void TryStartBattle(PointerEventData eventData)
    {
        try
        {
            // With at least one life, a battle that is opened but not completed plays the clicked
            // animation and starts after clickedAnimationDuration, while a completed one starts at
            // once; in both cases the map stops taking input.
            if (PlayerProgress.Instance.Lifes >= 1)
            {
                if (battleInfo.IsOpened && !battleInfo.IsCompleted)
                {
                    StartCoroutine(InvokeWithDelay(clickedAnimationDelay, () =>
                    {
                        rootAnimator.SetTrigger(TRIGGER_PLAY_CLICKED);                    
                    }));
                    StartCoroutine(InvokeWithDelay(clickedAnimationDuration, () =>
                    {
                        StateAdventure.StartBattleByInfo(battleInfo);
                    }));
                }
                else
                {
                    StateAdventure.StartBattleByInfo(battleInfo);
                }

                canStartBattle = false;
                StateAdventure.IsInteractable = false;
            }
            else
            {
                // Without lives, the battle is remembered and the lives dialog is shown. When the
                // dialog closes, the tap is replayed from the start, including the chest checks,
                // but only if a life is now available, the dialog was not closed by going to the
                // bank, and it was not closed for lack of money.
                StateAdventure.LastBattleInfo = battleInfo;
                var window = Instantiate(WindowPrefabs.Instance.notEnoughLifesDialogPrefab);
                if (window == null)
                    return;
                window.Closed += () =>
                {
                    if (PlayerProgress.Instance.Lifes < 1)
                        return;
                    if (window.ClosedByState == StateManager.State.Bank)
                        return;
                    if (window.IsClosedDueToNoMoney)
                        return;
                    // ReSharper disable once PossibleNullReferenceException
                    (this as IPointerClickHandler).OnPointerClick(eventData);
                };
                window.Show();
            }
        }
        catch (Exception e)
        {
            // Any failure is logged, and the tap otherwise has no effect.
            Debug.LogError("StartBattle() failed: " + e.Message);
        }
    }

    private void Awake()
    {
        transform = base.transform;
        // Re-arms the shared start flag for all markers.
        canStartBattle = true;
    }

    private void Update()
    {
        sign.Rotate(0f, 0f, -Time.deltaTime * 360f / period);
    }
}
