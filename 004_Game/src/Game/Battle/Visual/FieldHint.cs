/*
 * Shows a finger swipe hint for the move computed in the local player's bot info. Initialize
 * subscribes to battle start and rune actions. Battle start caches the bot info and only then
 * subscribes to turn starts. Deinitialize removes all three subscriptions and hides the hint. Each
 * Show stops any pending hint coroutine and starts a new one, so only the latest request can play;
 * Hide stops it and hides the finger.
 */
using System.Collections;
using UnityEngine;
using Game.Battle;

namespace Game.Battle.Visual
{
    public sealed class FieldHint
    {
        BotLogic.BotInfo botInfo;
        IEnumerator coroutine;
        TutorialFinger finger;
        bool move;

        Transform fingerParent;

        /// <summary>
        /// When a TutorialInBattle instance exists, the finger is moved onto its layer and canvas
        /// so it draws with the tutorial, and its old parent is remembered. When that instance
        /// fires its destroy event, the finger takes the FieldVisual layer again and goes back
        /// under the remembered parent.
        /// </summary>
        public void SetFinger(TutorialFinger finger)
        {
            this.finger = finger;
            if (SingletonMonoBehaviour<TutorialInBattle>.Instance != null)
            {
                SetLayer(finger.gameObject, SingletonMonoBehaviour<TutorialInBattle>.Instance.Layer);
                fingerParent = finger.transform.parent;
                finger.transform.SetParent(SingletonMonoBehaviour<TutorialInBattle>.Instance.Canvas.transform, true);
                SingletonMonoBehaviour<TutorialInBattle>.Instance.OnDestroyEvent += () =>
                {
                    SetLayer(finger.gameObject, SingletonMonoBehaviour<FieldVisual>.Instance.gameObject.layer);
                    finger.transform.SetParent(fingerParent, true);
                };
            }
        }

        public void Initialize()
        {
            BattleController.OnBattleStart += OnBattleStart;
            Actions.OnActionRune += OnActionRune;
        }

        public void Deinitialize()
        {
            if (Session.Instance != null)
            {
                Session.Instance.OnTurnStart -= OnTurnStart;
            }
            Actions.OnActionRune -= OnActionRune;
            BattleController.OnBattleStart -= OnBattleStart;
            Hide();
        }

        void OnBattleStart()
        {
            botInfo = Session.Instance.Player.BotInfo;
            Session.Instance.OnTurnStart += OnTurnStart;
        }

        /// <summary>
        /// Recursive, so the whole hierarchy under the object gets the layer, not just its root.
        /// </summary>
        void SetLayer(GameObject go, int layer)
        {
            go.layer = layer;
            foreach (Transform child in go.transform)
            {
                SetLayer(child.gameObject, layer);
            }
        }

        /// <summary>
        /// The local player's turn resets the move toggle and schedules a hint. Any other player's
        /// turn cancels the hint.
        /// </summary>
        void OnTurnStart(Session.PlayerType type)
        {
            if (type == Session.PlayerType.Local)
            {
                move = false;
                Show();
            }
            else
            {
                Hide();
            }
        }

        void OnActionRune(Match3.Events.Rune action)
        {
            // Rune actions during another player's turn never reschedule the hint.
            if (Session.Instance.WhoseTurn != Session.PlayerType.Local)
            {
                return;
            }
            switch (action.ActionType)
            {
                case Match3.Events.Rune.Type.Select:
                case Match3.Events.Rune.Type.UnSelect:
                    Show();
                    break;
                // Each move event flips the toggle. After a turn start sets it to false, the first
                // move does not reschedule, the second does, the third does not, and so on. While
                // the tutorial is incomplete, every move reschedules.
                case Match3.Events.Rune.Type.Move:
                    if (move || !Local.PlayerProgress.Instance.Tutorial.IsComplete)
                    {
                        Show();
                    }
                    move = !move;
                    break;
            }
        }

        void Show()
        {
            // Before battle start the bot info is null, and nothing is scheduled.
            if (botInfo != null)
            {
                Hide();
                Coroutiner.StartCoroutine(coroutine = ShowHint());
            }
        }

        void Hide()
        {
            if (coroutine != null)
            {
                Coroutiner.StopCoroutine(coroutine);
                coroutine = null;
            }
            if (finger != null)
            {
                finger.Hide(false);
            }
        }

        IEnumerator ShowHint()
        {
            if (finger != null)
            {
                // The wait is 25 s once the tutorial is complete and 1 s while it is not.
                yield return new WaitForSeconds(Local.PlayerProgress.Instance.Tutorial.IsComplete ? 25f : 1f);
            }
            // Conditions are checked again after the wait, because the turn, input state, ability
            // wait or computed move may have changed in the meantime.
            if (finger != null && botInfo.ComputedMove != null && Session.Instance != null &&
                Session.Instance.WhoseTurn == Session.PlayerType.Local && Session.Instance.Player.IsInputEnabled &&
                !Session.Instance.Player.WaitForAbilityActivate)
            {
                finger.Swipe(
                    SingletonMonoBehaviour<FieldVisual>.Instance.GetCellPosition(botInfo.ComputedMove.From),
                    SingletonMonoBehaviour<FieldVisual>.Instance.GetCellPosition(botInfo.ComputedMove.To), 0.5f, 0.5f, true);
            }
        }
    }
}
