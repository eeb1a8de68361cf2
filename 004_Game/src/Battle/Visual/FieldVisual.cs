/*
 * Draws the match-3 board by turning rune create and destroy actions from the mechanics layer into
 * rune visuals placed on a grid defined by startPos and cellSize. Plain and wild runes come from a
 * pool of "runeBase" instances, while line, bomb and cleanup runes are instantiated from
 * serialized prefabs chosen by hero class. Awake builds the prefab lookups, fills the pools and
 * subscribes to battle and action events, and OnDestroy unsubscribes and destroys every pooled
 * object. The avalanche flag set by start and end events moves new runes above the top row and, on
 * end, rebinds cell selections. For online games it also shows a delayed waiting-for-server
 * dialog, and for fake PvP it resyncs the time spent paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Base;
using Battle.Controllers;
using Battle.HUD;
using Battle.LogViews;
using Battle.Props;
using Battle.Sounds;
using Battle.Tutorials;
using Battle.UI;
using Common;
using HeroEditor.Common;
using ElsaRex.Analytics.Events;
using Match3.Mechanics;
using Match3.Mechanics.Common;
using Match3.Mechanics.Events;
using Match3.Mechanics.Field;
using Match3.Mechanics.Heroes;
using Match3.Mechanics.Runes;
using Match3.Mechanics.Stats;
using RuneColored = Match3.Mechanics.Runes.RuneColored;

using Automator;

namespace Battle.Visual
{

    public class FieldVisual : SingletonMonoBehaviour<FieldVisual>
    {
        /// <summary>
        /// Each bonus prefab array is turned into a class-keyed dictionary in Awake, where null
        /// entries are skipped and the first prefab for a class wins.
        /// </summary>
        [SerializeField]
        private RuneVisual[] bonusVerticalRunesPrefabs;
        [SerializeField]
        private RuneVisual[] bonusHorizontalRunesPrefabs;
        [SerializeField]
        private RuneVisual[] bonusBombRunesPrefabs;
        [SerializeField]
        private RuneVisual superPurgeRunesPrefab;
        [SerializeField]
        private TutorialFinger fingerPrefab;

        /// <summary>
        /// True only between AvalancheStart and AvalancheEnd; while set, new runes spawn above the
        /// board instead of on their cell.
        /// </summary>
        private bool isAvalanche;
        private UI.DialogWindows.UniversalConfirmDialog dialogWaitingServer;
        /// <summary>
        /// Holds the pending dialog coroutine so a "not waiting" signal can stop it; it is set back
        /// to null once the dialog is shown.
        /// </summary>
        private IEnumerator showWaitingServerDialogCoroutine;

        /// <summary>
        /// Grid spacing in local units; x is also the unit DistanceBetweenCells measures in.
        /// </summary>
        [SerializeField]
        private Vector3 cellSize = new Vector3(1.542857f, 1.542857f, 0);

        private Dictionary<HeroClass, RuneVisual> verticalDic = new Dictionary<HeroClass, RuneVisual>();
        private Dictionary<HeroClass, RuneVisual> horizontalDic = new Dictionary<HeroClass, RuneVisual>();
        private Dictionary<HeroClass, RuneVisual> bombDic = new Dictionary<HeroClass, RuneVisual>();

        /// <summary>
        /// Idle base runes ready to Pop; runes on the field are not in it.
        /// </summary>
        private Stack<RuneVisual> baseRunesPool = new Stack<RuneVisual>();
        /// <summary>
        /// Records every base rune created, including those currently on the field, so OnDestroy
        /// can destroy all of them.
        /// </summary>
        private List<RuneVisual> baseRunesPoolList = new List<RuneVisual>(98);
        private List<FieldCellSelectionVisual> cellsSelectionPool = new List<FieldCellSelectionVisual>(49);

        /// <summary>
        /// Zero means not yet computed; OnActionRune fills it on the first rune action, so
        /// positions asked for before then use the transform origin as cell (0,0).
        /// </summary>
        private Vector3 startPos = Vector3.zero;
        /// <summary>
        /// Built once by PrepareCellsSelections and keyed by mechanics cell, so a rune visual can
        /// find the selection for the cell it lands on.
        /// </summary>
        private Dictionary<Cell, FieldCellSelectionVisual> cellsSelection = new Dictionary<Cell, FieldCellSelectionVisual>();
        private FieldHint hint = new FieldHint();
        /// <summary>
        /// Time of the last pause or resume, used to measure how long the app was away for the fake
        /// PvP resync.
        /// </summary>
        private DateTime lastTime = DateTime.UtcNow;
    
        public Vector3 GetCellPosition(Cell cell)
        {
            // A null cell maps to startPos, which is the position of cell (0,0).
            if (cell == null)
                return startPos;
            return GetCellPosition(cell.X, cell.Y);
        }

        public Vector3 GetCellPosition(int x, int y)
        {
            // With the default cellSize, cell (2,3) is startPos plus (3.085714, 4.628571, 0).
            return startPos + new Vector3(cellSize.x * x, cellSize.y * y, 0);
        }

        public void GetCellPosition(Vector3 position, out int x, out int y)
        {
            // Works in grid space and rounds to the nearest index; there is no clamping, so points
            // off the board give indices outside the field.
            position -= startPos;
            x = Mathf.RoundToInt(position.x / cellSize.x);
            // The row is divided by cellSize.y, so this inverse matches GetCellPosition.
            y = Mathf.RoundToInt(position.y / cellSize.y);
        }

        public int DistanceBetweenCells(Cell a, Cell b)
        {
            // Null cells and the same cell both count as zero distance.
            if (a == null || b == null || a == b)
            {
                return 0;
            }

            return DistanceBetweenCells(GetCellPosition(a), GetCellPosition(b));
        }

        public int DistanceBetweenCells(Vector3 a, Vector3 b)
        {
            // Depth is dropped so z offsets of visuals do not add to the distance.
            a.z = 0;
            b.z = 0;

            // Straight-line distance in cell widths, rounded: a diagonal neighbour is about 1.41
            // and rounds to 1, while two diagonal steps give about 2.83 and round to 3.
            float distance = (b - a).magnitude / cellSize.x;
            return Mathf.RoundToInt(distance);
        }

        protected override void Awake()
        {
            base.Awake();

            // The dictionaries must be filled before any rune action arrives, because OnActionRune
            // reads them to pick bonus prefabs.
            FillDictionary(verticalDic, bonusVerticalRunesPrefabs);
            FillDictionary(horizontalDic, bonusHorizontalRunesPrefabs);
            FillDictionary(bombDic, bonusBombRunesPrefabs);

            PrepareRunesPool();

            BattleController.OnBattleStart += OnBattleStart;
            BattleController.OnBattleEnd += OnBattleEnd;
            Actions.OnActionRune += OnActionRune;
            Actions.OnEvent += OnActionsEvent;

            // Paired with hint.Deinitialize in OnDestroy.
            hint.Initialize();
        }

        public void PrepareRunesPool()
        {
            int size = 98;
            int required = size;
            if (baseRunesPool.Count < required)
            {
                // The bound required minus Count is re-read each pass, so the loop stops once i
                // meets the shrinking gap rather than after a fixed number of additions.
                for (int i = 0; i < required - baseRunesPool.Count; i++)
                {
                    AddBaseRuneToPool();
                }
            }

            size = 98;
            required = size;
            if (cellsSelectionPool.Count < required)
            {
                // Each AddCellSelectionToPool adds one entry, so from an empty list this loop runs
                // 49 times, since i and Count meet at 49 against a target of 98.
                for (int i = 0; i < required - cellsSelectionPool.Count; i++)
                {
                    AddCellSelectionToPool();
                }
            }
        }

        private void PrepareCellsSelections()
        {
            // Runs only once; the layout reflects the field as it was when the first rune visual
            // was created.
            if (cellsSelection.Count > 0)
                return;

            int i = 0;
            foreach (Cell current in SingletonBehaviour<Game>.Instance.Field.Cells)
            {
                // Rows at or above Field.Height get no selection visual.
                if (SingletonBehaviour<Game>.Instance.Field.Height <= current.Y)
                    continue;

                // Selections are taken from the pool in order, one per visible cell, so the pool
                // must hold at least as many entries as there are visible cells or this indexer
                // throws.
                FieldCellSelectionVisual selection = cellsSelectionPool[i];
                // Parented under the field so its local position matches the rune grid
                // coordinates.
                selection.transform.parent = transform;
                selection.transform.localPosition = GetCellPosition(current.X, current.Y);
                cellsSelection.Add(current, selection);
                i++;
            }
        }

        private void Start()
        {
            if (fingerPrefab != null)
            {
                // The serialized prefab reference is replaced by a scene instance; the cast to
                // StateBattle assumes the current state is a battle.
                fingerPrefab = Instantiate<TutorialFinger>(fingerPrefab);
                fingerPrefab.transform.SetParent((StateManager.Current as StateBattle).BattleCanvas.transform, false);
            }

            // The hint receives the finger even when no prefab was assigned, in which case it gets
            // null.
            hint.SetFinger(fingerPrefab);
        }

        void OnApplicationPause(bool pause)
        {
            // Only fake PvP battles with an enemy and a ready network take part; otherwise pause
            // and resume do nothing here.
            if (SingletonBehaviour<Game>.Instance is GameOnlineFakePvP && SingletonBehaviour<Game>.Instance.Status == Game.GameStatus.Battle
                && SingletonBehaviour<Game>.Instance.Enemy != null && Network.Ready)
            {
                if (pause)
                    lastTime = DateTime.UtcNow;
                else
                {
                    (SingletonBehaviour<Game>.Instance as GameOnlineFakePvP).SyncWithServer((float) (DateTime.UtcNow - lastTime).TotalMilliseconds * 0.001f);
                    lastTime = DateTime.UtcNow;
                }
            }
        }

        void AddBaseRuneToPool()
        {
            RuneVisual runePrefab = Resources.Load<RuneVisual>("runeBase");
            RuneVisual rune = Instantiate<RuneVisual>(runePrefab);
            // Removes the "(Clone)" suffix Unity appends to instantiated object names.
            rune.name = rune.name.Substring(0, rune.name.Length - "(Clone)".Length);
            // Taking the rune with this stack as its pool and then returning it leaves a fresh
            // rune in the same state as a recycled one.
            rune.TakeFromPool(baseRunesPool);
            rune.ReturnToPool();
            baseRunesPoolList.Add(rune);
        }

        void AddCellSelectionToPool()
        {
            FieldCellSelectionVisual prefab = Resources.Load<FieldCellSelectionVisual>("cellSelection");
            FieldCellSelectionVisual selection = Instantiate<FieldCellSelectionVisual>(prefab);
            selection.name = selection.name.Substring(0, selection.name.Length - "(Clone)".Length);
            cellsSelectionPool.Add(selection);
        }

        void OnActionsEvent(Match3.Mechanics.Events.Avalanche e)
        {
            if (e == Match3.Mechanics.Events.Avalanche.AvalancheStart)
            {
                isAvalanche = true;
            }
            else if (e == Match3.Mechanics.Events.Avalanche.AvalancheEnd)
            {
                isAvalanche = false;

                // Runes change cells during a cascade, so once it ends each cell's selection is
                // reattached to whatever rune visual now sits there.
                if (cellsSelection.Count > 0)
                {
                    foreach (Cell cell in SingletonBehaviour<Game>.Instance.Field.Cells)
                    {
                        // Looks up the visual registered for the cell's mechanics rune; cells with
                        // no registered visual are skipped.
                        RuneVisualMultiton visMn = MultitonBehaviour<Match3.Mechanics.Runes.Rune, RuneVisualMultiton>.GetInstance(cell.Rune);
                        if (visMn != null)
                        {
                            RuneVisual runeVis = visMn.Rune;
                            if (runeVis != null)
                            {
                                FieldCellSelectionVisual visual = null;
                                if (cellsSelection.TryGetValue(cell, out visual))
                                {
                                    runeVis.SetCellSelection(visual);
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            hint.Deinitialize();

            // The events are static, so without this they would keep calling into a destroyed
            // instance.
            Actions.OnEvent -= OnActionsEvent;
            Actions.OnActionRune -= OnActionRune;
            BattleController.OnBattleStart -= OnBattleStart;
            BattleController.OnBattleEnd -= OnBattleEnd;

            cellsSelection.Clear();
            foreach (FieldCellSelectionVisual fieldCellSelectionVisual in cellsSelectionPool)
            {
                // Unity's null check also skips objects that were already destroyed, for example
                // with the scene.
                if (fieldCellSelectionVisual != null && fieldCellSelectionVisual.gameObject != null)
                    Destroy(fieldCellSelectionVisual.gameObject);
            }
            foreach (RuneVisual runeBase in baseRunesPoolList)
            {
                if (runeBase != null && runeBase.gameObject != null)
                    Destroy(runeBase.gameObject);
            }
        }

        void FillDictionary(Dictionary<HeroClass, RuneVisual> dic, RuneVisual[] prefabs)
        {
            dic.Clear();
            for (int i = 0, c = prefabs.Length; i < c; ++i)
            {
                RuneVisual prefab = prefabs[i];
                if (prefab != null && !dic.ContainsKey(prefab.Class))
                    dic.Add(prefab.Class, prefab);
            }
        }

        private void OnBattleStart()
        {
            // The flying-rune counter is reset at the start of every battle.
            RuneVisual.RunesFly = 0;
            if (SingletonBehaviour<Game>.Instance is GameOnline)
                (SingletonBehaviour<Game>.Instance as GameOnline).OnWaitingServer += FieldVisual_OnWaitingServer;
        }

        void FieldVisual_OnWaitingServer(bool waiting)
        {
            if (waiting)
            {
                // A dialog is only scheduled when none is showing.
                if (dialogWaitingServer == null)
                    StartCoroutine(showWaitingServerDialogCoroutine = ShowWaitingServerCoroutine());
            }
            else
            {
                // Cancels a dialog that has not appeared yet and closes one that has.
                if (showWaitingServerDialogCoroutine != null)
                    StopCoroutine(showWaitingServerDialogCoroutine);
                if (dialogWaitingServer != null)
                    dialogWaitingServer.Close();
            }
        }

        IEnumerator ShowWaitingServerCoroutine()
        {
            // The dialog appears only after three seconds and then only once animations have
            // finished and no abilities are pending, so short server waits never show it.
            yield return new WaitForSeconds(3);
            while (!SingletonMonoBehaviour<AnimationsQueue>.Instance.AnimationsDone || SingletonBehaviour<Game>.Instance.IsWaitForAbilities)
                yield return null;

            dialogWaitingServer = Instantiate<UI.DialogWindows.UniversalConfirmDialog>(UI.WindowPrefabs.Instance.universalConfirmWindowPrefab);
            dialogWaitingServer.ShowWaitServer();
            // The finished coroutine is forgotten so a later stop call does not target it.
            showWaitingServerDialogCoroutine = null;
        }

        private void OnBattleEnd()
        {
        }

        private void OnActionRune(Match3.Mechanics.Events.Rune action)
        {
            if (startPos == Vector3.zero)
            {
                // Centres the grid on the field transform: for a 7x7 field with the default
                // cellSize, startPos is (-4.628571, -4.628571, 0).
                startPos = new Vector3(-(SingletonBehaviour<FieldSettings>.Instance.Width-1) * 0.5f * cellSize.x, -(SingletonBehaviour<FieldSettings>.Instance.Height-1) * 0.5f * cellSize.y, 0);
            }

            // Actions without a cell or on an empty cell are ignored.
            if (action != null && action.Cell != null && !action.Cell.IsEmpty)
            {
                if (action.ActionType == Match3.Mechanics.Events.Rune.Type.CreateInstance)
                {
                    RuneVisual runeVisual = null;

                    // Grows the pool by one when it is empty so the Pop below has a rune; this
                    // happens before the rune type is known.
                    if (baseRunesPool.Count < 1)
                    {
                        AddBaseRuneToPool();
                    }

                    if (action.Cell.IsSimple)
                    {
                        RuneColored rune = action.Cell.Rune as RuneColored;

                        runeVisual = baseRunesPool.Pop();
                        runeVisual.TakeFromPool(baseRunesPool);
                        // Plain runes reuse the base visual tinted by their class, and wild runes
                        // below use HeroClass.All.
                        runeVisual.ApplyHeroClass(rune.Class);
                    }
                    else if (action.Cell.IsWild)
                    {
                        RuneColored rune = action.Cell.Rune as RuneColored;

                        runeVisual = baseRunesPool.Pop();
                        runeVisual.TakeFromPool(baseRunesPool);
                        runeVisual.ApplyHeroClass(HeroClass.All);
                    }
                    else if (action.Cell.IsBonus)
                    {
                        RuneBonus rune = action.Cell.Rune as RuneBonus;

                        if (rune is RuneBonusLine)// vertical or horizontal runes prefabs
                        {
                            // Any axis other than Horizontal uses the vertical prefabs; a class
                            // with no prefab leaves runeVisual null and nothing is drawn.
                            var dictionary = (rune as RuneBonusLine).Axis != Axis.Horizontal ? verticalDic : horizontalDic;
                            if (dictionary.ContainsKey(rune.Class))
                            {
                                runeVisual = (RuneVisual)Instantiate(dictionary[rune.Class]);
                            }
                        }
                        else if (rune is RuneBonusBomb)
                        {
                            if (bombDic.ContainsKey(rune.Class))
                            {
                                runeVisual = (RuneVisual)Instantiate(bombDic[rune.Class]);
                            }
                        }
                    }
                    else if (action.Cell.IsSuper)
                    {
                        RuneSuper rune = action.Cell.Rune as RuneSuper;
                        // Only RuneSuperCleanUp has a visual; other super runes get none.
                        if (rune is RuneSuperCleanUp)
                        {
                            if (superPurgeRunesPrefab != null)
                            {
                                runeVisual = (RuneVisual)Instantiate(superPurgeRunesPrefab);
                            }
                        }
                    }

                    if (runeVisual != null)
                    {
                        runeVisual.selfTransform.SetParent(selfTransform, false);
                        // During an avalanche the rune starts in its column's top row, and the
                        // Translate below lifts it two more cell heights so it can drop in.
                        runeVisual.selfTransform.localPosition = !isAvalanche ? GetCellPosition(action.Cell) : GetCellPosition(action.Cell.X, SingletonBehaviour<Game>.Instance.Field.Height - 1);
                        // X and Y scale start at zero, so the rune is invisible until something
                        // scales it up.
                        runeVisual.selfTransform.localScale = new Vector3(0, 0, 1);
                        runeVisual.SetRune(action.Cell.Rune);
                        if (isAvalanche)
                        {
                            runeVisual.selfTransform.Translate(0, cellSize.y * 2, 0);
                        }

                        // The selection layout is built lazily on the first rune visual, after
                        // startPos is known.
                        PrepareCellsSelections();

                        FieldCellSelectionVisual visual = null;
                        if (cellsSelection.TryGetValue(action.Cell, out visual))
                        {
                            runeVisual.SetCellSelection(visual);
                        }
                    }
                }
                else if (action.ActionType == Match3.Mechanics.Events.Rune.Type.DestroyInstance)
                {
                    // The visual is found through the mechanics rune and returned with
                    // ReturnToPool, whether it came from the pool or was instantiated.
                    RuneVisualMultiton visMn = MultitonBehaviour<Match3.Mechanics.Runes.Rune, RuneVisualMultiton>.GetInstance(action.Cell.Rune);
                    if (visMn != null)
                    {
                        visMn.Rune.ReturnToPool();
                    }
                }
            }
        }
    }
}
