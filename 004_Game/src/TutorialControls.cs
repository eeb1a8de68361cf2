/*
 * Limits tutorial input to a single swap between the cells From and To. A press over From or To
 * stores it in `selected`, along with the press's fractional grid position. A drag measures the
 * finger's offset from that point and picks a neighbour once the offset passes a quarter cell.
 * Only a From/To pair sends taps to the session player, fires OnMove and turns Enabled off.
 * Releasing a held cell taps it, and counts as the move if the session already had a different
 * cell selected. From and To must be assigned before presses arrive, because the down handler
 * reads their coordinates.
 */
using Match3.Field;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public sealed class TutorialControls : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	/// <summary>
	/// Starts as an empty delegate, so it can be invoked without a null check.
	/// </summary>
	public System.Action OnMove = () => { };

	public bool Enabled { get; set; }
	public Cell From { get; set; }
	public Cell To { get; set; }

	/// <summary>
	/// Hides the inherited Component.transform member and is assigned the RectTransform in Awake.
	/// </summary>
	private RectTransform transform;
	private Cell selected;
	/// <summary>
	/// Fractional grid coordinates of the press; drag offsets are measured from here, so the
	/// threshold is relative to where the finger landed inside the cell.
	/// </summary>
	private float selectedX;
	private float selectedY;

	private void Awake()
	{
		this.transform = this.GetComponent<RectTransform>();
	}

	/// <summary>
	/// FloorToInt maps 2.7 to cell 2 and -0.3 to -1, so points left of or below the grid fall
	/// outside it.
	/// </summary>
	private void GetCellPosition(Vector2 pressPosition, out int x, out int y)
	{
		float xf, yf;
		SingletonMonoBehaviour<Game.Battle.Visual.Controls>.Instance.GetCellPositionF(pressPosition, out xf, out yf);
		x = Mathf.FloorToInt(xf);
		y = Mathf.FloorToInt(yf);
	}

	private void GetCellPosition(Vector2 pressPosition, out int x, out int y, out float xf, out float yf)
	{
		SingletonMonoBehaviour<Game.Battle.Visual.Controls>.Instance.GetCellPositionF(pressPosition, out xf, out yf);
		x = Mathf.FloorToInt(xf);
		y = Mathf.FloorToInt(yf);
	}

	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		if (!this.Enabled)
			return;

		int x, y;
		// Writes the fractional position straight into selectedX and selectedY.
		this.GetCellPosition(eventData.pressPosition, out x, out y, out this.selectedX, out this.selectedY);

		if (x == this.From.X && y == this.From.Y)
		{
			this.selected = this.From;
		}
		else if (x == this.To.X && y == this.To.Y)
		{
			this.selected = this.To;
		}
		else if (Game.Battle.Session.Instance.SelectedCell != null)
		{
			Game.Battle.Session.Instance.Player.TapOnCell(Game.Battle.Session.Instance.SelectedCell);
		}
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		if (!this.Enabled)
			return;

		if (this.selected != null)
		{
			// Releasing onto a held cell while a different cell is selected in the session
			// completes the move.
			if (Game.Battle.Session.Instance.SelectedCell != null && Game.Battle.Session.Instance.SelectedCell != this.selected)
			{
				this.OnMove();
				this.Enabled = false;
			}

			Game.Battle.Session.Instance.Player.TapOnCell(this.selected);
			this.selected = null;
		}
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		if (!this.Enabled)
			return;

		if (this.selected == null)
			return;

		float x, y;
		SingletonMonoBehaviour<Game.Battle.Visual.Controls>.Instance.GetCellPositionF(eventData.position, out x, out y);
		y -= this.selectedY;
		x -= this.selectedX;

		Cell target = this.selected;

		// The dominant axis wins, and ties go horizontal. For example, an offset of (0.3, -0.1)
		// resolves to Right; (0.1, 0.2) stays on `selected`.
		if (Mathf.Abs(y) > Mathf.Abs(x))
		{
			if (y > 0.25f)
				target = this.selected.Above;
			else if (y < -0.25f)
				target = this.selected.Below;
		}
		else
		{
			if (x > 0.25f)
				target = this.selected.Right;
			else if (x < -0.25f)
				target = this.selected.Left;
		}

		// `selected` is cleared in every branch below, so each press yields at most one decision.
		if (target != this.selected)
		{
			// && binds tighter than ||, so this accepts either direction of the From/To pair.
			if (this.selected == this.From && target == this.To || this.selected == this.To && target == this.From)
			{
				// The selected cell is tapped first, then the target, so the target tap always
				// follows a tap on the dragged cell.
				if (Game.Battle.Session.Instance.SelectedCell != null && Game.Battle.Session.Instance.SelectedCell != this.selected)
				{
					Game.Battle.Session.Instance.Player.TapOnCell(Game.Battle.Session.Instance.SelectedCell);
				}

				if (Game.Battle.Session.Instance.SelectedCell == null)
				{
					Game.Battle.Session.Instance.Player.TapOnCell(this.selected);
				}

				Game.Battle.Session.Instance.Player.TapOnCell(target);
				this.OnMove();
				this.Enabled = false;
			}
			else if (Game.Battle.Session.Instance.SelectedCell == this.selected)
			{
				Game.Battle.Session.Instance.Player.TapOnCell(this.selected);
			}

			this.selected = null;
		}
	}
}
