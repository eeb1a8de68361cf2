/*
 * A chest slot in the treasury UI, driven by a state. Each Build method sets CurrentState, whose
 * setter shows the matching block and either resets the chest icons or starts their ready-to-open
 * animation. Update counts the opening timer down once a second and switches to OpeningDone when
 * the end time passes; after that the icons bob every frame. Every child button raises OnClick.
 * The StartFlyAnimation and StartMiddleAnimationCoroutine coroutines play animator states and wait
 * for AllowNextAction, sharing the static isAnimPlaying flag and StateManager input blocking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Settings;
using UnityEngine;
using UnityEngine.UI;

public class TreasuryChestSlot : MonoBehaviour {
    /// <summary>
    /// The setter shows one block for each state, except Empty, which shows none.
    /// </summary>
    public enum States : int {
        Empty = 0,
        Locked = 1,
        OpeningAllowed = 2,
        OpeningDisallowed = 3,
        OpeningInProgress = 4,
        OpeningDone = 5
    }

    /// <summary>
    /// Starts with a no-op handler, so the event can be raised when nothing has subscribed.
    /// </summary>
    public event Action<TreasuryChestSlot> OnClick = (_ => { });

    [SerializeField] Text openTimeCurrentText;

    [SerializeField] RectTransform openingAllowedBlock;
    [SerializeField] RectTransform openingDisallowedBlock;
    [SerializeField] RectTransform openingInProgressBlock;
    [SerializeField] RectTransform openingDoneBlock;
    [SerializeField] RectTransform lockedSlotBlock;
    [SerializeField] Transform chestRoot;
    [SerializeField] Image chestBottomIconImage;
    [SerializeField] Image chestTopIconImage;
    [SerializeField] RectTransform raysRoot;
    [SerializeField] TreasuryChestAnimation animationSettings;
    [SerializeField] Image[] frames;
    [SerializeField] Transform frameAnglesRoot;
    [SerializeField] Image[] frameAngles;
    [SerializeField] Button fullAreaClicker;

    /// <summary>
    /// Set once the icons' layout has been captured; the captured values are the baseline for both
    /// the reset and the bob animation.
    /// </summary>
    bool initialTransformDone;
    Vector2 initialPositionBottom = default(Vector2);
    Vector3 initialScaleBottom = default(Vector3);
    Vector2 initialPositionTop = default(Vector2);
    Vector3 initialScaleTop = default(Vector3);
    /// <summary>
    /// Counts animation cycles in OpeningDone; the fractional part drives the curves and the whole
    /// value drives the rays' growth.
    /// </summary>
    float animationTime;
    Animator animator;

    /// <summary>
    /// Static, so it is shared by every slot; it is cleared at the end of the middle coroutine or
    /// when any slot is destroyed.
    /// </summary>
    public static bool isAnimPlaying = false;
    /// <summary>
    /// Set by AllowNextAction and consumed, then reset, by whichever coroutine is waiting.
    /// </summary>
    private bool allowNextAction = false;
    /// <summary>
    /// Updated only while the end time is still ahead; it keeps its last value afterwards.
    /// </summary>
    public TimeSpan timeRemain;
    private const string flyState = "fly";
    private const string middleState = "open2";

    States currentState = States.Empty;

    public Sprite Icon {
        get { return chestBottomIconImage.sprite; }
    }

    public States CurrentState {
        get { return currentState; }
        protected set {
            // Leaving OpeningDone moves frameAnglesRoot three sibling places back up, undoing the
            // shift made on entering that state.
            if (currentState == States.OpeningDone && value != currentState) {
                frameAnglesRoot.SetSiblingIndex(frameAnglesRoot.GetSiblingIndex() + 3);
            }
            currentState = value;
            // Every block is hidden first, so at most one is visible after the switch.
            openingAllowedBlock.gameObject.SetActive(false);
            openingDisallowedBlock.gameObject.SetActive(false);
            openingInProgressBlock.gameObject.SetActive(false);
            openingDoneBlock.gameObject.SetActive(false);
            lockedSlotBlock.gameObject.SetActive(false);

            switch (currentState) {
            case States.OpeningInProgress:
                openingInProgressBlock.gameObject.SetActive(true);
                break;
            case States.OpeningAllowed:
                openingAllowedBlock.gameObject.SetActive(true);
                break;
            case States.OpeningDisallowed:
                openingDisallowedBlock.gameObject.SetActive(true);
                break;
            case States.OpeningDone:
                openingDoneBlock.gameObject.SetActive(true);
                //on bg fix
                frameAnglesRoot.SetSiblingIndex(frameAnglesRoot.GetSiblingIndex() - 3);
                break;
            case States.Locked:
                lockedSlotBlock.gameObject.SetActive(true);
                break;
            case States.Empty:
                break;
            }

            // Captures the baseline before the reset below; otherwise the icons would be set to
            // the zero defaults.
            CheckInitialTransform();
            if (currentState == States.OpeningDone) {
                // The rays start at zero scale and grow in AnimateChestReadyToOpen.
                animationTime = 0;
                raysRoot.localScale = Vector3.zero;
                raysRoot.gameObject.SetActive(true);
            } else {
                // States other than OpeningDone put the icons back to their captured layout,
                // cancelling any bob.
                chestBottomIconImage.rectTransform.anchoredPosition = initialPositionBottom;
                chestBottomIconImage.rectTransform.localScale = initialScaleBottom;
                chestTopIconImage.rectTransform.anchoredPosition = initialPositionTop;
                chestTopIconImage.rectTransform.localScale = initialScaleTop;
                raysRoot.gameObject.SetActive(false);
            }

            // While the full-area button isn't interactable, the slot is greyed out through its
            // material only.
            if (fullAreaClicker != null && !fullAreaClicker.interactable) {
                DisableUI.SetEnabled(gameObject, false, onlyMaterial: true);
            }
        }
    }

    public void BuildForChest(int chestId) {
        // If the chest is null, the icons are still assigned, but no frame shows and the price
        // becomes -1.
        var chest = TreasureChestSettings.GetInstance(chestId);
        chestBottomIconImage.enabled = true;
        chestBottomIconImage.sprite = TreasuryController.Instance.GetBottomSpriteOfChest(chestId);
        chestTopIconImage.enabled = true;
        chestTopIconImage.sprite = TreasuryController.Instance.GetTopSpriteOfChest(chestId);
        HideFrames();
        if (chest != null) {
            // Rarity picks index 0 to 3 in both frames and frameAngles, so both arrays need at
            // least four entries; any other rarity leaves every frame hidden.
            switch (chest.Rarity) {
            case Rarity.Common:
                frames[0].gameObject.SetActive(true);
                frameAngles[0].gameObject.SetActive(true);
                break;
            case Rarity.Rare:
                frames[1].gameObject.SetActive(true);
                frameAngles[1].gameObject.SetActive(true);
                break;
            case Rarity.Epic:
                frames[2].gameObject.SetActive(true);
                frameAngles[2].gameObject.SetActive(true);
                break;
            case Rarity.Legendary:
                frames[3].gameObject.SetActive(true);
                frameAngles[3].gameObject.SetActive(true);
                break;
            }
        }

        // -1 means there is no fast-opening price, matching BuildEmpty and BuildLocked.
        FastOpeningPrice = chest != null ? chest.FastOpeningPrice : -1;
    }

    private void HideFrames() {
        foreach (var frame in frames) {
            frame.gameObject.SetActive(false);
        }

        foreach (var angle in frameAngles) {
            angle.gameObject.SetActive(false);
        }
    }

    public void BuildEmpty() {
        HideFrames();
        // While a fly or open animation runs, the icons stay enabled so it remains visible.
        if (!isAnimPlaying) {
            chestBottomIconImage.enabled = false;
            chestTopIconImage.enabled = false;
        }

        CurrentState = States.Empty;
        FastOpeningPrice = -1;
    }

    public void BuildLocked() {
        HideFrames();
        chestBottomIconImage.enabled = false;
        chestTopIconImage.enabled = false;
        CurrentState = States.Locked;
        FastOpeningPrice = -1;
    }

    public void BuildOpeningAllowed() {
        CurrentState = States.OpeningAllowed;
    }

    DateTime openingEndTime;
    float timerRefreshInterval;

    /// <summary>
    /// openDate is the opening end time and is compared with GameCore.CurrentTimeUtc. A zero
    /// interval forces a refresh on the next Update.
    /// </summary>
    public void BuildOpeningInProgress(DateTime openDate) {
        openingEndTime = openDate;
        timerRefreshInterval = 0;
        CurrentState = States.OpeningInProgress;
    }

    public void BuildOpeningDone() {
        CurrentState = States.OpeningDone;
    }

    public void BuildDisallowed() {
        CurrentState = States.OpeningDisallowed;
    }

    public int FastOpeningPrice { get; private set; }
    public int Index { get; set; }

    /// <summary>
    /// Only the first call captures anything; later calls from the setter and the animation do
    /// nothing.
    /// </summary>
    void CheckInitialTransform() {
        if (!initialTransformDone) {
            initialPositionBottom = chestBottomIconImage.rectTransform.anchoredPosition;
            initialScaleBottom = chestBottomIconImage.rectTransform.localScale;
            initialPositionTop = chestTopIconImage.rectTransform.anchoredPosition;
            initialScaleTop = chestTopIconImage.rectTransform.localScale;
            initialTransformDone = true;
        }
    }

    void Awake() {
        animator = GetComponent<Animator>();
        // Passing true includes inactive children, so buttons inside hidden state blocks also
        // raise OnClick.
        allButtons = gameObject.GetComponentsInChildren<Button>(true);
        foreach (var b in allButtons) {
            b.onClick.AddListener(OnAnyButtonClicked);
        }

        // Runs before the first state is set, so the baseline is the layout built in the editor.
        CheckInitialTransform();
        CurrentState = States.Empty;
    }

    void Update() {
        if (CurrentState == States.OpeningInProgress) {
            // The text refreshes only when the interval reaches zero, and the interval then resets
            // to one second.
            timerRefreshInterval -= Time.deltaTime;

            if (timerRefreshInterval <= 0) {
                var currentTime = GameCore.CurrentTimeUtc;
                var timerText = "--:--:--";

                if (openingEndTime > currentTime) {
                    var openTimeCurrent = openingEndTime - currentTime;
                    timeRemain = openingEndTime - currentTime;
                    // Hours come from TotalHours, so long waits don't wrap: 1 day 2 h 3 m 4 s
                    // shows as 26:03:04.
                    timerText = string.Format("{0:D2}:{1:D2}:{2:D2}", (int) openTimeCurrent.TotalHours,
                        openTimeCurrent.Minutes, openTimeCurrent.Seconds);
                } else if (CurrentState == States.OpeningInProgress) {
                    BuildOpeningDone();
                    TreasuryController.Instance.InvalidateTreasuryCache();
                }

                openTimeCurrentText.text = timerText;
                timerRefreshInterval = 1;
            }
        }

        if (currentState == States.OpeningDone) {
            AnimateChestReadyToOpen();
        }
    }

    void AnimateChestReadyToOpen() {
        CheckInitialTransform();
        // animationSpeed sets cycles per second; t keeps only the fraction in [0,1), so the curves
        // repeat every cycle.
        animationTime += animationSettings.animationSpeed * Time.deltaTime;
        float t = animationTime % 1;
        float maxSecs = 1.25f;
        // Rays scale to twice the elapsed cycles, capped at 1.25: at 0.5 cycles the scale is 1,
        // and after 1.25 cycles it stays at 1.25.
        if (animationTime <= maxSecs) {
            float ct = Mathf.Min(animationTime * 2, maxSecs);
            raysRoot.localScale = new Vector3(ct, ct, 1);
        }

        // The bottom icon rises by jumpHeight times the jump curve and is scaled on each axis by
        // its own curve.
        Vector2 pos = initialPositionBottom;
        pos.y += animationSettings.jumpHeight * animationSettings.jumpAnimation.Evaluate(t);
        chestBottomIconImage.rectTransform.anchoredPosition = pos;
        Vector3 scale = initialScaleBottom;
        scale.x *= animationSettings.scaleAnimationX.Evaluate(t);
        scale.y *= animationSettings.scaleAnimationY.Evaluate(t);
        chestBottomIconImage.rectTransform.localScale = scale;

        // The top icon follows the bottom one. Their original offset is scaled by the bottom's
        // current scale, so an offset of (0,40) at scale.y 0.9 puts the top 36 higher. The top's
        // scale keeps its original ratio to the bottom's, so the bottom scale components must be
        // non-zero.
        pos.x += (initialPositionTop.x - initialPositionBottom.x) * scale.x;
        pos.y += (initialPositionTop.y - initialPositionBottom.y) * scale.y;
        scale.x *= initialScaleTop.x / initialScaleBottom.x;
        scale.y *= initialScaleTop.y / initialScaleBottom.y;
        scale.z *= initialScaleTop.z / initialScaleBottom.z;
        chestTopIconImage.rectTransform.anchoredPosition = pos;
        chestTopIconImage.rectTransform.localScale = scale;
    }

    Button[] allButtons;

    void OnAnyButtonClicked() {
        if (OnClick != null) {
            OnClick(this);
        }
    }

    public IEnumerator StartFlyAnimation(Action action) {
        // A slot with Index -1 hides its frames here and is destroyed in OnAtimationEnd.
        if (Index == -1) {
            frameAngles[0].transform.parent.gameObject.SetActive(false);
            frames[0].transform.parent.gameObject.SetActive(false);
        }

        Play(flyState);
        isAnimPlaying = true;
        StateManager.BlockSystemClick = true;
        // Raycasts on the current state's raycaster are switched off, and only
        // StartMiddleAnimationCoroutine turns them back on.
        StateManager.Current.GetComponent<GraphicRaycaster>().enabled = false;

        //add canvas to show the open animation of the chest
        var canvas = this.gameObject.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder += 2;
        chestBottomIconImage.enabled = true;
        yield return new WaitForSeconds(0.02f);

        Vector2 target = new Vector2(0, 0);
        float time = 0;
        bool actionDone = false;
        // For about 1.08 s, chestRoot moves toward world origin with a lerp factor rising from 0
        // to 1. If AllowNextAction arrives during this time, the action runs at once, a single
        // time.
        while (time <= 1.08f) {
            var perc = time / 1.08f;
            chestRoot.position = Vector2.Lerp(chestRoot.position, target, perc);
            time += Time.deltaTime;

            if (allowNextAction) {
                action();
                allowNextAction = false;
                actionDone = true;
            }

            yield return null;
        }

        // Otherwise the coroutine waits for AllowNextAction; without an Animator the wait is
        // skipped entirely.
        if (!actionDone) {
            while (animator != null) {
                if (!allowNextAction) {
                    yield return null;
                } else {
                    allowNextAction = false;
                    break;
                };
            }
        }

        // Only the click block is lifted; the raycaster stays disabled.
        StateManager.BlockSystemClick = false;
        if (chestBottomIconImage != null) {
            chestBottomIconImage.enabled = false;
            chestTopIconImage.enabled = false;
        }

        // Either path runs the action exactly once.
        if (!actionDone) {
            action();
        }
    }

    public void AllowNextAction() {
        allowNextAction = true;
    }    

    public void StartMiddleAnimation(GameEvent.EventRewardWindowShower rewardShower) {
        StartCoroutine(StartMiddleAnimationCoroutine(rewardShower));
    }

    /// <summary>
    /// Waits for AllowNextAction, then hides the icons, shows the next reward and restores input
    /// and the shared flag.
    /// </summary>
    public IEnumerator StartMiddleAnimationCoroutine(GameEvent.EventRewardWindowShower rewardShower) {
        Play(middleState);
        StateManager.BlockSystemClick = true;
        chestBottomIconImage.enabled = true;
        chestTopIconImage.enabled = true;
        while (animator != null) {
            if (!allowNextAction) {
                yield return null;
            } else {
                allowNextAction = false;
                break;
            };
        }

        if (chestBottomIconImage != null) {
            chestBottomIconImage.enabled = false;
            chestTopIconImage.enabled = false;
        }

        rewardShower.ShowNextReward();
        isAnimPlaying = false;
        StateManager.BlockSystemClick = false;
        StateManager.Current.GetComponent<GraphicRaycaster>().enabled = true;
    }

    /// <summary>
    /// Removes the temporary canvas; a slot with Index -1 is destroyed completely.
    /// </summary>
    public void OnAtimationEnd() {
        Destroy(this.gameObject.GetComponent<Canvas>());
        if (Index == -1) {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Plays an animator state by name, and does nothing without an Animator.
    /// </summary>
    void Play(string trigger) {
        if (animator == null) return;

        animator.Play(trigger);
    }

    /// <summary>
    /// Clears the shared flag so a slot destroyed mid-animation doesn't leave other slots keeping
    /// their icons in BuildEmpty.
    /// </summary>
    private void OnDestroy() {
        isAnimPlaying = false;
    }
}
