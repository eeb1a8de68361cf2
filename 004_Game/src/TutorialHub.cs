/*
 * Walks the player through hub screen features in the order of a serialized queue. It points at
 * each entry whose activity is unlocked and not yet marked shown in TutorialTriggers under the Hub
 * type. Start waits one frame through WaitAndStart, which resets the index and calls ShowNext.
 * ShowNext either opens the player-info window first or goes straight to Show, which marks the
 * previous entry, moves to the next eligible one, and sets up the tutorial panel and highlight so
 * that a tap leads back into ShowNext. A single live instance is kept in a static field so the
 * static properties can report progress.
 */
#region Using Directives

using Match3.Mechanics;

using System;
using System.Collections;
using System.Collections.Generic;

using Game.Common;
using Game.Settings;

using Local;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

#endregion

public sealed class TutorialHub : TutorialBase {
    #region Fields

    [SerializeField]
    private HubScreen hubScreen;
    [SerializeField]
    private GameObject playerInfoPanel;
    [SerializeField]
    private GameObject playerInfoPanelStub;
    [SerializeField]
    private GameObject bankPanel;
    [SerializeField]
    private GameObject bankPanelStub;
    [SerializeField]
    private Element[] elementQueue;

    /// <summary>
    /// Set in Awake and cleared only when Show runs out of queue entries.
    /// </summary>
    private bool isShowing;

    /// <summary>
    /// Position in elementQueue of the entry being pointed out. A value of -1 means none yet, and
    /// Show advances it before using it.
    /// </summary>
    private int index = -1;

    /// <summary>
    /// Name component of the player-info window, set when that window is opened. While this
    /// component is disabled, IsShowing reports false.
    /// </summary>
    private TutorialSetName setName;

    #endregion

    #region Properties

    /// <summary>
    /// True while the live instance exists and is still walking the queue. It becomes false once
    /// the player-info window has been opened and its TutorialSetName component is disabled.
    /// </summary>
    public static bool IsShowing {
        get {
            return instance != null
                && instance.isShowing
                && (instance.setName == null || instance.setName.enabled);
        }
    }

    /// <summary>
    /// Type of the entry being pointed out. It returns default(ElementType), which is 0 and matches
    /// no named value, when there is no instance or the index is -1 or past the end of the queue.
    /// </summary>
    public static ElementType CurrentElement {
        get {
            if (instance == null || instance.index < 0 || instance.index >= instance.elementQueue.Length) {
                return default(ElementType);
            } else {
                return instance.elementQueue[instance.index].type;
            }
        }
    }

    #endregion

    #region Structs

    /// <summary>
    /// One queue entry: what to point at, the activity whose unlock and shown flag gate it, the
    /// text lines handed to the tutorial panel, a flag passed inverted to the panel, and the
    /// analytics step used as the panel trigger for hub buttons.
    /// </summary>
    [Serializable]
    public struct Element {
        #region Fields

        public ElementType type;
        public PlayerProgress.GameActivities.Activity activity;
        public List<string> desc;
        public bool tapOnScreen;
        public GameAnalyticsTracker.TutorialSteps tutorialStep;

        #endregion
    }

    #endregion

    #region Enums

    /// <summary>
    /// Values 1 to 5 are cast straight to HubButton.ButtonType in Show to look up a hub button, so
    /// they must keep matching that enum. PlayerInfo and Bank have their own cases and never reach
    /// the cast.
    /// </summary>
    public enum ElementType {
        PlayerInfo = 100,
        Bank = 150,
        Heroes = 1,
        Inventory = 2,
        Portal = 3,
        Adventure = 4,
        PvP = 5
    }

    #endregion

    #region Methods

    /// <summary>
    /// Wrappers over TutorialTriggers fixed to the Hub tutorial type and keyed by activity.
    /// </summary>
    public static bool IsShowed(PlayerProgress.GameActivities.Activity activity) {
        return TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Hub, activity);
    }
    public static void SetShowed(PlayerProgress.GameActivities.Activity activity) {
        TutorialTriggers.Showed(TutorialTriggers.TutorialType.Hub, activity);
    }

    #endregion

    private void Awake() {
        instance = this;
        isShowing = true;
    }

    /// <summary>
    /// Clears the static reference only if it still points here, so destroying an older object does
    /// not drop a newer instance.
    /// </summary>
    private void OnDestroy() {
        if (instance == this) {
            instance = null;
        }
    }

    private static TutorialHub instance = null;

    #region Methods

    /// <summary>
    /// While a blocking window is on top, the walkthrough never starts for this object.
    /// </summary>
    private void Start() {
        if (UI.BaseWindow.TopWindow() is UI.BlockingWindow) {
            return;
        }


        StartCoroutine(WaitAndStart());
    }

    /// <summary>
    /// Waits until the end of the current frame before the first target is looked up.
    /// </summary>
    private IEnumerator WaitAndStart() {
        yield return new WaitForEndOfFrame();

        index = -1;
        ShowNext();
    }

    private void ShowNext() {
        // When the entry just shown was PlayerInfo, the panel is hidden, then the player-info
        // window is opened and asked to set the name; closing that window resumes with Show. Any
        // other case hides both stubs and calls Show directly.
        if (index > -1 && elementQueue[index].type == ElementType.PlayerInfo) {
            TutorialPanel.Hide(() => {
                var window = Instantiate(UI.WindowPrefabs.Instance.playerInfo);
                window.Closed += () => { Show(); };
                setName = window.GetComponent<TutorialSetName>();
                setName.SetName();
            });
        } else {
            playerInfoPanelStub.SetActive(false);
            bankPanelStub.SetActive(false);
            Show();
        }
    }

    private void Show() {
        // Marks the entry that was just pointed out as shown, so it is not repeated on a later
        // visit.
        if (index > -1) {
            TutorialTriggers.Showed(TutorialTriggers.TutorialType.Hub, elementQueue[index].activity);
        }
        // Skips entries whose activity is still locked or already shown, and PvP while lives are
        // below the PvP activation cost. Example: with a queue of Heroes then Inventory and only
        // Heroes unlocked, the first call stops at index 0. The next call marks Heroes, skips
        // Inventory, reaches the end, hides the panel and clears isShowing.
        while (true) {
            index += 1;
            if (index >= elementQueue.Length) {
                TutorialPanel.Hide();
                isShowing = false;
                return;
            }

            #region 11/16/2016 BURNING CRUTCH

            // там, где HubButtonPvP, есть такая хитрая логика про то, что при первом нажатии скрывается тьма экрана.
            // кроме того, внутри кнопки есть куча сложной логики и если все это использовать как есть, то будет раза в три больше кода
            // по сравнению с вариантом тупо отдельных ПвП кнопок для Хаба и ПвП боя.
            if (Local.PlayerProgress.Instance.Info.IsUnlocked(elementQueue[index].activity) &&
                !(elementQueue[index].activity == PlayerProgress.GameActivities.Activity.PvP && Local.PlayerProgress.Instance.Lifes < SingletonBehaviour<PlayerSettings>.Instance.PvpActivationCostLifes) &&
                !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Hub, elementQueue[index].activity)) {
                break;
            }

            #endregion
        }

        // Chooses the object to point at. The two panels turn on their stubs and log fixed
        // analytics steps. Any other type is looked up as a hub button, and only a found button
        // enables the click-forwarding path.
        bool drawOnEvent = false;
        List<GameAnalyticsTracker.TutorialSteps> triggers = null;
        GameObject target;
        switch (elementQueue[index].type) {
            case ElementType.PlayerInfo:
                target = playerInfoPanel;
                GameAnalyticsTracker.TutorialStep(GameAnalyticsTracker.TutorialSteps.TutorialStep16);
                playerInfoPanelStub.SetActive(true);
                break;
            case ElementType.Bank:
                target = bankPanel;
                bankPanelStub.SetActive(true);
                GameAnalyticsTracker.TutorialStep(GameAnalyticsTracker.TutorialSteps.TutorialStep19);
                break;
            default:
                HubButton btn = hubScreen.GetButton((HubButton.ButtonType)elementQueue[index].type);
                target = btn != null ? btn.gameObject : null;
                drawOnEvent = btn != null;
                triggers = new List<GameAnalyticsTracker.TutorialSteps> { elementQueue[index].tutorialStep };
                break;
        }

        // Root canvas of the target, passed to the highlight. The target may be null when no hub
        // button was found.
        Canvas canvas = UI.UIHelper.FindRootCanvas(target);

        // Portal and Inventory buttons take the direct-tap path even when the button is found.
        if (drawOnEvent
            && elementQueue[index].activity != PlayerProgress.GameActivities.Activity.Portal
            && elementQueue[index].activity != PlayerProgress.GameActivities.Activity.Inventory
        ) {
            // показать ИКС, при нажатии на который покажем туторскую панельку
            TutorialPanel.Show(target, () => {
                // The callback reads index when it fires, not when it is built. Index changes only
                // inside Show, so it still names the same entry. After the panel is hidden, the
                // entry is marked shown and the tap is forwarded to every IPointerClickHandler on
                // the target. This path does not call ShowNext.
                TutorialHighlight.Instance.Reset();

                TutorialPanel.Hide(() => {
                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.Hub, elementQueue[index].activity);
                    if (target != null) {
                        var handlers = target.GetComponents<IPointerClickHandler>();
                        for (int i = 0; i < handlers.Length; i++) {
                            handlers[i].OnPointerClick(new PointerEventData(EventSystem.current));
                        }
                    }
                });
            },
            elementQueue[index].desc,
            triggers,
            !elementQueue[index].tapOnScreen
            );

            // показать туторскую подсветку, по нажатию на которую скроем ИКС и отобразим туторскую панельку
            TutorialHighlight.Instance.Highlight(target, canvas);
        } else if (target == null) {
            // No hub button to point at, so move on to the next entry.
            ShowNext();
        } else {
            // нам нужен мгновенный клик в тех случаях, когда:
            // - можно кликнуть прямо на портал. иначе туторскую панельку не будем скрывать
            // - когда в этим экран открывается автоматически и мы закрываем туторскую панельку при клике на крестик
            TutorialPanel.Show(target, () => {
                // On this path, tapping the highlight calls ShowNext, which marks this entry and
                // moves on.
                TutorialHighlight.Instance.Reset();
            },
            elementQueue[index].desc,
            null,
            !elementQueue[index].tapOnScreen
            );

            // подсветка с мгновенным кликом по кнопке
            TutorialHighlight.Instance.Highlight(target, canvas, () => { ShowNext(); });
        }
    }

    /// <summary>
    /// Marks every activity as shown for the Hub type, so Show finds no eligible entry afterwards.
    /// </summary>
    private static void Skip() {
        foreach (PlayerProgress.GameActivities.Activity activity in Enum.GetValues(typeof(PlayerProgress.GameActivities.Activity))) {
            TutorialTriggers.Showed(TutorialTriggers.TutorialType.Hub, activity);
        }
    }

    #endregion
}
