/*
 * Turns pointer input over this image into cell taps on the match-3 field. A press records the
 * cell under the pointer and its fractional cell coordinates. A release without a swipe taps that
 * cell. A drag beyond a quarter cell taps the neighbouring cell in the dominant direction. Every
 * handler drops the selection while animations run, the game is not in Battle, or it is not the
 * local player's turn.
 */
using Base;
using Match3.Game.Interfaces;
using Match3.Mechanics.Field;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Battle.Visual
{
	[RequireComponent(typeof(Image))]
	public class Controls : SingletonMonoBehaviour<Controls>, IBaseInterface, IControls, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
		/// <summary>
		/// Measured in cells, because drag offsets come from GetCellPositionF in field coordinates.
		/// </summary>
		public const float SWIPE_SENSITIVITY = 0.25f;

		/// <summary>
		/// Hides the inherited transform with the cached RectTransform that GetCellPositionF
		/// measures against.
		/// </summary>
		private RectTransform transform;
		private Camera camera;
		private Cell selected;
		private float selectedX, selectedY;
		
		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
			if(!AnimationsQueue.Instance.AnimationsDone || Game.Instance.Status != Game.GameStatus.Battle || Game.Instance.WhoseTurn != Game.PlayerType.Local)
			{
				this.selected = null;
				return;
			}
			int x, y;
			// Uses the press position, not the current one, so the swipe origin stays where the
			// finger first landed.
			GetCellPosition(eventData.pressPosition, out x, out y, out this.selectedX, out this.selectedY);
			this.selected = Game.Instance.Field.GetCell(x, y);
		}
		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
		{
			if(!AnimationsQueue.Instance.AnimationsDone || Game.Instance.Status != Game.GameStatus.Battle || Game.Instance.WhoseTurn != Game.PlayerType.Local)
			{
				this.selected = null;
				return;
			}
			// Still set only if no drag has completed a swipe, so a release after a swipe taps
			// nothing.
			if(this.selected != null)
			{
				Game.Instance.Player.TapOnCell(this.selected);
				this.selected = null;
			}
		}
		void IDragHandler.OnDrag(PointerEventData eventData)
		{
			if(!AnimationsQueue.Instance.AnimationsDone || Game.Instance.Status != Game.GameStatus.Battle || Game.Instance.WhoseTurn != Game.PlayerType.Local)
			{
				this.selected = null;
				return;
			}
			if(this.selected == null)
				return;

			float x, y;
			GetCellPositionF(eventData.position, out x, out y);
			y -= this.selectedY;
			x -= this.selectedX;
			Cell target = this.selected;
			// The larger offset picks the axis. For dx 0.3 and dy 0.1 the target is Right; for dx
			// 0.2 and dy -0.1 it stays the source, because 0.2 is below the threshold.
			if(Mathf.Abs(y) > Mathf.Abs(x))
			{
				if(y > SWIPE_SENSITIVITY)
					target = this.selected.Above;
				else if(y < -SWIPE_SENSITIVITY)
					target = this.selected.Below;
			}
			else
			{
				if(x > SWIPE_SENSITIVITY)
					target = this.selected.Right;
				else if(x < -SWIPE_SENSITIVITY)
					target = this.selected.Left;
			}

			if(target != this.selected)
			{
				if(target != null)
				{
					// A swipe is sent as taps. The source is tapped first only when it is not
					// selected yet, so it is not toggled off; another selection is toggled off first.
					if(Game.Instance.SelectedCell != this.selected)
					{
						if(Game.Instance.SelectedCell != null)
							Game.Instance.Player.TapOnCell(Game.Instance.SelectedCell);
						Game.Instance.Player.TapOnCell(this.selected);
					}
					Game.Instance.Player.TapOnCell(target);
				}

				// Cleared even when there is no neighbour at the field edge, so one drag yields at
				// most one swipe.
				this.selected = null;
			}
		}
		bool IControls.Enabled
		{
			get {return this.enabled;}
			set {this.enabled = value;}
		}
		
		protected override void Awake()
		{
			base.Awake();
			this.transform = GetComponent<RectTransform>();
			this.camera = Camera.main;
			Match3.Game.Interface.Register<IControls>(this);
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			Match3.Game.Interface.Unregister<IControls>(this);
		}

		private void GetCellPosition(Vector2 pressPosition, out int x, out int y, out float xf, out float yf)
		{
			GetCellPositionF(pressPosition, out xf, out yf);
			x = Mathf.FloorToInt(xf);
			y = Mathf.FloorToInt(yf);
		}
		/// <summary>
		/// Adding half the rect size puts the origin at the bottom-left only if the pivot is
		/// centred. For a rect 800 wide, a field 8 wide and a local x of -100, x becomes
		/// (-100+400)/800*8 = 3.0, which is cell 3.
		/// </summary>
		public void GetCellPositionF(Vector2 pressPosition, out float x, out float y)
		{
			Vector2 size = this.transform.rect.size;
			Vector2 pos = this.transform.InverseTransformPoint(this.camera.ScreenToWorldPoint(pressPosition));
			pos += size * 0.5f;
			pos.x = pos.x / size.x;
			pos.y = pos.y / size.y;
			x = pos.x * FieldSettings.Instance.Width;
			y = pos.y * FieldSettings.Instance.Height;
		}
	}
}
