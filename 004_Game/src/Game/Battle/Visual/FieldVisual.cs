/*
 * Lays out the match-3 board visuals. Cell coordinates map to local positions on a grid centred on
 * the field. Pooled rune visuals are spawned when rune instances are created and returned to the
 * pool when they are destroyed, and each rune gets the selection highlight of its cell. Awake
 * prepares the rune pool, builds 49 highlight objects and subscribes to battle and action events;
 * OnDestroy releases these and unsubscribes. An avalanche flag, set between AvalancheStart and
 * AvalancheEnd, makes new runes spawn above the top row and rebinds highlights when it ends. The
 * object also owns a FieldHint whose finger is created in Start.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using UI;
using UI.DialogWindows;

namespace Game.Battle.Visual
{
	public class FieldVisual : SingletonMonoBehaviour<FieldVisual>
	{
		[SerializeField]
		TutorialFinger fingerPrefab;

		/// <summary>
		/// Grid spacing in local units. Distances are measured in multiples of its x component
		/// only.
		/// </summary>
		[SerializeField]
		Vector3 cellSize = new Vector3(1.542857f, 1.542857f, 0);
		/// <summary>
		/// Maps each field cell to its highlight. It stays empty until the first rune visual is
		/// created.
		/// </summary>
		Dictionary<Match3.Field.Cell, FieldCellSelectionVisual> cellsSelection = new Dictionary<Match3.Field.Cell, FieldCellSelectionVisual>();
		LinkedList<FieldCellSelectionVisual> cellsSelectionPool = new LinkedList<FieldCellSelectionVisual>();
		/// <summary>
		/// Stays zero until the first rune action computes the centred origin, so earlier positions
		/// are relative to this object's origin.
		/// </summary>
		Vector3 startPos = Vector3.zero;

		public Vector3 GetCellPosition(Match3.Field.Cell cell)
		{
			// A null cell maps to the grid origin, which is the position of cell (0,0).
			if (cell == null)
			{
				return startPos;
			}
			else
			{
				return GetCellPosition(cell.X, cell.Y);
			}
		}

		/// <summary>
		/// Example: on a 7-wide field startPos.x is -4.628571, so x = 2 gives -4.628571 + 2 ×
		/// 1.542857 = -1.542857.
		/// </summary>
		public Vector3 GetCellPosition(int x, int y)
		{
			return startPos + new Vector3(
				cellSize.x * x,
				cellSize.y * y,
				0);
		}

		/// <summary>
		/// Inverse of the mapping above: rounds to the nearest cell. The result is not clamped to
		/// the field, so positions off the board give coordinates outside it.
		/// </summary>
		public void GetCellPosition(Vector3 position, out int x, out int y)
		{
			position -= startPos;
			x = Mathf.RoundToInt(position.x / cellSize.x);
			y = Mathf.RoundToInt(position.y / cellSize.y);
		}

		public int DistanceBetweenCells(Match3.Field.Cell a, Match3.Field.Cell b)
		{
			// A null cell or a cell compared with itself counts as distance 0.
			if (a == null || b == null || a == b)
			{
				return 0;
			}
            
			return DistanceBetweenCells(GetCellPosition(a), GetCellPosition(b));
		}

		/// <summary>
		/// Straight-line distance in cell widths, rounded. Diagonal neighbours are √2 ≈ 1.41 apart
		/// and give 1; cells two steps apart diagonally are 2.83 apart and give 3. Depth is
		/// ignored.
		/// </summary>
		public int DistanceBetweenCells(Vector3 a, Vector3 b)
		{
			a.z = 0;
			b.z = 0;
			float distance = (b - a).magnitude / cellSize.x;
			return Mathf.RoundToInt(distance);
		}

		FieldCellSelectionVisual cellSelectionPrefab;

		FieldHint hint = new FieldHint();

		protected override void Awake ()
		{
			base.Awake ();

			RunesPool.PrepareAll();
			cellSelectionPrefab = Resources.Load<FieldCellSelectionVisual>("runes/cellSelection");

			// The pool is a fixed 49 highlights. PrepareCellsSelections takes one per cell below
			// the field height, so it assumes no more than 49 such cells.
			for (int i = 0; i < 49; i++)
			{
				var cell = Instantiate(cellSelectionPrefab);
				// Strips the "(Clone)" suffix that Unity appends to instantiated names.
				cell.name = cell.name.Substring(0, cell.name.Length - "(Clone)".Length);
				cellsSelectionPool.AddLast(cell);
			}

			BattleController.OnBattleStart += OnBattleStart;
			BattleController.OnBattleEnd += OnBattleEnd;
			Actions.OnActionRune += OnActionRune;
			Actions.OnEvent += OnActionsEvent;
			hint.Initialize();
		}

		void PrepareCellsSelections()
		{
			// Runs only once per field; after the first call the filled dictionary short-circuits
			// it.
			if (cellsSelection.Count > 0)
			{
				return;
			}

			var node = cellsSelectionPool.First;
			foreach (var c in Session.Instance.Field.Cells)
			{
				// Cells at or above the field height get no highlight.
				if (Session.Instance.Field.Height <= c.Y)
				{
					continue;
				}

				var sel = node.Value;
				sel.transform.parent = transform;
				sel.transform.localPosition = GetCellPosition(c.X, c.Y);
				cellsSelection.Add(c, sel);
				node = node.Next;
			}
		}

		void Start()
		{
			if (fingerPrefab != null)
			{
				fingerPrefab = Instantiate(fingerPrefab);
				// Requires the current state to be a StateBattle; the finger copy is placed under
				// its battle canvas.
				fingerPrefab.transform.SetParent((StateManager.Current as StateBattle).BattleCanvas.transform, false);
			}
			hint.SetFinger(fingerPrefab);
		}

		bool isAvalanche = false;
		void OnActionsEvent(Match3.Events.Avalanche e)
		{
			if (e == Match3.Events.Avalanche.AvalancheStart)
			{
				isAvalanche = true;
			}
			else if (e == Match3.Events.Avalanche.AvalancheEnd)
			{
				isAvalanche = false;

				// During an avalanche runes move between cells, so once it ends each current rune
				// visual is rebound to the highlight of the cell it now occupies.
				if (cellsSelection.Count > 0)
				{
					foreach (var c in Session.Instance.Field.Cells)
					{
						var rune = RuneVisualMultiton.GetInstance(c.Rune);
						if (rune != null)
						{
							var visual = rune.Rune as RuneVisual;
							if (visual != null)
							{
								FieldCellSelectionVisual sel = null;
								if (cellsSelection.TryGetValue(c, out sel))
								{
									visual.SetCellSelection(sel);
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

			RunesPool.ClearAll();
			cellsSelection.Clear();
			foreach (var cell in cellsSelectionPool)
			{
				if (cell != null && cell.gameObject != null)
				{
					Destroy(cell.gameObject);
				}
			}
			cellsSelectionPool.Clear();
			hint.Deinitialize();
			Actions.OnEvent -= OnActionsEvent;
			Actions.OnActionRune -= OnActionRune;
			BattleController.OnBattleStart -= OnBattleStart;
			BattleController.OnBattleEnd -= OnBattleEnd;
		}

		void OnBattleStart()
		{
			// Resets RuneVisual's static RunesFly counter at each battle start.
			RuneVisual.RunesFly = 0;
		}
		
		UI.DialogWindows.WaitingForConnectionWindow dialogWaitingServer = null;
		IEnumerator showWaitingServerDialogCoroutine = null;

		void FieldVisual_OnWaitingServer(bool waiting)
		{
			if (waiting)
			{
				if (dialogWaitingServer == null)
				{
					StartCoroutine(showWaitingServerDialogCoroutine = ShowWaitingServerCoroutine());
				}
			}
			else
			{
				if (showWaitingServerDialogCoroutine != null)
				{
					StopCoroutine(showWaitingServerDialogCoroutine);
				}
				if (dialogWaitingServer != null)
				{
					dialogWaitingServer.Close();
				}
			}
		}

        IEnumerator ShowWaitingServerCoroutine()
        {
            yield return new WaitForSeconds(3f);
            while (!SingletonMonoBehaviour<AnimationsQueue>.Instance.AnimationsDone ||
                Session.Instance.IsWaitForAbilities)
            {
                yield return null;
            }

            dialogWaitingServer = (WaitingForConnectionWindow)Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.waitingForConnectionWindow);

            showWaitingServerDialogCoroutine = null;
        }
		void OnBattleEnd()
		{
		}
			
		void OnActionRune(Match3.Events.Rune action)
		{
			// Computed lazily from the field settings so the grid is centred. For example, a width
			// of 7 gives x = -(7 - 1) × 0.5 × 1.542857 = -4.628571.
			if (startPos == Vector3.zero)
			{
				startPos = new Vector3(
					-(SingletonBehaviour<Game.Settings.FieldSettings>.Instance.Width - 1) * 0.5f * cellSize.x,
					-(SingletonBehaviour<Game.Settings.FieldSettings>.Instance.Height - 1) * 0.5f * cellSize.y,
					0);
			}

			// Actions on a null or empty cell are ignored.
			if (action != null && action.Cell != null && !action.Cell.IsEmpty)
            {
				if (action.ActionType == Match3.Events.Rune.Type.CreateInstance)
				{
					RuneVisual visual = null;

					if (action.Cell.IsSimple)
					{
						var simple = action.Cell.Rune as Match3.Runes.RuneColored;
						visual = RunesPool.GetRuneOfType(RuneVisualTypes.Base);
                        visual.ApplyHeroClass(simple.Class);
					}
					else if (action.Cell.IsWild)
					{
						// Wild runes reuse the base visual with the class set to All.
						visual = visual = RunesPool.GetRuneOfType(RuneVisualTypes.Base);
						visual.ApplyHeroClass(Match3.Common.HeroClass.All);
					}
					else if (action.Cell.IsBonus)
					{
						var bonus = action.Cell.Rune as Match3.Runes.RuneBonus;

						if (bonus is Match3.Runes.RuneBonusLine)
						{
							visual = RunesPool.GetRuneOfType(RuneVisualTypes.Line);
							(visual as RuneBonusVisual).RuneAxis = (bonus as Match3.Runes.RuneBonusLine).Axis;
						}
						else if (bonus is Match3.Runes.RuneBonusBomb)
						{
							visual = RunesPool.GetRuneOfType(RuneVisualTypes.Bomb);
						}

                        visual.ApplyHeroClass(bonus.Class);
                    }
					else if (action.Cell.IsSuper)
					{
						var super = action.Cell.Rune as Match3.Runes.RuneSuper;

						if (super is Match3.Runes.RuneSuperCleanUp)
						{
							visual = RunesPool.GetRuneOfType(RuneVisualTypes.Super);
						}
					}

					if (visual != null)
					{
						visual.transform.SetParent(selfTransform, false);
						// During an avalanche the rune starts in the top row of its column and is
						// then shifted two cells higher, above the field.
						visual.transform.localPosition = !isAvalanche ?
							GetCellPosition(action.Cell) : GetCellPosition(action.Cell.X, Session.Instance.Field.Height - 1);
						visual.transform.localScale = new Vector3(0, 0, 1);
						visual.SetRune(action.Cell.Rune);
						if (isAvalanche)
						{
							visual.transform.Translate(0, cellSize.y * 2, 0);
						}

						// Highlights are bound lazily here, on the first rune created, because the
						// field's cells are available by this point.
						PrepareCellsSelections();
						FieldCellSelectionVisual sel = null;
						if (cellsSelection.TryGetValue(action.Cell, out sel))
						{
							visual.SetCellSelection(sel);
						}
					}
				}
				else if (action.ActionType == Match3.Events.Rune.Type.DestroyInstance)
				{
					// Finds the visual registered for the destroyed rune and returns it to the
					// pool.
					var instance = RuneVisualMultiton.GetInstance(action.Cell.Rune);
					if (instance != null)
					{
						(instance.Rune as RuneVisual).ReturnToPool();
					}
				}
			}
		}
	}
}
