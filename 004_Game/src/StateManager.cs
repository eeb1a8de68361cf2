/*
 * Switches the game between full-screen states, one at a time, and tells subscribers about each
 * switch. SetState rejects calls while a switch is under way, picks the music and starts
 * ChangeStatesCoroutine. That coroutine closes open windows and, for listed states, shows the
 * Loading state first. SetStateCoroutine then sends End for the old state, instantiates the new
 * state's prefab, sends Start, destroys the old object, unloads assets and sends StartCompleted.
 * All bookkeeping is static and shared. Awake fills it from inspector data and chooses the first
 * state from tutorial progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Local;
using UI;
using UI.DialogWindows;
using System.Linq;

public sealed class StateManager : Elsarex.Framework.MonoCached, Match3.Game.Interfaces.IStateManager
{
    #region props
    private const float POPUP_WINDOWS_CLOSING_WAITING_TIME = 0.2f;
    /// <summary>
    /// Values are single bits, so several states can be combined with | for subscriptions and for
    /// the prefab cache set; All sets every bit.
    /// </summary>
    public enum State
    {
        None = 0,
        Hub = 1 << 0,
        Battle = 1 << 1,
        BattleReward = 1 << 2,
        Map = 1 << 3,
        Portal = 1 << 4,
        Inventory = 1 << 5,
        Bank = 1 << 6,
        Heroes = 1 << 7,
        Loading = 1 << 8,
        LoadingPvE = 1 << 9,
        WinPvE = 1 << 10,
        LosePvE = 1 << 11,
        LoadingPvP = 1 << 12,
        BattleRewardPvP = 1 << 13,
        WinPvP = 1 << 14,
        LosePvP = 1 << 15,
        DrawPVP = 1 << 16,
        LoadingEventPVP = 1 << 17,
        LoseEventPVP = 1 << 18,
        WinEventPVP = 1 << 19,
        BattleRewardEventPvP = 1 << 20,
        Event = 1 << 21,
        Treasury = 1 << 22,
        All = ~0,
    }
    public interface ISubscriber : Elsarex.Framework.ISubscriber<StateChangeData, State>
    {
    }

    public enum StateEvent
    {
        Start = 1 << 0,
        End = 1 << 1,
        StartCompleted = 1 << 2
    }

    /// <summary>
    /// StateAbstract component of the instantiated object for CurrentState, set in LoadState.
    /// </summary>
    private static StateAbstract currentStateGO = null;
    /// <summary>
    /// Filled in Awake from stateInfos; Dictionary.Add throws if two entries share a State.
    /// </summary>
    private static Dictionary<State, StateInfo> stateInfosDictionary = new Dictionary<State, StateInfo>();

    [SerializeField]
    private StateInfo[] stateInfos;

    /// <summary>
    /// Delivers StateChangeData to subscribers registered for a group of states.
    /// </summary>
    private static EventPublisher<State, StateChangeData> publisher = new EventPublisher<State, StateChangeData>();
    [SerializeField]
    private List<State> statesNeededLoadingScreen = new List<State>();

    /// <summary>
    /// Stays true from SetState until assets are unloaded near the end of SetStateCoroutine, longer
    /// than switching; Update ignores input while it is set.
    /// </summary>
    public static bool IsSwitching { get; private set; }

    /// <summary>
    /// Cleared right after LoadState, so SetState calls made by Start subscribers are accepted
    /// while the old state is still being torn down.
    /// </summary>
    private static bool switching = false;
    private static List<State> statesNeededLoadingScreenStatic = new List<State>();

    private static readonly State statesSetBattleStart = State.Battle | State.LoadingPvE;
    private static readonly State statesSetBattleEventStart = State.LoadingEventPVP;

    public static State SwithingTo { get; private set; }

    /// <summary>
    /// A state is cached when (state &amp; set) == state. Hub: 1 &amp; set = 1, so it is cached.
    /// Map: 8 &amp; set = 0 ≠ 8, so it is reloaded each time. None (0) also passes this test.
    /// </summary>
    private static readonly State statesForCachePrefabs = 
        State.Hub | 
        State.BattleReward | 
        State.Portal | 
        State.Inventory | 
        State.Bank | 
        State.Heroes | 
        State.LoadingPvE | 
        State.LoadingPvP;

    /// <summary>
    /// Holds loaded prefab assets, not instances; LoadState instantiates a fresh copy from them.
    /// </summary>
    private static Dictionary<State, GameObject> statesCache = new Dictionary<State, GameObject>();
    #endregion props

    /// <summary>
    /// While true, the Escape key handling in Update does nothing.
    /// </summary>
    public static bool BlockSystemClick { get; set; }

    public static void Reset()
    {
        // Предыдущий менеджер уничтожен Unity, инициализируем все заново

        Debug.Log("StateManager.Reset()");
        // Clears every static so the next Awake starts from empty; replacing publisher drops all
        // subscribers. The app then syncs progress and quits.
        switching = false;
        CurrentState = State.None;
        currentStateGO = null;
        stateInfosDictionary = new Dictionary<State, StateInfo>();
        publisher = new EventPublisher<StateManager.State, StateChangeData>();
        UnloadUnused();
        statesCache = new Dictionary<State, GameObject>();

        HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.SyncProgressWithCloud();
        Application.Quit();
    }

    public static State LastState { get; private set; }

    public static State CurrentState { get; private set; }

    public static StateAbstract Current { get { return currentStateGO; } }

    /// <summary>
    /// states may combine several flags, so one subscriber can follow several states.
    /// </summary>
    public static void Subscribe(Elsarex.Framework.ISubscriber<StateChangeData, State> subscriber, State states)
    {
        publisher.AddGroup(states, subscriber);
    }

    public static void UnSubscribe(Elsarex.Framework.ISubscriber<StateChangeData, State> subscriber, State states)
    {
        publisher.RemoveGroup(states, subscriber);
    }

    /// <summary>
    /// Ignored while a switch is running, and when state equals CurrentState unless force is set.
    /// Battle leaves the current music playing; LoadingPvE and LoadingEventPVP get combat tracks;
    /// every other state gets the main track.
    /// </summary>
    public static void SetState(State state, bool force = false, float delay = 0f)
    {
        if (switching)
            return;

        if (CurrentState == state && !force)
            return;

        string musicName = "main_music";
        switch (state)
        {
            case State.LoadingPvE:
                musicName = "combat_music_3";
                break;
            case State.LoadingEventPVP:
                musicName = "combat_event_music";
                break;
            case State.Battle:
                musicName = null;
                break;
            default:
                musicName = "main_music";
                break;
        }

        if (musicName != null)
        {
            Sounds.PlayMusic(musicName, false);
        }

        // LastState is recorded before the switch starts, so it holds the state being left even
        // while the coroutine waits.
        LastState = CurrentState;
        SwithingTo = state;
        switching = true;
        IsSwitching = true;

        Coroutiner.StartCoroutine(ChangeStatesCoroutine(state, delay));
    }

    /// <summary>
    /// delay is waited first, so open windows are closed only after it has passed.
    /// </summary>
    private static IEnumerator ChangeStatesCoroutine(State state, float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        bool someWindowsClosed = false;
        // Iterates a copy of AllWindows, so a Close that changes the list does not break the loop;
        // the Stack yields the windows in reverse of the list's order.
        Stack<BaseWindow> activeWindows = new Stack<BaseWindow>(BaseWindow.AllWindows);
        foreach (var window in activeWindows)
        {
            if(window != null)
            {
                window.Close();
                someWindowsClosed = true;
            }
        }

        // CurrentState is still the state being left here, so this resets the reminder flag only
        // when leaving the Hub.
        if(CurrentState == State.Hub)
        {
            GameEvent.EventsController.Instance.IsReminderWindowShowing = false;
        }

        // Waits 0.2 s only if at least one window was closed.
        if (someWindowsClosed)
            yield return new WaitForSeconds(POPUP_WINDOWS_CLOSING_WAITING_TIME);

        // The Loading state is inserted only for listed targets and not when reloading the same
        // state. It is fully switched in, plus one frame, before the target state loads.
        if (statesNeededLoadingScreenStatic.Contains(state))
        {
            if (CurrentState != state)
            {
                yield return Coroutiner.StartCoroutine(SetStateCoroutine(State.Loading));
                yield return null;
            }
        }

        yield return Coroutiner.StartCoroutine(SetStateCoroutine(state));
    }

    private static IEnumerator SetStateCoroutine(State state)
    {
        // Holds the switch while a visible loading screen is not yet ready to hide.
        if (LoadingScreen.IsShowed)
        {
            while (!LoadingScreen.CanHide)
            {
                yield return null;
            }
        }

        var reloadCurrentState = state == CurrentState;
        var isBattleScreen = state == State.Battle || state == State.LoadingPvE || state == State.LoadingPvP;

        // Map and Loading skip the end-of-frame wait.
        if (state != StateManager.State.Map
            && state != StateManager.State.Loading)
        {
            yield return new WaitForEndOfFrame();
        }
        
        
        // End goes to subscribers of the old state, and only when a state object exists.
        if (currentStateGO != null)
            publisher.Send(CurrentState, new StateChangeData(CurrentState, state, StateEvent.End));

        var last = Current;
        // An old state that allows destruction is removed before the new one loads; nulling last
        // keeps the later wait and Destroy from touching it again.
        if (last != null && last.IsCanDestroy)
        {
            UnloadCurrentState();
            last = null;
        }

        WindowPrefabs cache = WindowPrefabs.Instance;
        if (cache != null)
            cache.ClearCache();

        // oldState is captured before CurrentState changes, so both Start and StartCompleted
        // report the state that was left.
        var oldState = CurrentState;
        CurrentState = state;
        LoadState(state);
        switching = false;

        publisher.Send(state, new StateChangeData(oldState, state, StateEvent.Start));

        // For battle screens the old object stays alive, after the new state starts, until it
        // reports IsCanDestroy. For other targets it is destroyed at once.
        if (isBattleScreen
            && last != null
            && !last.IsCanDestroy)
        {
            while (last != null
            && !last.IsCanDestroy)
            {
                yield return null;
            }
            yield return null;
        }

        if (last != null)
        {
            last.OnDeactivate();
            Destroy(last.gameObject);
        }
        
        yield return null;

        // Runs after the new state is active and the old object is destroyed, so its assets count
        // as unused.
        UnloadUnused();
        IsSwitching = false;

        LoadingScreen.Hide();
        publisher.Send(state, new StateChangeData(oldState, state, StateEvent.StartCompleted));
    }

    /// <summary>
    /// Must run before any SetState call, because SetStateCoroutine and LoadState read
    /// stateInfosDictionary.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        statesNeededLoadingScreenStatic = statesNeededLoadingScreen;

        Match3.Game.Interface.Register<Match3.Game.Interfaces.IStateManager>(this);

        foreach (var stateInfo in stateInfos)
        {
            stateInfosDictionary.Add(stateInfo.State, stateInfo);
        }

        foreach (var stateInfo in stateInfos)
        {
            // берём те состояния, которые нужно закешировать
            if ((stateInfo.State & statesForCachePrefabs) != stateInfo.State)
                continue;

            var state = Resources.Load(stateInfosDictionary[stateInfo.State].ResourcesPath, typeof(GameObject)) as GameObject;
            statesCache.Add(stateInfo.State, state);
        }

        if (stateInfos.Length > 0)
        {
            // Outdated clients always start in the Hub, whatever the tutorial progress.
            if (!OldClientBlocker.IsActualVersion)
            {
                SetState(State.Hub);
            }
            else
            {
                switch (PlayerProgress.Instance.Tutorial.CurrentState)
                {
                    case Tutorial.State.FirstBattle:
                        SetState(State.Map);
                        break;

                    case Tutorial.State.SecondBattle:
                        if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvE2))
                        {
                            SetState(State.Map);
                            break;
                        }
                        else
                        {
                            // This path starts the battle through StateAdventure instead of
                            // calling SetState directly.
                            StateAdventure.StartBattleByInfo(AreaSystem.Instance.GetByIndex(0).GetPointByIndex(0).Instance.GetBattleInfo(1));
                        }

                        break;

                    case Tutorial.State.FinalWords:
                        SetState(State.Map);
                        break;

                    default:
                        switch (TutorialHeroes.NeedShow)
                        {
                            case TutorialHeroes.TutorialType.EquipItem:
                                if (TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Hub, TutorialHub.ElementType.Heroes))
                                {
                                    SetState(State.Heroes);
                                    return;
                                }
                                break;
                            case TutorialHeroes.TutorialType.SwipePages:
                            case TutorialHeroes.TutorialType.SecondHero:
                            case TutorialHeroes.TutorialType.SecondSlot:
                                SetState(State.Heroes);
                                return;
                        }

                        // With no non-null hero in the squad the Heroes screen opens; otherwise
                        // the first configured state opens.
                        bool isNoHeroes = true;

                        foreach (HeroProgress hero in PlayerProgress.Instance.Squad.Heroes)
                        {
                            if (hero != null)
                            {
                                isNoHeroes = false;
                                break;
                            }
                        }

                        SetState(isNoHeroes ? State.Heroes : stateInfos[0].State);
                        break;
                }
            }
        }
    }

    void Update()
    {
        if(IsSwitching)
        {
            return;
        }

        // Escape closes the top window if any is open. Otherwise it triggers the current state's
        // back action, except in Inventory before the FirstItem tutorial has been shown. Nothing
        // happens before the tutorial is partially completed.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!TutorialBase.IsTutorialPartiallyCompleted())
            {
                return;
            }

            if (IsSwitching || BlockSystemClick)
                return;

            if (BaseWindow.AllWindows.Count > 0)
            {
                CloseWindow();
                SoundClick.Play();
            }
            else if (!(CurrentState == State.Inventory && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.FirstItem)))
            {
                Current.BackButtonClicked();
                SoundClick.Play();
            }
        }
    }

    /// <summary>
    /// A confirm dialog's cancel handler is read before Clicked and invoked after it, so that
    /// dialog gets both its click handling and its cancel action.
    /// </summary>
    private static void CloseWindow()
    {
        UnityEngine.Events.UnityAction act = null;
        ConfirmDialog conf = BaseWindow.TopWindow() as ConfirmDialog;

        if (conf != null)
        {
            act = conf.OnCancelClick;
        }

        BaseWindow.TopWindow().Clicked();

        if (act != null)
        {
            act();
        }
    }

    private void OnDestroy()
    {
        Match3.Game.Interface.Unregister<Match3.Game.Interfaces.IStateManager>(this);
    }

    /// <summary>
    /// Uses the cached prefab if present; otherwise it loads from the state's ResourcesPath, which
    /// needs a stateInfosDictionary entry. Cacheable states are stored, then instantiated and
    /// activated.
    /// </summary>
    private static void LoadState(State state)
    {
        GameObject newStateGO = statesCache.ContainsKey(state)
                              ? statesCache[state]
                              : Resources.Load(stateInfosDictionary[state].ResourcesPath, typeof(GameObject)) as GameObject;

        if ((state & statesForCachePrefabs) == state)
        {
            statesCache[state] = newStateGO;
        }

        GameObject stateObject = UnityEngine.Object.Instantiate(newStateGO);
        currentStateGO = stateObject.GetComponent<StateAbstract>();
        currentStateGO.OnActivate();
    }

    /// <summary>
    /// OnDeactivate runs before Destroy. currentStateGO is not cleared here; LoadState replaces it
    /// right after.
    /// </summary>
    private static void UnloadCurrentState()
    {
        if (currentStateGO == null)
            return;

        currentStateGO.OnDeactivate();

        Destroy(currentStateGO.gameObject);
    }

    /// <summary>
    /// Starts asset unloading without waiting for it, then collects only generation 0.
    /// </summary>
    private static void UnloadUnused()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect(0);
    }

    /// <summary>
    /// Waits for asset unloading to finish, then runs a full collection and waits for finalizers.
    /// </summary>
    private static IEnumerator UnloadUnusedAsync()
    {
        AsyncOperation op = Resources.UnloadUnusedAssets();

        while (!op.isDone)
        {
            yield return null;
        }

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }

    void Match3.Game.Interfaces.IStateManager.GoToMainMenu()
    {
        SetState(State.Hub);
    }

    void Match3.Game.Interfaces.IStateManager.GoToBattle()
    {
        SetState(State.Battle);
    }
}

/// <summary>
/// Immutable payload for subscribers: the states on both sides of a switch and which phase (Start,
/// End, StartCompleted) is being reported.
/// </summary>
public class StateChangeData
{
    public StateChangeData(StateManager.State oldState, StateManager.State newState, StateManager.StateEvent @event)
    {
        OldState = oldState;
        NewState = newState;
        Event = @event;
    }

    public StateManager.State OldState { get; private set; }
    public StateManager.State NewState { get; private set; }
    public StateManager.StateEvent Event { get; private set; }
}
