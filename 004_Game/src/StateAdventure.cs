/*
 * Drives the adventure (PvE) map screen: it picks which area to show, builds that area's
 * scrollable map of battle points with buttons to move to the next and previous areas, and starts
 * battles from it. OnActivate repairs tutorial progress, rebinds the remembered last battle to the
 * live object in AreaSystem, chooses an area and calls LoadArea. LoadArea records the loaded, next
 * and previous areas for the switch buttons to use. Static helpers walk AreaSystem in index order,
 * reading only each area's first point instance, to count stars, completed battles and global
 * battle numbers. A coroutine chain shows the reward for a finished area and then moves the map to
 * the newly opened one.
 */
using Local;
using System;
using System.Collections.Generic;
using UI;
using UI.DialogWindows;
using UI.HeroInfo;
using UI.PvE_map;
using UI.PvEMap;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Localization;

using Game.Common;

public class StateAdventure : StateAbstract, BaseWindow.IWindowsStateListener
{

    private const string ADVENTURE_MAPS_RESOURCES_PATH = "adventure_maps/";
    private const string ADVENTURE_MAP_PREFAB_NAME_FORMAT = "map_{0}";

    #region Static properties
    /// <summary>
    /// Set once per activation from LastOpenedBattleInfo, which StartBattleByInfo fills only for
    /// battles not yet completed, so it is true only when such a battle has since been won.
    /// </summary>
    public static bool IsLastOpenedBattleWin { get; private set; }
    public static BattleInfo LastOpenedBattleInfo { get; private set; }
    /// <summary>
    /// Written by StartBattleByInfo and read when choosing and scrolling the map; OnActivate may
    /// replace it with the matching live object or move it forward past three-star battles.
    /// </summary>
    public static BattleInfo LastBattleInfo { get; set; }
    public static int TotalStarsCount { get; private set; }
    public static int TotalCompletedBattles { get; private set; }
    /// <summary>
    /// Battle after the current one in global order. Past an area's last battle it goes on to the
    /// next area's first battle, but only if the current area is completed and is not the last
    /// area; otherwise it returns null.
    /// </summary>
    public static BattleInfo NextBattleInfo
    {
        get
        {
            BattleInfo currinfo = InstancesSystem.Instance.CurrentBattleInfo;
            if (currinfo == null)
            {
                return null;
            }

            BattleInfo itererUsed = null;
            for (int i = 0; i < AreaSystem.Instance.Count; i++)
            {
                Area arenaIter = AreaSystem.Instance.GetByIndex(i);
                Area.InstancePoint instPoinlIter = arenaIter.GetPointByIndex(0);
                Instance instanceIter = instPoinlIter.Instance;

                for (int j = 0; j < instanceIter.Count; j++)
                {
                    BattleInfo battleInfoIter = instanceIter.GetBattleInfo(j);
                    // Set on the previous pass when the current battle was found, so the battle
                    // returned here is the one right after it.
                    if (itererUsed != null)
                    {
                        return battleInfoIter;
                    }

                    if (battleInfoIter.Id == currinfo.Id)
                    {
                        itererUsed = battleInfoIter;
                    }
                }

                // Current battle was the last in this area: continue into the next area only if
                // this area is completed and another area exists.
                if (itererUsed != null)
                {
                    Area arena = itererUsed.Instance.Area;
                    if (!arena.IsCompletedArea || i == AreaSystem.Instance.Count - 1)
                    {
                        return null;
                    }
                }
            }
            return null;
        }
    }
    /// <summary>
    /// True when the current battle's Id belongs to any tutorial area; battles are matched by Id
    /// rather than by reference.
    /// </summary>
    public static bool LastIsTutorial
    {
        get
        {
            BattleInfo endBattle = InstancesSystem.Instance.CurrentBattleInfo;
            if (endBattle == null)
            {
                return false;
            }

            for (int i = 0; i < AreaSystem.Instance.Count; i++)
            {
                Area arenaIter = AreaSystem.Instance.GetByIndex(i);
                if (!arenaIter.IsTutorial)
                {
                    continue;
                }

                Area.InstancePoint instPoinlIter = arenaIter.GetPointByIndex(0);
                Instance instanceIter = instPoinlIter.Instance;
                for (int j = 0; j < instanceIter.Count; j++)
                {
                    BattleInfo battleInfoIter = instanceIter.GetBattleInfo(j);
                    if (battleInfoIter != null && battleInfoIter.Id == endBattle.Id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Set by LoadArea to the newly created map; it is an instance property despite the region it
    /// sits in.
    /// </summary>
    public AdventureMap AdventureMap { get; private set; }
    #endregion

    #region Static methods
    /// <summary>
    /// True only while the active state is a StateAdventure whose raycaster component exists and is
    /// enabled.
    /// </summary>
    public static bool IsInteractable
    {
        get
        {
            StateAdventure adventure = StateManager.Current as StateAdventure;
            if (adventure != null)
            {
                UnityEngine.EventSystems.BaseRaycaster caster = adventure.GetComponent<UnityEngine.EventSystems.BaseRaycaster>();
                if (caster != null)
                {
                    return caster.enabled;
                }
            }
            return false;
        }
        set
        {
        }
    }

    /// <summary>
    /// Counts areas from index 0 only until the first incomplete one. For example, completed,
    /// completed, incomplete, completed gives 2.
    /// </summary>
    public static int ComputeCompletedAreasCount()
    {
        int count = 0;
        for (int i = 0; i < AreaSystem.Instance.Count; ++i)
        {
            Area area = AreaSystem.Instance.GetByIndex(i);
            if (area.IsCompletedArea)
            {
                count++;
            }
            else
            {
                break;
            }
        }

        return count;
    }
    #endregion

    [SerializeField]
    private ScrollRect mapScroll;
    [SerializeField]
    private RectTransform headerRoot;
    [SerializeField]
    private AdventureMapPointVisual mapPointPrefab;
    [SerializeField]
    private RectTransform pointsVisualsRoot;
    [SerializeField]
    private AreaSwitchButton switchButtonPrefab;
    [SerializeField]
    private WinstrickController winstrick;
    [SerializeField]
    private StateButton backButton;
    [SerializeField]
    private AdventureMapStatusPanel mapStatusPanel;

    /// <summary>
    /// Minimum height of the spacer rows that hold the next and previous area buttons at the top
    /// and bottom of the map.
    /// </summary>
    [SerializeField]
    private float spaceSizeForMapSwitchButton = 150f;

    /// <summary>
    /// Set by LoadArea; TryToLoadNextArea and LoadPreviousArea read them, and they stay null when
    /// the neighbour is a tutorial area.
    /// </summary>
    private Area loadedArea, nextArea, previousArea;

    public override void OnActivate()
    {
        InstancesSystem.Instance.Start(null);
        PlayerProgress.Instance.Save();

        BaseWindow.AddWindowsStateListener(this);

        // Read and then cleared, so the win flag describes only the battle opened just before this
        // activation.
        IsLastOpenedBattleWin = LastOpenedBattleInfo == null ? false : LastOpenedBattleInfo.IsCompleted;
        LastOpenedBattleInfo = null;

        // Если оба туториала PvE уже показаны - первые два боя первой области засчитываются пройденными
        if (TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvE)
            && TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvE2))
        {
            // Both tutorial battles are the first two entries of the first point instance of area
            // 0.
            BattleInfo tutorSlideBattle = AreaSystem.Instance.GetByIndex(0).GetPointByIndex(0).Instance.GetBattleInfo(0);
            BattleInfo tutorTaskBattle = AreaSystem.Instance.GetByIndex(0).GetPointByIndex(0).Instance.GetBattleInfo(1);

            if (!tutorSlideBattle.IsCompleted)
            {
                // Each battle is completed only if it isn't already, with 1 passed as the second
                // argument.
                AreaSystem.Instance.GetByIndex(0).GetPointByIndex(0).Instance.Complete(tutorSlideBattle, 1);
            }
            if (!tutorTaskBattle.IsCompleted)
            {
                AreaSystem.Instance.GetByIndex(0).GetPointByIndex(0).Instance.Complete(tutorTaskBattle, 1);
            }
        }


        // Восстанавливаем операцию из ЛАСТ BATTLE INFO на актуальное состояние
        if (LastBattleInfo != null)
        {
            // The exit flag ends the outer area loop as well; the break alone would leave only the
            // inner loop.
            bool exit = false;

            for (int i = 0; i < AreaSystem.Instance.Count && !exit; i++)
            {
                Area arenaIter = AreaSystem.Instance.GetByIndex(i);
                if (!exit)
                {
                    Area.InstancePoint instPoinlIter = arenaIter.GetPointByIndex(0);
                    for (int j = 0; j < instPoinlIter.Instance.Count && !exit; j++)
                    {
                        BattleInfo battleInfoIter = instPoinlIter.Instance.GetBattleInfo(j);
                        if (battleInfoIter.Id == LastBattleInfo.Id)
                        {
                            // The stored object may be a different object with the same Id; it is
                            // replaced so that later reads of Stars and IsCompleted see the live
                            // progress.
                            if (battleInfoIter != LastBattleInfo)
                            {
                                Debug.LogWarningF("ACTUALIZE StateAdventure.LastBattleInfo instance to hash = " + battleInfoIter.GetHashCode() + " from hash " + LastBattleInfo.GetHashCode());
                            }
                            LastBattleInfo = battleInfoIter;
                            exit = true;
                            break;
                        }
                    }
                }
            }
        }

        Area newArea = null;
        // Until the tutorial is complete and the PvE tutorial has been shown, the area at index 1
        // is always opened.
        if (!PlayerProgress.Instance.Tutorial.IsComplete || !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvE))
        {
            newArea = AreaSystem.Instance.GetByIndex(1);
        }
        else if (LastBattleInfo != null)
        {
            // After a three-star result the map moves to the next battle without three stars. For
            // example, with stars 3, 3, 2 and the first battle as last, the loop stops at the
            // third battle, which becomes LastBattleInfo.
            if (LastBattleInfo.IsCompleted && LastBattleInfo.Stars == 3)
            {
                BattleInfo nextInstanceBattle = LastBattleInfo;
                do
                {
                    nextInstanceBattle = nextInstanceBattle.Instance.GetNextBattle(nextInstanceBattle);
                }
                while (nextInstanceBattle != null && nextInstanceBattle.Stars == 3);

                newArea = LastBattleInfo.Instance.Area;
                // Every later battle has three stars and the area is complete, so the following
                // area is opened; if that is null, ComputeCurrentArea decides below.
                if (newArea.IsCompletedArea && nextInstanceBattle == null)
                {
                    newArea = LastBattleInfo.Instance.Area.Next;
                }
                else if (nextInstanceBattle != null)
                {
                    LastBattleInfo = nextInstanceBattle;
                }
            }
            else
            {
                newArea = LastBattleInfo.Instance.Area;
            }
        }
        if (newArea == null)
        {
            newArea = ComputeCurrentArea();
        }

        // The statistics are refreshed after loading because LoadArea may complete the area and
        // grant its reward.
        LoadArea(newArea);
        RefreshAdventureStatistics();
    }

    public override void OnDeactivate()
    {
        BaseWindow.RemoveWindowsStateListener(this);
    }

    /// <summary>
    /// Bound to the top switch button. It moves on when the loaded area is complete or can be
    /// completed now; otherwise it opens a window showing collected against required stars. With no
    /// next area it shows the no-more-areas dialog.
    /// </summary>
    public void TryToLoadNextArea()
    {
        if (nextArea != null)
        {
            if (loadedArea.IsCompletedArea || loadedArea.TryToComplete())  // если мы не обработали успешности завершения локации, то обрабатываем
            {
                LoadArea(nextArea);
            }
            else
            {
                UnlockNewAreaWindow window = (UnlockNewAreaWindow)Instantiate(WindowPrefabs.Instance.unlockNewAreaWindow);
                if (window != null)
                {
                    window.Build(ComputeCollectedStarsCount(loadedArea), loadedArea.StarsCountToComplete, nextArea, loadedArea);
                }
            }
        }
        else
        {
            UniversalConfirmDialog ucd = (UniversalConfirmDialog)Instantiate(WindowPrefabs.Instance.universalConfirmWindowPrefab);
            ucd.ShowNoMoreArea();
        }
    }

    /// <summary>
    /// Bound to the bottom switch button, which LoadArea creates only when previousArea is set.
    /// </summary>
    public void LoadPreviousArea()
    {
        if (previousArea != null)
        {
            LoadArea(previousArea);
            return;
        }
    }

    /// <summary>
    /// Rebuilds the whole map for an area. Order matters: the old content is destroyed, the prefab
    /// is loaded and becomes the scroll content, battle points and spacer rows are added, the
    /// canvas layout is forced, and only then is the scroll position read from the map.
    /// </summary>
    public void LoadArea(Area areaToLoad)
    {
        if (mapScroll.content != null)
        {
            // The previous map instance is the scroll content, so destroying it removes its points
            // and spacers too.
            GameObject.Destroy(mapScroll.content.gameObject);
            mapScroll.content = null;
        }
        loadedArea = null;

        Instance currentInstance;
        BattleInfo currentBattleInfo;
        ComputeCurrentActivitiesOnArea(areaToLoad, out currentInstance, out currentBattleInfo);

        // On failure this returns with loadedArea cleared and the old map already destroyed.
        if (areaToLoad == null || currentInstance == null)
        {
            Debug.LogErrorF("Что-то не так с adventure режимом: area {0} instance {1} battle {2}", areaToLoad, currentInstance, currentBattleInfo);
            return;
        }

        // The prefab is found by area Id; area 3, for example, loads "adventure_maps/map_3" from
        // Resources.
        string areaMapPath = ADVENTURE_MAPS_RESOURCES_PATH + string.Format(ADVENTURE_MAP_PREFAB_NAME_FORMAT, areaToLoad.Id);
        AdventureMap mapPrefab = Resources.Load<AdventureMap>(areaMapPath);
        if (mapPrefab != null)
        {
            AdventureMap newMap = AdventureMap = (AdventureMap)Instantiate(mapPrefab);
            newMap.transform.SetParent(mapScroll.transform, false);
            newMap.transform.SetAsFirstSibling();
            mapScroll.content = newMap.transform as RectTransform;

            int lastBattlePosition = 0;
            List<BattleInfo> allBattles = new List<BattleInfo>(50);

            Area.InstancePoint instPoint = areaToLoad.GetPointByIndex(0);
            for (int i = 0; i < instPoint.Instance.Count; i++)
            {
                var bInfo = instPoint.Instance.GetBattleInfo(i);
                allBattles.Add(bInfo);

                // Index of the remembered battle in this area's list; it stays 0 when the battle
                // is not in this area.
                if (LastBattleInfo != null && bInfo.Id == LastBattleInfo.Id)
                    lastBattlePosition = allBattles.Count - 1;
            }

            if (LastBattleInfo != null && LastBattleInfo.Id > -1 && lastBattlePosition == -1) //Какой-то не верный LastBattleInfo
            {
                lastBattlePosition = areaToLoad.GetPointByIndex(0).Instance.GetBattleInfo(0).Id;
            }

            loadedArea = areaToLoad;
            nextArea = loadedArea.Next;
            // Tutorial areas are never offered as the next area, so the next button then leads to
            // the no-more-areas dialog.
            if (nextArea != null && nextArea.IsTutorial)
                nextArea = null;

            // Tut Area никак не может быть перед какой-то НЕ tutor
            previousArea = null;
            // Looks for the area just before the loaded one in AreaSystem order; a tutorial
            // predecessor is dropped, so no back button is built for it.
            for (int i = 0; i < AreaSystem.Instance.Count - 1; i++)
            {
                if (AreaSystem.Instance.GetByIndex(i + 1).Id == loadedArea.Id)
                {
                    previousArea = AreaSystem.Instance.GetByIndex(i);
                    if (previousArea != null && previousArea.IsTutorial)
                    {
                        previousArea = null;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // The count of battles in earlier non-tutorial areas is passed with the battle list,
            // along with the index of the battle to focus.
            newMap.BuildBattlePoints(allBattles, ComputePreviousAreasBattlesCount(areaToLoad), mapPointPrefab, pointsVisualsRoot, lastBattlePosition);

            GameObject spaceTop = new GameObject("topSpace");
            LayoutElement spaceTopLE = spaceTop.AddComponent<LayoutElement>();
            spaceTopLE.minHeight = spaceSizeForMapSwitchButton;
            spaceTop.transform.SetParent(mapScroll.content, false);
            // Set as first sibling, the top spacer sits above the map and holds the next area
            // button.
            spaceTop.transform.SetAsFirstSibling();

            AreaSwitchButton nextButton = (AreaSwitchButton)Instantiate(switchButtonPrefab);
            nextButton.SetUp(true, TryToLoadNextArea);
            RectTransform rt = nextButton.transform as RectTransform;
            rt.SetParent(spaceTop.transform, false);
            rt.localPosition = Vector3.zero;

            if (previousArea != null)
            {
                GameObject spaceBottom = new GameObject("bottomSpace");
                spaceTopLE = spaceBottom.AddComponent<LayoutElement>();
                spaceTopLE.minHeight = spaceSizeForMapSwitchButton;
                spaceBottom.transform.SetParent(mapScroll.content, false);
                // Set as last sibling, the bottom spacer sits below the map and holds the previous
                // area button.
                spaceBottom.transform.SetAsLastSibling();

                AreaSwitchButton prevButton = (AreaSwitchButton)Instantiate(switchButtonPrefab);
                prevButton.SetUp(false, LoadPreviousArea);
                rt = prevButton.transform as RectTransform;
                rt.SetParent(spaceBottom.transform, false);
                rt.localPosition = Vector3.zero;
            }
            else
            {
                Debug.LogWarning("No previous location for location " + loadedArea.Id);
            }

            if (headerRoot != null)
            {
                GameObject header = new GameObject("headerSpace");
                LayoutElement headerTopLE = header.AddComponent<LayoutElement>();
                // Reserves space equal to the header plus the status panel height. Being inserted
                // first after the top spacer, it ends up above it.
                headerTopLE.minHeight = headerRoot.sizeDelta.y + (mapStatusPanel.transform as RectTransform).sizeDelta.y;
                headerTopLE.transform.SetParent(mapScroll.content, false);
                headerTopLE.transform.SetAsFirstSibling();
            }

            mapStatusPanel.Build(ComputeCollectedStarsCount(loadedArea), loadedArea.StarsCountToComplete, nextArea, loadedArea, true);

            // Layout must be up to date before the normalized position of the last battle is read;
            // otherwise stale sizes would give a wrong scroll position.
            Canvas.ForceUpdateCanvases();

            float localPos = newMap.GetLastBattleNormalizedLocalPosition();
            mapScroll.verticalNormalizedPosition = localPos;

            newMap.RefreshPositions();
            newMap.RefreshBackgroundTextureSize();

            // Frees assets left over from the destroyed map prefab.
            Resources.UnloadUnusedAssets();

            // Обработка говна: для локаций, которые были выполнены, и которые не надо было проигрывать (первые локации после установки игры на старый аккаунт)
            if (loadedArea != null && loadedArea.IsValid && !loadedArea.IsTutorial && !loadedArea.IsCompletedArea && loadedArea.TryToComplete() && loadedArea.IsCompletedArea)
            {
                Reward rewardUnlockNew = loadedArea.GetTotalReward(true);
                bool haveReward = (rewardUnlockNew.HeroesConverted.Length > 0
                    || rewardUnlockNew.Items.Length > 0 || rewardUnlockNew.Gold > 0 || rewardUnlockNew.Glory > 0);
                if (haveReward)
                {
                    PlayerProgress.Instance.TakeReward(rewardUnlockNew);
                    PlayerProgress.Instance.Save();
                }
            }
        }
        else
        {
            Debug.LogErrorF("Can't load map prefab for area: {0}", areaToLoad.Id);
        }
    }

    /// <summary>
    /// Remembers the battle, marks it for the win check only when it isn't completed yet, and
    /// subscribes a PvE battle starter for the Battle state before switching to the PvE loading
    /// state. Analytics get the 1-based global number and the stars held before the fight.
    /// </summary>
    public static void StartBattleByInfo(BattleInfo battleInfo)
    {
        StateAdventure.LastBattleInfo = battleInfo;
        LastOpenedBattleInfo = battleInfo.IsCompleted ? null : battleInfo;
        InstancesSystem.Instance.Start(battleInfo);
        StateManager.Subscribe(new Game.Battle.BattleStarter(Game.Battle.BattleController.Mode.PvE,null), StateManager.State.Battle);
        StateManager.SetState(StateManager.State.LoadingPvE, false);

        GameAnalyticsTracker.StartBattlePvE(ComputeBattleNumber(battleInfo), battleInfo.Stars);
    }

    public void BackToHub()
    {
        StateManager.SetState(StateManager.State.Hub, false);
    }

    /// <summary>
    /// Расчётное число собранных звезд на указанной арене и всех, её предшествующих.
    /// </summary>
    public static int ComputeCollectedStarsCount(Area currentArea)
    {
        int count = 0;
        for (int i = 0; i < AreaSystem.Instance.Count; ++i)
        {
            Area area = AreaSystem.Instance.GetByIndex(i);
            if (area.IsTutorial)
            {
                continue;
            }

            Instance instance = area.GetPointByIndex(0).Instance;
            if (instance == null)
            {
                continue;
            }


            for (int j = 0; j < instance.Count; j++)
            {
                BattleInfo battleInfo = instance.GetBattleInfo(j);
                if (battleInfo != null)
                {
                    count += battleInfo.Stars;
                }
            }

            if (area.Id == currentArea.Id)
            {
                break;
            }
        }
        return count;
    }

    /// <summary>
    /// to Cache and when manual request, in some cases
    /// </summary>
    public static void RefreshAdventureStatistics()
    {
        TotalStarsCount = 0;
        TotalCompletedBattles = 0;

        for (int i = 0; i < AreaSystem.Instance.Count; ++i)
        {
            Area area = AreaSystem.Instance.GetByIndex(i);
            if (area.IsTutorial)
            {
                continue;
            }

            Instance instance = area.GetPointByIndex(0).Instance;
            if (instance == null)
            {
                continue;
            }

            for (int j = 0; j < instance.Count; j++)
            {
                BattleInfo battleInfo = instance.GetBattleInfo(j);
                if (battleInfo != null)
                {
                    TotalStarsCount += battleInfo.Stars;
                    if (battleInfo.IsCompleted)
                    {
                        TotalCompletedBattles += 1;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Номер баттла в приложении (начиная с 1)
    /// </summary>
    public static int ComputeBattleNumber(BattleInfo battleInfo)
    {
        int battleNumber = 0;
        if (battleInfo == null || battleInfo.Instance == null)
        {
            return battleNumber;
        }
        Area area = battleInfo.Instance.Area;
        if (area == null)
        {
            return battleNumber;
        }

        try
        {
            battleNumber = ComputePreviousAreasBattlesCount(area);

            Area.InstancePoint instPoint = area.GetPointByIndex(0);
            for (int i = 0; i < instPoint.Instance.Count; i++)
            {
                BattleInfo battleInfoCurrent = instPoint.Instance.GetBattleInfo(i);
                battleNumber += 1;
                // If the Id is never matched, the number ends as the offset plus this area's whole
                // battle count.
                if (battleInfoCurrent.Id == battleInfo.Id)
                {
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // On an exception the value counted so far is returned.
            Debug.LogErrorF("Exception while ComputeBattleNumber id = {0}: {1}", battleInfo.Id, ex);
        }

        return battleNumber;
    }

    /// <summary>
    /// Если текущая активная зона полностью пройдена, но у игрока не выдалась награда за твый фак
    /// печатаем отложенное диалоговое окно с информацией о появлении новой зоны
    /// </summary>
    public static bool PlayAreaRewardReceivingAnimation(float delay = 0f)
    {
        bool isStarted = false;
        Area newArea = null, oldArea = null;

        for (int i = 0; i < AreaSystem.Instance.Count; i++)
        {
            Area arena = AreaSystem.Instance.GetByIndex(i);
            if (arena.IsOpenedArea && !arena.IsCompletedArea)
            {
                newArea = arena;
            }
            else if (arena.IsCompletedArea)
            {
                oldArea = arena;
            }
        }
        if (newArea == null)
        {
            Debug.LogWarningF("Area reward animation: newArea is NULL. Set to oldArea.");
            newArea = oldArea;
        }

        if (oldArea != null && newArea != null)
        {
            Reward rewardUnlockNew = oldArea.GetTotalReward(false);
            // Gold or glory alone do not start the animation.
            if (rewardUnlockNew == null || (rewardUnlockNew.HeroesConverted.Length < 1 && rewardUnlockNew.Items.Length < 1))
            {
                Debug.LogWarningF("Empty reward for arena {0}. Skip rewards animation.", oldArea.Title);
            }
            else
            {
                Coroutiner.StartCoroutine(AreaRewardReceivingAnimation(delay, oldArea, newArea, rewardUnlockNew));
                isStarted = true;
            }
        }
        else
        {
            Debug.LogWarningF("Cannot start area reward animation: fromArean = {0} toArena = {1}", oldArea, newArea);
        }

        return isStarted;
    }

    /// <summary>
    /// Waits the delay only when it is positive, shows the new map reward window, and continues
    /// with Next once that window is closed.
    /// </summary>
    private static System.Collections.IEnumerator AreaRewardReceivingAnimation(float delay, Area fromArea, Area toArea, Reward reward)
    {
        Debug.LogF("Start area reward animation: fromArea = {0} toArea = {1} with delay = {2}", fromArea.Title, toArea.Title, delay);

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        UniversalRewardWindow win = (UniversalRewardWindow)Instantiate(WindowPrefabs.Instance.universalRewardWindow);
        win.Show(UniversalRewardWindow.Special.NewAdventureMap, null, null, null, null);
        win.Closed += delegate { Coroutiner.StartCoroutine(Next(fromArea, toArea, reward)); };
    }

    private static System.Collections.IEnumerator Next(Area fromArea, Area toArea, Reward reward)
    {
        // Switches to the Map state and waits until it is current, plus one more frame, before the
        // state object is cast below.
        if (StateManager.CurrentState != StateManager.State.Map)
        {
            StateManager.SetState(StateManager.State.Map, false);
            while (StateManager.CurrentState != StateManager.State.Map)
            {
                yield return null;
            }
            yield return null;
        }

        StateAdventure adventureState = StateManager.Current as StateAdventure;
        if (adventureState != null)
        {
            // The target area is loaded only if it is open or completed; only the first converted
            // hero of the reward is shown in its own window.
            if (toArea.IsOpenedArea || toArea.IsCompletedArea)
            {
                adventureState.LoadArea(toArea);
            }

            Game.Settings.HeroSettings reward_hero = reward.HeroesConverted.Length > 0 ? reward.HeroesConverted[0] : null;
            if (reward_hero != null)
            {
                RewardHero rewardHero = (RewardHero)Instantiate(WindowPrefabs.Instance.heroReward);
                rewardHero.Show(reward_hero, "new_hero_from_area_reward_text");
            }
        }

        Debug.LogF("End area reward animation: fromArea = {0} toArea = {1}", fromArea.Title, toArea.Title);
    }

    /// <summary>
    /// Opens the hero info window at sorting order 5 in its receiving state, then waits for the end
    /// of the frame before setting the collection trigger on its animator and playing the sound.
    /// </summary>
    private static System.Collections.IEnumerator HeroReceive(Game.Settings.HeroSettings newHero, IEnumerable<GraphicRaycaster> parentCasters)
    {
        HeroInfoWindow heroInfoWindow = (HeroInfoWindow)Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);
        heroInfoWindow.OverrideWindowSortingOrder(5);
        heroInfoWindow.Build(PlayerProgress.Instance.GetPlayersHero(newHero.Id), false, null, false);
        heroInfoWindow.SetUpReceivingState(Localizer.Instance.Localize("ok"));

        yield return new WaitForEndOfFrame();

        UnityEngine.Animator animator = heroInfoWindow.GetComponent<UnityEngine.Animator>();
        animator.SetTrigger("collection");

        Sounds.PlaySound("recieve_items_stretched", 0, 0.35f);
    }
    #region Instance
    /// <summary>
    /// Выбор текущей арены - ТЕКУЩАЯ - ЭТО ПЕРВАЯ ПО СПИСКУ НЕ ПРОЙДЕННАЯ
    /// </summary>
    private static Area ComputeCurrentArea()
    {
        Area result = null;
        for (int i = 0; i < AreaSystem.Instance.Count; ++i)
        {
            result = AreaSystem.Instance.GetByIndex(i);
            if (result.IsTutorial)
                continue;

            if (LastBattleInfo != null && LastBattleInfo.Id > -1)
            {
                Area.InstancePoint instPoint = result.GetPointByIndex(0);
                for (int j = 0; j < instPoint.Instance.Count; j++)
                {
                    BattleInfo battleInfo = instPoint.Instance.GetBattleInfo(j);
                    //проверка на null необходима, чтобы не зацикливалась загрузка, если оказался невалидный battleInfo
                    if (battleInfo != null && battleInfo.Id == LastBattleInfo.Id)
                    {
                        return result;
                    }
                }
            }

            if (result.IsCompletedArea || result.TryToComplete())
            {
                continue;
            }
            break;
        }
        return result;
    }

    /// <summary>
    /// If the following area is already open but this one still has unfinished battles, all of them
    /// are completed with 1 passed; the first battle is then checked and opened in either case.
    /// </summary>
    private void CheckAndRepairArea(Area area)
    {
        if (area == null)
        {
            return;
        }

        Area nextArea = area.Next;
        bool nextAreaIsOpened = nextArea != null && nextArea.IsOpenedArea;

        if (nextAreaIsOpened && !area.IsAllBattlesCompleted())
        {
            area.CompleteAllBattles(1);
        }
        area.CheckAndOpenFirstBattle();
    }

    /// <summary>
    /// Adds up the battle counts of non-tutorial areas that come before currentArea; if its Id is
    /// never found, every non-tutorial area is counted.
    /// </summary>
    private static int ComputePreviousAreasBattlesCount(Area currentArea)
    {
        int previousBattlesCount = 0;
        Area areaIterated = null;
        for (int i = 0; i < AreaSystem.Instance.Count; i++)
        {
            areaIterated = AreaSystem.Instance.GetByIndex(i);
            if (areaIterated.Id == currentArea.Id)
            {
                break;
            }
            if (!areaIterated.IsTutorial)
            {
                previousBattlesCount += areaIterated.GetPointByIndex(0).Instance.Count;
            }
        }
        return previousBattlesCount;
    }

    /// <summary>
    /// Находит инстанс области и первый непройденный в нём бой.
    /// </summary>
    private void ComputeCurrentActivitiesOnArea(Area currentArea, out Instance currentInstance, out BattleInfo currentBattleInfo)
    {
        currentInstance = null;
        currentBattleInfo = null;

        Area.InstancePoint instPoint = currentArea.GetPointByIndex(0);
        currentInstance = instPoint.Instance;

        for (int i = 0; i < currentInstance.Count; ++i)
        {
            currentBattleInfo = currentInstance.GetBattleInfo(i);
            if (!currentBattleInfo.IsCompleted)
            {
                break;
            }
        }
    }
    #endregion

    #region StateAbstract Impl
    public override void BackButtonClicked()
    {
        // Back to the hub is allowed only after the tutorial is complete.
        if (PlayerProgress.Instance.Tutorial.IsComplete)
        {
            IsInteractable = false;
            BackToHub();
        }
    }
    #endregion

    /// <summary>
    /// Any opened window blocks the back button; closing a window below clears the block again.
    /// </summary>
    void BaseWindow.IWindowsStateListener.NewWindowOpened(BaseWindow window)
    {
        if (backButton != null)
        {
            backButton.IsClickBlocked = true;
        }
    }

    void BaseWindow.IWindowsStateListener.WindowClosed(BaseWindow window)
    {
        if (backButton != null)
        {
            backButton.IsClickBlocked = false;
        }
    }

    #region State Properties
    public override bool IsCanShowUpdateAlert
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// The tutorial counts as showing until the PvE tutorial trigger has been shown.
    /// </summary>
    public override bool IsShowingTutorial
    {
        get
        {
            return (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PvE));
        }
    }
    #endregion
}
