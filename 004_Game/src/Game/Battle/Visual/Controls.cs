/*
 * Turns pointer input on the match-3 field into cell taps. Pointer positions map to fractional
 * cell coordinates: a press remembers the cell under it and a release taps that cell. A drag of
 * more than a quarter cell along the main axis instead taps the pressed cell and its neighbour.
 * Each handler first requires finished animations, battle status, the local player's turn and no
 * pause before the turn switch, and otherwise clears the remembered cell. The component registers
 * as the IControls service in Awake, unregisters in OnDestroy, and IControls.Enabled toggles the
 * component.
 */
using Match3.Field;
using Match3.Game.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using Match3.Game;
using Game.Common;
using Game.Settings;



namespace Game.Battle.Visual
{
    public class Controls : SingletonMonoBehaviour<Controls>, IPointerDownHandler, IPointerUpHandler, IDragHandler, IControls
    {
        /// <summary>
        /// Minimum drag, measured in cells, before a swipe counts.
        /// </summary>
        public const float SWIPE_SENSITIVITY = 0.25f;

        private RectTransform transform;
        private Camera camera;
        /// <summary>
        /// Cell under the current press; cleared when a gesture is used or rejected, so each press
        /// yields at most one tap or one swipe.
        /// </summary>
        private Cell selected;
        /// <summary>
        /// Fractional coordinates of the press, used as the origin for swipe distances.
        /// </summary>
        private float selectedX;
        private float selectedY;

        protected override void Awake()
        {
            base.Awake();
            transform = GetComponent<RectTransform>();
            camera = Camera.main;
            Interface.Register<IControls>(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Interface.Unregister<IControls>(this);
        }

        bool IControls.Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }


        private void GetCellPosition(Vector2 pressPosition, out int x, out int y)
        {
            float xf, yf;
            GetCellPositionF(pressPosition, out xf, out yf);
            // Flooring gives negative indices for positions left of or below the field.
            x = Mathf.FloorToInt(xf);
            y = Mathf.FloorToInt(yf);
        }

        private void GetCellPosition(Vector2 pressPosition, out int x, out int y, out float xf, out float yf)
        {
            GetCellPositionF(pressPosition, out xf, out yf);
            x = Mathf.FloorToInt(xf);
            y = Mathf.FloorToInt(yf);
        }

        public void GetCellPositionF(Vector2 pressPosition, out float x, out float y)
        {
            // The point is moved into the rect's local space and shifted by half its size, which
            // maps a centred rect to 0..1 on each axis before scaling by the field's cell counts;
            // e.g. an 800-unit-wide rect, local x 100 and Width 8 give (100+400)/800×8 = 5.0.
            Vector2 size = transform.rect.size;
            Vector2 point = transform.InverseTransformPoint(camera.ScreenToWorldPoint(pressPosition));

            point += (size * 0.5f);
            point.x /= size.x;
            point.y /= size.y;

            x = point.x * FieldSettings.Instance.Width;
            y = point.y * FieldSettings.Instance.Height;
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            // With no session there is no field, so the press is ignored and the previous
            // selection is left unchanged.
            if (SingletonBehaviour<Session>.Instance == null)
                return;
            
            if (!AnimationsQueue.Instance.AnimationsDone ||
                SingletonBehaviour<Session>.Instance.Status != Session.GameStatus.Battle ||               
                SingletonBehaviour<Session>.Instance.WhoseTurn != Session.PlayerType.Local ||
                SingletonBehaviour<Session>.Instance.IsNowPauseBeforeSwitchTurn)
            {                
                selected = null;
                return;
            }

            int x, y;
            // The fractional press position is kept so the swipe can be measured later.
            GetCellPosition(eventData.pressPosition, out x, out y, out selectedX, out selectedY);            
            selected = SingletonBehaviour<Session>.Instance.Field.GetCell(x, y);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (SingletonBehaviour<Session>.Instance == null ||
                SingletonBehaviour<Session>.Instance.IsOver)
                return;
            
            if (!AnimationsQueue.Instance.AnimationsDone ||
                SingletonBehaviour<Session>.Instance.Status != Session.GameStatus.Battle ||
                SingletonBehaviour<Session>.Instance.WhoseTurn != Session.PlayerType.Local ||
                SingletonBehaviour<Session>.Instance.IsNowPauseBeforeSwitchTurn)
            {                
                selected = null;      
                return;
            }

            // Still set only if no drag used the press, so a swipe never also causes a tap on
            // release.
            if (selected!= null)
            {
                SingletonBehaviour<Session>.Instance.Player.TapOnCell(selected);
                selected = null;
            }
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (AnimationsQueue.Instance == null ||
                SingletonBehaviour<Session>.Instance == null ||
                !AnimationsQueue.Instance.AnimationsDone ||
                SingletonBehaviour<Session>.Instance.Status != Session.GameStatus.Battle ||
                SingletonBehaviour<Session>.Instance.WhoseTurn != Session.PlayerType.Local ||
                SingletonBehaviour<Session>.Instance.IsNowPauseBeforeSwitchTurn)
            {                
                selected = null;
                return;
            }

            if (selected == null)
                return;

            
            float swipedX, swipedY;
            // Measured from the original press, not from the previous drag event.
            GetCellPositionF(eventData.position, out swipedX, out swipedY);
            swipedY -= selectedY;
            swipedX -= selectedX;

            Cell secondCell = selected;

            // The larger movement axis wins and a tie counts as horizontal; e.g. press (3.4,2.5)
            // dragged to (3.5,2.9) gives dy 0.4 against dx 0.1, and 0.4 > 0.25 picks the cell
            // above.
            if (Mathf.Abs(swipedY) > Mathf.Abs(swipedX))
            {
                if (swipedY > SWIPE_SENSITIVITY)
                {
                    secondCell = selected.Above;
                }
                else if (swipedY < -SWIPE_SENSITIVITY)
                {
                    secondCell = selected.Below;
                }
            }
            else
            {
                if (swipedX > SWIPE_SENSITIVITY)
                {
                    secondCell = selected.Right;
                }
                else if (swipedX < -SWIPE_SENSITIVITY)
                {
                    secondCell = selected.Left;
                }
            }
            

            // Below the threshold secondCell is still the pressed cell and nothing happens, so
            // later drag events can still complete the swipe.
            if (selected != secondCell)
            {                                
                // A null neighbour at the field edge still ends the gesture: selected is cleared
                // without any tap.
                if (secondCell != null)
                {
                    // If the session already has a different cell selected, that cell is tapped
                    // first, then the pressed cell, then the neighbour; if the pressed cell is
                    // already selected, only the neighbour is tapped.
                    if (SingletonBehaviour<Session>.Instance.SelectedCell != selected)
                    {
                        if (SingletonBehaviour<Session>.Instance.SelectedCell != null)
                        {
                            SingletonBehaviour<Session>.Instance.Player.TapOnCell(SingletonBehaviour<Session>.Instance.SelectedCell);
                        }
                        SingletonBehaviour<Session>.Instance.Player.TapOnCell(selected);
                    }
                    SingletonBehaviour<Session>.Instance.Player.TapOnCell(secondCell);
                }                
                selected = null;
            }
        }
    }
}
