/*
 * Starts and ends match-3 battles and owns the current Session; IsInBattle is true while that
 * session exists. BattleStart raises BattleRequested, then either creates an offline game and
 * raises OnBattleStart at once, or creates an online PvP or event game and leaves OnBattleStart to
 * ApproveOnlineBattleStartRequest. BattleEnd raises OnBattleEnd, halts the session and drops it. A
 * denied online start ends the battle and moves to the hub after one second. The controller
 * registers itself as IBattleController with the match-3 interface registry from Awake until
 * OnDestroy.
 */
using System;
using System.Collections;
using Elsarex.Framework;
using Match3.Common;
using Match3.Field;

namespace Game.Battle {
    using Match3.Game.Interfaces;
    using Settings;
    using UnityEngine;
    

    public class BattleController : ControllerSingletonAbstract<BattleController>, IBattleController {
        public enum Mode {
            PvE,
            PvP,
            Event
        }

        /// <summary>
        /// Each event starts with an empty handler, so invoking it without subscribers does not
        /// throw.
        /// </summary>
        public static event Action<Mode> BattleRequested = a => { };
        public static event Action OnBattleStart = () => { };
        public static event Action OnBattleEnd = () => { };

        private Session game;
        private IEnumerator screenSwitchWaiter;
        public bool IsInBattle
        {
            get
            {
                return game != null;
            }
        }

        /// <summary>
        /// Returns false only for an unknown mode, or when an online start is refused because an
        /// offline game exists.
        /// </summary>
        public bool BattleStart(Mode mode, Game.Settings.EventSettings eventInfo = null)
        {
            // Raised before any check, so listeners see the request even when it is refused.
            BattleRequested.Invoke(mode);
            switch (mode)
            {
                case Mode.PvE:
                {
                    StartOfflineBattle();
                    return true;
                }
                case Mode.PvP:
                case Mode.Event:
                {
                    return StartOnlineBattle(mode, eventInfo);
                }
                default:
                {
                    return false;
                }
            }
        }

        public void BattleEnd() {
            // With no session it returns without raising events; a warning is logged when a
            // Session singleton still exists, because that session is not tracked here.
            if (game == null) {
                if (SingletonBehaviour<Session>.Instance != null)
                {
                    Debug.LogWarningFormat("BattleController::BattleEnd: game is NULL, but Game.Instance not NULL");
                }
                return;
            }

            // Listeners are notified before the session halts.
            OnBattleEnd();
            game.Halt();
            game = null;
        }

        public void ApproveOnlineBattleStartRequest() {
            OnBattleStart();
        }

        /// <summary>
        /// Ignored when no session exists; otherwise the battle ends and the hub is entered after a
        /// one-second wait.
        /// </summary>
        public void DenyOnlineBattleStartRequest() {
            if (game == null) {
                return;
            }
            BattleEnd();
            Coroutiner.StartCoroutine(GoToHub());
        }

        public void GiveUpCurrentGame() {
            // Only acts during the Battle status. Online PvP surrenders through the PvP client,
            // and other modes surrender the local player directly.
            if (game == null || game.Status != Session.GameStatus.Battle) {
                return;
            }
            if (game is GameOnlinePvP) {
                HAPClient.PvP.ClientPvP.Instance.Surrender();
            }
            else {
                game.PlayerSurrendered(game.Player);
            }
        }

        protected override void Awake() {
            base.Awake();
            Match3.Game.Interface.Register<IBattleController>(this);
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            Match3.Game.Interface.Unregister<IBattleController>(this);
        }

        private IEnumerator GoToHub() {
            yield return new WaitForSeconds(1f);
            if (StateManager.CurrentState != StateManager.State.Hub) {
                StateManager.SetState(StateManager.State.Hub);
            }
        }

        private bool StartOnlineBattle(Mode mode, Game.Settings.EventSettings eventInfo = null)
        {
            // Refused while an offline game exists, but an existing online session is replaced.
            // Unknown modes fall into the PvP case.
            if (game is GameOffline) {
                return false;
            }
            switch (mode)
            {
                case Mode.PvP:
                default:
                    game = new GameOnlinePvP();
                    break;
                case Mode.Event:
                    game = new GameOnlineEvent(false, eventInfo);
                    break;
            }
            // Any earlier waiter is stopped before a new one starts, so only one runs at a time.
            if (screenSwitchWaiter != null) {
                Coroutiner.StopCoroutine(screenSwitchWaiter);
                screenSwitchWaiter = null;
            }
            Coroutiner.StartCoroutine(screenSwitchWaiter = WaitScreenSwitchAndStartPvP());
            return true;
        }

        /// <summary>
        /// Waits until the state manager finishes switching screens, then clears its own handle;
        /// the battle itself is not started here.
        /// </summary>
        private IEnumerator WaitScreenSwitchAndStartPvP() {
            while (StateManager.IsSwitching) {
                yield return null;
            }
            screenSwitchWaiter = null;
        }

        private void NetworkOnAuthorizedStateChanged(bool authorized) {
            // Losing authorization during an online battle ends it and returns to the hub; offline
            // games are unaffected.
            if (!authorized && IsInBattle && (game is GameOnline)) {
                BattleEnd();
                StateManager.SetState(StateManager.State.Hub);
            }
        }

        private void StartOfflineBattle()
        {
            game = new GameOffline();
            OnBattleStart();
        }

        // ReSharper disable once UnusedMember.Local
        private void GenerateTestFieldFromArray(Session game) {
            if (game == null) {
                return;
            }

            // Заполняем все клетки для тестирования
            var field = new[] {
                HeroClass.Berserk, HeroClass.Ranger, HeroClass.Thief, HeroClass.Warrior, HeroClass.Wizard,
                HeroClass.Berserk, HeroClass.Ranger, HeroClass.Thief, HeroClass.Warrior, HeroClass.Wizard,
                HeroClass.Wizard,  HeroClass.Ranger, HeroClass.Wizard,  HeroClass.Wizard,  HeroClass.Wizard,
                HeroClass.Berserk, HeroClass.Ranger, HeroClass.Thief, HeroClass.Wizard,  HeroClass.Wizard,
                HeroClass.Berserk, HeroClass.Ranger, HeroClass.Thief, HeroClass.Warrior, HeroClass.Wizard,
                HeroClass.Berserk, HeroClass.Ranger, HeroClass.Thief, HeroClass.Warrior, HeroClass.Wizard,
                HeroClass.Berserk, HeroClass.Ranger, HeroClass.Thief, HeroClass.Warrior, HeroClass.Wizard,
                HeroClass.Berserk, HeroClass.Ranger, HeroClass.Thief, HeroClass.Warrior, HeroClass.Wizard,
                HeroClass.Berserk, HeroClass.Ranger, HeroClass.Thief, HeroClass.Warrior, HeroClass.Wizard,
                HeroClass.Berserk, HeroClass.Ranger, HeroClass.Thief, HeroClass.Warrior,
            };

            // Fills a 7x7 field from the 49-entry array with the first array row at the top: cell
            // X=0, Y=0 reads index (7 - 0 - 1) * 7 + 0 = 42, the start of the last array row, and
            // X=0, Y=6 reads index 0.
            game.Field.Generate(cell => field[(7 - cell.Y - 1) * 7 + cell.X] );
        }
    }

}
