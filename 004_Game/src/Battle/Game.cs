/*
 * Runs a turn-based match-3 battle between the local player and an enemy. Cell taps become swaps
 * on the field's mechanics, and each resulting move waits in a coroutine until the active player's
 * abilities finish; then it either ends the turn or grants a bonus turn. EndOfTurn hands control
 * to StartPlayerTurn or StartEnemyTurn, which may delay the handoff by 1.5 seconds and then pass
 * through the overridable OnTurn hook to OnPlayerTurn, OnEnemyTurn or OnBonusTurn. Shared state
 * includes whoseTurn, SelectedCell, gameOver and per-side time-over counters that escalate the
 * timeout penalty. After a death or surrender, WaitForBattleEnd waits for animations and abilities
 * to settle before setting the final Status, applying experience and notifying the battle
 * controller.
 */
using Core;
using Base;
using Battle.Visual;
using Match3;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Mechanics.Common;
using Match3.Mechanics.Events;
using Match3.Mechanics.Field;
using Match3.PlayFab;
using Match3.PlayFab.Protocol;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Match3.Mechanics.Common.Log;
using Match3.Mechanics.Mechanics;
using Match3.Game.Utils;

using Time = Match3.Time;
using Random = Match3.Random;

namespace Battle
{

    /// <summary>
    /// Subclasses supply Enemy and decide in OnTurn when the queued turn handler actually runs;
    /// without an OnTurn override no side ever receives YourTurn.
    /// </summary>
    public abstract class Game : SingletonBehaviour<Game>
    {
        /// <summary>
        /// Holds the description of the latest swap, built in TapOnCell and completed with the move
        /// type when ComputeMove logs it.
        /// </summary>
        private string moveLog;
        /// <summary>
        /// True only while WaitForAbilitiesCoroutine is polling; WaitForBattleEnd reads it so the
        /// final result is not applied mid-ability.
        /// </summary>
        protected bool isWaitForAbilities = false;
        public bool IsWaitForAbilities
        {
            get
            {
                return isWaitForAbilities;
            }
        }

        #region Events
        /// <summary>
        /// Raised only when the turn passes to the other side, so repeated bonus turns for the same
        /// side do not raise it.
        /// </summary>
        public event Action<PlayerType> OnTurnStart;
        public event Action<PlayerType> OnBonusTurnStart;
        public event Action OnBattleStart;
        /// <summary>
        /// Handlers are invoked before the backing field changes, so reading Status inside a
        /// handler still gives the previous value.
        /// </summary>
        public event Action<GameStatus> OnStatusChange;
        #endregion

        #region Start

        /// <summary>
        /// Used by ActivePlayer, GetPlayer, GetEnemyOf and the turn switches; Halt tolerates it
        /// being null.
        /// </summary>
        public abstract PlayerEnemy Enemy {get;}

        #endregion Start

        /// <summary>
        /// A move ends the turn unless it is null or of type None; returning false makes
        /// WaitForAbilitiesCoroutine start a bonus turn for the same side instead.
        /// </summary>
        protected virtual bool CheckForEndOfTurn(Mechanics.MoveInfo move)
        {
            if (move == null)
            {
                return false;
            }

            switch (move.Type)
            {
                case Mechanics.MoveType.None:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Logs the swap, then defers the end-of-turn decision to WaitForAbilities for whichever
        /// side is active.
        /// </summary>
        protected virtual void ComputeMove(Mechanics.MoveInfo move)
        {
            if (null == move)
                return;
            Debug.MoveLog.Add("{0} и получил {1}", moveLog, move.Type);
            WaitForAbilities(ActivePlayer, move);
        }

        /// <summary>
        /// The timer is stopped first so no time-over fires while abilities resolve, and input is
        /// disabled so a second swap cannot start; the coroutine then decides how the turn
        /// continues.
        /// </summary>
        protected void WaitForAbilities(Player player, Mechanics.MoveInfo move)
        {
            GameTimer.Stop();
            player.IsInputEnabled = false;
            player.StartActivateAbilities();
            Coroutiner.Global.Start(WaitForAbilitiesCoroutine(player, move));
        }

        protected virtual void AfterAbilitiesActivation()
        {

        }

        /// <summary>
        /// Polls once per frame until the player reports AbilitiesActivated, then runs the hook and
        /// chooses between ending the turn and a bonus turn.
        /// </summary>
        IEnumerator WaitForAbilitiesCoroutine(Player player, Mechanics.MoveInfo move)
        {
            isWaitForAbilities = true;
            while (!player.AbilitiesActivated)
            {
                yield return null;
            }
            isWaitForAbilities = false;

            // Runs after the waiting flag is cleared and before the turn decision, so overrides
            // act on the finished ability state.
            AfterAbilitiesActivation();

            if (CheckForEndOfTurn(move))
            {
                EndOfTurn();
            }
            else
            {
                StartBonusTurn();
            }
        }

        /// <summary>
        /// In this class an ability tap never ends the turn, so ComputeMove(MoveAbility) has no
        /// effect beyond its null checks.
        /// </summary>
        protected virtual bool CheckForEndOfTurn(MoveAbility move)
        {
            return false;
        }

        protected virtual void ComputeMove(MoveAbility move)
        {
            // A null move or a move without a hero is ignored, so TapOnHero(null) changes nothing.
            if (null == move || null == move.Hero)
                return;

            if (CheckForEndOfTurn(move))
            {
                EndOfTurn();
            }
        }

        /// <summary>
        /// First cell of the two-tap swap; cleared after each swap attempt and at every turn
        /// change, where an UnSelect event is sent.
        /// </summary>
        public Cell SelectedCell { get; protected set; }

        /// <summary>
        /// The first tap selects a cell only if it is movable; the second tap can be any cell and
        /// triggers Move(selected, second). For example, tapping A then B attempts A→B, and the
        /// selection is dropped whether or not the move is valid.
        /// </summary>
        public void TapOnCell(Cell secondCell)
        {
            if (null == secondCell) {
                return;
            }

            if (null == SelectedCell)
            {
                if (secondCell.IsMovable)
                {
                    SelectedCell = secondCell;
                    field.Events.Send(Rune.Type.Select, SelectedCell);
                }
            }
            else
            {
                //here move
                string playerLog = string.Empty;
                // Each swap attempt resets the acting side's time-over counter, even an invalid
                // one, so the penalty escalation counts only consecutive timeouts.
                if (WhoseTurn == PlayerType.Local)
                {
                    localTimeOverCounter = 0;
                    playerLog = "Локальный игрок";
                }
                else
                {
                    enemyTimeOverCounter = 0;
                    playerLog = "Противник";
                }
                moveLog = string.Format("{0} сдвинул ячейку {1} в ячейку {2}", playerLog, SelectedCell, secondCell);
                Mechanics.MoveInfo move = field.Mechanics.Move(SelectedCell, secondCell);
                // Moves of type None are discarded here, so an invalid swap neither logs nor
                // affects the turn.
                if (null != move && move.Type != Mechanics.MoveType.None)
                {
                    ComputeMove(move);
                }
                SelectedCell = null;
            }
        }

        public void Avalanche()
        {
            field.Mechanics.Avalanche();
        }

        public void TapOnHero(Hero hero)
        {
            // Wraps the hero so the ability overload of ComputeMove handles the tap.
            ComputeMove(new MoveAbility(hero));
        }

        #region Access
        public Mechanics Match3
        {
            get
            {
                return field.Mechanics;
            }
        }

        public Field Field
        {
            get
            {
                return field;
            }
        }

        public Timer GameTimer
        {
            get
            {
                return timer;
            }
        }

        public AbilityEvents AbilityEvents
        {
            get
            {
                return abilityEvents;
            }
        }

        /// <summary>
        /// Incremented in EndOfTurn each time a local turn ends.
        /// </summary>
        public int PlayerTurnsCount { get { return playerTurnsCount; } set { playerTurnsCount = value; } }

        /// <summary>
        /// Acts only on an actual change. PlayerWin adds one life and sets LifesTimerLimit to
        /// MaxLifes; EnemyWin only sets the limit; both save player info, and other statuses touch
        /// no player data.
        /// </summary>
        public virtual GameStatus Status
        {
            get
            {
                return status;
            }
            protected set
            {
                if (status != value)
                {
                    if(null != OnStatusChange)
                        OnStatusChange(value);

                    status = value;

                    if (GameStatus.PlayerWin == status)
                    {
                        player.Info.Lifes += 1;
                        player.Info.LifesTimerLimit = PlayerSettings.Instance.MaxLifes;
                        player.Info.Save();
                    }
                    else if (GameStatus.EnemyWin == status)
                    {
                        player.Info.LifesTimerLimit = PlayerSettings.Instance.MaxLifes;
                        player.Info.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Becomes true as soon as a death or surrender is accepted, which is earlier than the
        /// final Status set in WaitForBattleEnd.
        /// </summary>
        public bool IsOver
        {
            get
            {
                return gameOver;
            }
        }

        public PlayerType WhoseTurn
        {
            get
            {
                return whoseTurn;
            }
            protected set
            {
                whoseTurn = value;
            }
        }

        /// <summary>
        /// Returns null when whoseTurn is None, which is the case before the first turn and after
        /// EndOfTurn runs on a finished game.
        /// </summary>
        public Player ActivePlayer
        {
            get
            {
                switch (whoseTurn)
                {
                    case PlayerType.Local:
                        return player;
                    case PlayerType.Enemy:
                        return Enemy;
                    default:
                        break;
                }
                return null;
            }
        }

        public PlayerControls Player
        {
            get
            {
                return player;
            }
        }

        /// <summary>
        /// Lives are handled by result: an undecided battle (Loading, Battle or Draw) gets a life
        /// back and the limit reset, while a decided one only gets the limit reset. Afterwards
        /// field, timer, player, abilityEvents and healthManager are null, so nothing may use this
        /// game after Halt, and WaitForBattleEnd stops early when it sees player is null.
        /// </summary>
        public virtual void Halt()
        {
            if (Enemy != null)
                Enemy.Unsubscribe();

            if (player != null)
            {
                switch (status) {
                    case GameStatus.Loading:
                    case GameStatus.Battle:
                    case GameStatus.Draw:
                        player.Info.Lifes += 1;
                        player.Info.LifesTimerLimit = PlayerSettings.Instance.MaxLifes;
                        break;
                    case GameStatus.PlayerWin:
                    case GameStatus.EnemyWin:
                        player.Info.LifesTimerLimit = PlayerSettings.Instance.MaxLifes;
                        break;
                    default:
                        break;
                }
                player.Unsubscribe();
            }
            abilityEvents.Halt();
            abilityEvents = null;
            healthManager.Halt();
            healthManager = null;
            Actions.UnsubscribeFromCoreEvents(field);
            field = null;
            timer = null;
            player = null;
            
            Destroy(this);
        }

        /// <summary>
        /// Local resolves through the Player property; any other value, including None, yields
        /// null.
        /// </summary>
        public Player GetPlayer(PlayerType type)
        {
            switch (type)
            {
                case PlayerType.Local:
                    return Player;
                case PlayerType.Enemy:
                    return Enemy;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Compares references; a null or unrecognised player maps to None.
        /// </summary>
        public PlayerType GetPlayerType(Player player)
        {
            if (null == player)
            {
                return PlayerType.None;
            }

            if (this.player == player)
            {
                return PlayerType.Local;
            }

            if (Enemy == player)
            {
                return PlayerType.Enemy;
            }

            return PlayerType.None;
        }

        public PlayerType GetEnemyOf(PlayerType player)
        {
            switch (player)
            {
                case PlayerType.Local:
                    return PlayerType.Enemy;
                case PlayerType.Enemy:
                    return PlayerType.Local;
                default:
                    return PlayerType.None;
            }
        }

        /// <summary>
        /// Returns null for a player that belongs to neither side.
        /// </summary>
        public Player GetEnemyOf(Player player)
        {
            if (this.player == player)
            {
                return Enemy;
            }

            if (Enemy == player)
            {
                return this.player;
            }

            return null;
        }

        #endregion

        #region BlackBox
        /// <summary>
        /// Player - who died
        /// </summary>
        public void PlayerDie(Player player)
        {
            // The first accepted death wins: gameOver is set at once, so a later death in the same
            // cascade is ignored. The outcome depends on the runtime type: a PlayerControls (the
            // bot variant included) gives EnemyWin, a PlayerEnemy gives PlayerWin, and anything
            // else gives Draw.
            if (null == player || gameOver)
                return;

            gameOver = true;

            GameStatus newStatus = GameStatus.Draw;

            if (player is PlayerControls)
            {
                newStatus = GameStatus.EnemyWin;
            }
            else if (player is PlayerEnemy)
            {
                newStatus = GameStatus.PlayerWin;
            }

            Coroutiner.Global.Start(WaitForBattleEnd(newStatus));
        }

        public virtual void PlayerSurrendered(Player player)
        {
            // Uses the same first-call-wins rule and type-to-result mapping as PlayerDie, and the
            // result is also applied later by WaitForBattleEnd.
            if (null == player || gameOver)
                return;

            gameOver = true;

            GameStatus newStatus = GameStatus.Draw;

            if (player is PlayerControls)
            {
                newStatus = GameStatus.EnemyWin;
            }
            else if (player is PlayerEnemy)
            {
                newStatus = GameStatus.PlayerWin;
            }

            Coroutiner.Global.Start(WaitForBattleEnd(newStatus));
        }

        /// <summary>
        /// The turn starters clear this flag before calling AbilityEvents.SwitchTurn, so anything
        /// run during SwitchTurn can set it to request the 1.5-second delay.
        /// </summary>
        public bool NeedPauseBeforeSwitchTurn { get; set; }

        /// <summary>
        /// Local turns are counted even if the game has just ended; once gameOver is set, whoseTurn
        /// becomes None and no next turn starts.
        /// </summary>
        virtual protected void EndOfTurn()
        {
            if (WhoseTurn == PlayerType.Local)
            {
                playerTurnsCount++;
            }

            if (gameOver)
            {
                whoseTurn = PlayerType.None;
                return;
            }
                
            if (null != SelectedCell)
            {
                field.Events.Send(Rune.Type.UnSelect, SelectedCell);
                SelectedCell = null;
            }

            if (WhoseTurn == PlayerType.Local)
            {
                StartEnemyTurn();
            }
            else if (WhoseTurn == PlayerType.Enemy)
            {
                StartPlayerTurn();
            }
        }

        /// <summary>
        /// The outgoing enemy is told its turn is over, the battle state is set on the first call,
        /// and WhoseTurn stays Enemy until OnPlayerTurn runs, including through the optional
        /// 1.5-second pause.
        /// </summary>
        virtual protected void StartPlayerTurn()
        {
            if (gameOver)
                return;
            if (null != SelectedCell)
            {
                field.Events.Send(Rune.Type.UnSelect, SelectedCell);
                SelectedCell = null;
            }

            SetBattleState();
            Enemy.TurnOfTheEnemy();

            NeedPauseBeforeSwitchTurn = false;
            this.AbilityEvents.SwitchTurn(this.Player);
            if (NeedPauseBeforeSwitchTurn)
            {
                Coroutiner.Global.Start(DeferredCall(1.5f, delegate() { OnTurn(OnPlayerTurn); }));
            }
            else
            {
                OnTurn(OnPlayerTurn);
            }
        }

        /// <summary>
        /// Mirror of StartPlayerTurn: the local player is told its turn ended, then SwitchTurn and
        /// OnEnemyTurn run for the enemy.
        /// </summary>
        virtual protected void StartEnemyTurn()
        {
            if (gameOver)
                return;
            if (null != SelectedCell)
            {
                field.Events.Send(Rune.Type.UnSelect, SelectedCell);
                SelectedCell = null;
            }

            SetBattleState();
            Player.TurnOfTheEnemy();

            NeedPauseBeforeSwitchTurn = false;
            this.AbilityEvents.SwitchTurn(this.Enemy);
            if (NeedPauseBeforeSwitchTurn)
            {
                Coroutiner.Global.Start(DeferredCall(1.5f, delegate() { OnTurn(OnEnemyTurn); }));
            }
            else
            {
                OnTurn(OnEnemyTurn);
            }

        }

        /// <summary>
        /// Unlike a normal switch, there is no SwitchTurn call and no pause; the current side is
        /// told its turn is over and then receives YourTurn again through OnBonusTurn.
        /// </summary>
        virtual protected void StartBonusTurn()
        {
            if (gameOver)
                return;
            if (null != OnBonusTurnStart)
                OnBonusTurnStart(whoseTurn);

            if (null != SelectedCell)
            {
                field.Events.Send(Rune.Type.UnSelect, SelectedCell);
                SelectedCell = null;
            }

            if (WhoseTurn == PlayerType.Local)
            {
                Player.TurnOfTheEnemy();
            }
            else if (WhoseTurn == PlayerType.Enemy)
            {
                Enemy.TurnOfTheEnemy();
            }

            OnTurn(OnBonusTurn);
        }

        /// <summary>
        /// Empty here, so the handler passed in never runs; the handlers unsubscribe themselves
        /// from IAnimationsQueue.OnAnimationsDone, so an override can subscribe them there to run
        /// once.
        /// </summary>
        protected virtual void OnTurn(Action action)
        {

        }

        /// <summary>
        /// FormulaApi is reset and OnTurnStart is raised only when control actually changes sides;
        /// a bonus turn for the local player skips both.
        /// </summary>
        virtual protected void OnPlayerTurn()
        {
            if (this.gameOver)
                return;
            if (whoseTurn != PlayerType.Local)
            {
                if (null != OnTurnStart)
                    OnTurnStart(PlayerType.Local);
                Local.FormulaApi.Reset();
            }

            WhoseTurn = PlayerType.Local;
            Player.YourTurn();

            Interface.Get<IAnimationsQueue>().OnAnimationsDone -= OnPlayerTurn;
        }

        virtual protected void OnEnemyTurn()
        {
            if (this.gameOver)
                return;
            if (whoseTurn != PlayerType.Enemy)
            {
                if (null != OnTurnStart)
                    OnTurnStart(PlayerType.Enemy);
                Local.FormulaApi.Reset();
            }

            WhoseTurn = PlayerType.Enemy;
            Enemy.YourTurn();

            Interface.Get<IAnimationsQueue>().OnAnimationsDone -= OnEnemyTurn;
        }

        /// <summary>
        /// Dispatches to the current side's handler, which skips the side-change work because
        /// whoseTurn already matches, and then resets the timer.
        /// </summary>
        virtual protected void OnBonusTurn()
        {
            if (gameOver)
                return;
            if (whoseTurn == PlayerType.Local)
            {
                OnPlayerTurn();
            }
            else if (whoseTurn == PlayerType.Enemy)
            {
                OnEnemyTurn();
            }

            timer.Reset();

            Interface.Get<IAnimationsQueue>().OnAnimationsDone -= OnBonusTurn;
        }

        /// <summary>
        /// The turn is switched first and the penalty applied afterwards; DamageTimeOver does
        /// nothing if the game is already over.
        /// </summary>
        public virtual void OnPlayerTimeIsOver()
        {
            EndOfTurn();
            DamageTimeOver(PlayerType.Local);
        }

        public virtual void OnEnemyTimeIsOver()
        {
            EndOfTurn();
            DamageTimeOver(PlayerType.Enemy);
        }

        /// <summary>
        /// The side that timed out damages itself with an AdditionalDamage entry. Its flat and
        /// percentage defence modifiers are cloned, zeroed while the entry is added, then copied
        /// back, so defence is neutral for that call.
        /// </summary>
        protected void DamageTimeOver(PlayerType playerType)
        {
            if (gameOver)
                return;

            Debug.MoveLog.Add(string.Format("{0} пропустил ход", (playerType == PlayerType.Local) ? "Локальный игрок" : "Противник"));

            Local.FormulaApi.LastPlayerTimeOver = GetPlayer(playerType);

            int damage = GetDamage(playerType);

            Player player = GetPlayer(playerType);

            Modifier defenceModifier = player.ModifierDefence.Clone;
            Modifier defenceModifierPersent = player.ModifierDefencePersent.Clone;
            player.ModifierDefence.Reset();
            player.ModifierDefencePersent.Reset();

            HealthManager.Instance.Add(new HealthManager.DamageInfo(HealthManager.DamageType.AdditionalDamage, damage, playerType, playerType));

            player.ModifierDefence.CopyFrom(defenceModifier);
            player.ModifierDefencePersent.CopyFrom(defenceModifierPersent);

            // The counter rises after the damage is chosen, so the first timeout uses
            // DamageFormula1, the second DamageFormula2, and every later one the side's full
            // health.
            if (playerType == PlayerType.Local)
            {
                localTimeOverCounter++;
                Local.FormulaApi.LastLocalTimeOverDamage = damage;
            }
            else
            {
                enemyTimeOverCounter++;
                Local.FormulaApi.LastEnemyTimeOverDamage = damage;
            }
        }

        /// <summary>
        /// Worked example: a counter of 0 uses DamageFormula1 and a counter of 1 uses
        /// DamageFormula2; at 2 or more the player's current Health is returned, so the penalty
        /// equals all remaining health.
        /// </summary>
        protected int GetDamage(PlayerType playerType)
        {
            int damageCounter = 0;
            if (playerType == PlayerType.Local)
            {
                damageCounter = localTimeOverCounter;
            }
            else
            {
                damageCounter = enemyTimeOverCounter;
            }

            FormulaSettings settings = null;
            switch (damageCounter)
            {
                case 0:
                    settings = GameTimerSettings.Instance.DamageFormula1;
                    break;
                case 1:
                    settings = GameTimerSettings.Instance.DamageFormula2;
                    break;
                default:
                    return GetPlayer(playerType).Health;
            }

            return FormulaManager.GetFormula(settings).ValueInt;
        }
        #endregion

        /// <summary>
        /// Runs its body once per game: raises OnBattleStart, initializes ability events and moves
        /// Status from Loading to Battle.
        /// </summary>
        protected void SetBattleState()
        {
            if (!battleStarted)
            {
                battleStarted = true;
                if(null != OnBattleStart)
                    OnBattleStart();
                abilityEvents.Initialize();
                Status = GameStatus.Battle;
            }
        }

        /// <summary>
        /// A win or a draw gives 1.5, a loss 1, and any unfinished status 0; WaitForBattleEnd reads
        /// it only after setting the final Status.
        /// </summary>
        protected virtual float ExperienceMultiplier
        {
            get
            {
                switch (status)
                {
                    case GameStatus.PlayerWin:
                    case GameStatus.Draw:
                        return 1.5f;
                    case GameStatus.EnemyWin:
                        return 1f;
                    default:
                        break;
                }
                return 0f;
            }
        }

        protected virtual void OnGameEnd()
        {

        }

        #region Coroutines

        /// <summary>
        /// A null action ends the coroutine at once without waiting.
        /// </summary>
        private IEnumerator DeferredCall(float delay, Action action)
        {
            if(null == action)
            {
                yield break;
            }
            yield return new WaitForSeconds(delay);

            action();
        }

        /// <summary>
        /// Subtracts one frame's unscaled delta from the remaining budget and reports when it
        /// reaches zero; at 0.016 s per frame a budget of 10 lasts about 625 frames.
        /// </summary>
        private bool RefreshBattleEndTimeLimit(float currentTime, out float nextTime)
        {
            nextTime = currentTime - Time.unscaledDeltaTime;
            return nextTime <= 0f;
        }

        /// <summary>
        /// Phase one waits frame by frame until the animation queue is done or absent, the timer is
        /// not paused and no abilities are pending. Phase two then needs 0.5 seconds of unscaled
        /// quiet time, and going busy again sends it back to phase one. A shared 10-second budget
        /// forces the end when it runs out.
        /// </summary>
        private IEnumerator WaitForBattleEnd(GameStatus newStatus)
        {
            float battleEndTimeLimit = 10f;
            bool doStop = false;

            bool isAnimationQueueIsDone = false;

            while (true) {
                yield return null;

                isAnimationQueueIsDone = Interface.Get<IAnimationsQueue>() == null || Interface.Get<IAnimationsQueue>().AnimationsDone;

                // The budget is spent in phase one only while animations still run and no
                // abilities are pending; when it runs out, the wait ends even though the queue is
                // busy.
                if (!isAnimationQueueIsDone && !isWaitForAbilities && RefreshBattleEndTimeLimit(battleEndTimeLimit, out battleEndTimeLimit)) {
                    Debug.LogWarningF("WaitForBattleEnd to long. Break waiting loop 1. isWaitForAbilities = {0}, !AnimationsQueue.Done = {1}, GameTimer.Paused = {2}", isWaitForAbilities, !isAnimationQueueIsDone, GameTimer != null && GameTimer.Paused);
                    doStop = true;
                } else if (!isAnimationQueueIsDone || (GameTimer != null && GameTimer.Paused) || isWaitForAbilities) {
                    continue;
                }

                yield return null;
                float delay = 0.5f;
                bool restartWaiting = false;

                while (delay > 0f && !doStop) {
                    // Any new animation or ability activity during the quiet window restarts the
                    // whole wait instead of ending the battle.
                    if ((Interface.Get<IAnimationsQueue>() != null && !Interface.Get<IAnimationsQueue>().AnimationsDone) || isWaitForAbilities) {
                        restartWaiting = true;
                        break;
                    }

                    yield return null;

                    delay -= Time.unscaledDeltaTime;

                    if (RefreshBattleEndTimeLimit(battleEndTimeLimit, out battleEndTimeLimit)) {
                        Debug.LogWarningF("WaitForBattleEnd to long. Break waiting loop 2. isWaitForAbilities = {0}, delay = {1}", isWaitForAbilities, delay);
                        doStop = true;
                        break;
                    }
                }

                if (restartWaiting)
                    continue;

                break;
            }

            if (doStop) {
                Debug.LogWarningF("Force stop battle end: " + (AnimationsQueue.Instance != null ? AnimationsQueue.Instance.AnimationsDoneStatusDebug : string.Empty));
            }

            // A null player means Halt already ran during the wait, so no result, experience or
            // controller notification is applied.
            if (player == null)
                yield break;

            // Status must be set before experience is applied because ExperienceMultiplier reads
            // it; only a loss resets the win streak.
            Status = newStatus;
            player.ApplyExperience(ExperienceMultiplier);

            if (newStatus == GameStatus.EnemyWin)
                player.Info.WinstrickLength = 0;

            if (Instance == null)
            {
                Debug.LogWarningF("WaitForBattleEnd: Game.Instance is NULL");
            }
            OnGameEnd();

            // The battle controller is notified last, after OnGameEnd has run.
            Interface.Get<IBattleController>().BattleEnd();
        }

        #endregion Coroutines

        #region Bot Level

        public virtual void PlayerUsesAbility(Hero abililityOwner, Hero target, Ability ability)
        {

        }

        /// <summary>
        /// Builds a bot profile from heroes whose base settings are not used by the local squad. Up
        /// to four are drawn at random without replacement: six free heroes give four picks, two
        /// give both, and none gives an empty squad.
        /// </summary>
        protected Local.PlayerProgress GetRandomPlayer()
        {
            List<HeroSettings> freeHeroSettings = new List<HeroSettings>();
            foreach (HeroSettings settings in HeroSettings.AllInstances)
            {
                bool HeroUsing = false;
                foreach (Hero hero in this.Player.Squad)
                {
                    if (null == hero)
                    {
                        continue;
                    }
                    if (hero.Info.BaseHero == settings)
                    {
                        HeroUsing = true;
                        break;
                    }
                }
                if(HeroUsing)
                    continue;
                freeHeroSettings.Add(settings);
            }

            const int maxHeroesBot = 4;
            int freeHeroesCount = Mathf.Min(maxHeroesBot, freeHeroSettings.Count);
            Local.HeroProgress[] heroProgresses = new Local.HeroProgress[freeHeroesCount];

            for (int i = 0; i < freeHeroesCount; ++i)
            {
                int heroIndex = Random.Range(0, freeHeroSettings.Count);
                heroProgresses[i] = new Local.HeroProgress(freeHeroSettings[heroIndex], 0, 1);
                freeHeroSettings.RemoveAt(heroIndex);
            }

            // The profile is named "Bot", starts at maximum lives and is stamped with the current
            // UTC time.
            Local.PlayerProgress progress = new Local.PlayerProgress(0, 0, 0, 0, 0, "Bot", new Local.SquadProgress(heroProgresses), new Local.InventoryProgress(), new HashSet<Local.HeroProgress>(), PlayerSettings.Instance.MaxLifes, DateTime.UtcNow, 0, null);

            return progress;
        }

        #endregion

        #region Field
        protected Field field;
        #endregion
        protected Timer timer;

        HealthManager healthManager;
        /// <summary>
        /// Starts at Loading and changes only through the Status setter.
        /// </summary>
        private GameStatus status = GameStatus.Loading;
        protected PlayerType whoseTurn = PlayerType.None;
        PlayerControls player = null;
        AbilityEvents abilityEvents;
        protected bool gameOver = false;

        bool battleStarted = false;

        /// <summary>
        /// Consecutive timeouts per side; reset by any swap attempt of that side and used by
        /// GetDamage to choose the penalty.
        /// </summary>
        protected int localTimeOverCounter;
        protected int enemyTimeOverCounter;

        public enum GameStatus
        {
            Loading,
            Battle,
            PlayerWin,
            EnemyWin,
            Draw
        }

        public enum PlayerType
        {
            None,
            Local,
            Enemy
        }
        /// <summary>
        /// Handed to the local player in the constructor.
        /// </summary>
        protected GameRandom manaAdditionRandom = new GameRandom(1);

        int playerTurnsCount = 0;

        /// <summary>
        /// The useBot flag selects PlayerControlsBot for the local side. The field is sized from
        /// FieldSettings, gets its third argument as true while the tutorial is incomplete, and
        /// takes per-class rune chances; Actions subscribes to its core events, and Halt undoes
        /// that.
        /// </summary>
        public Game(bool useBot)
        {
            moveLog = string.Empty;
            SelectedCell = null;
            Local.FormulaApi.Reset();

            if (!useBot)
                player = new PlayerControls(Local.PlayerProgress.Instance);
            else
                player = new PlayerControlsBot(Local.PlayerProgress.Instance);
            this.player.ManaAdditionRandom = manaAdditionRandom;

            IEnumerable<KeyValuePair<HeroClass, int>> chance =
                from pair in RuneBaseChance.AllPairs
                select new KeyValuePair<HeroClass, int>(pair.Key, pair.Value.Chance);
            
            field = new Field(FieldSettings.Instance.Width, FieldSettings.Instance.Height, !Tutorial.IsComplete);
            field.SetChances(
                from pair in RuneBaseChance.AllPairs
                select new KeyValuePair<HeroClass, int>(pair.Key, pair.Value.Chance));

            Actions.SubscribeToCoreEvents(field);
            timer = new Timer();
            healthManager = new HealthManager();
            abilityEvents = new AbilityEvents();

            // Routes the local player's ability use to the overridable PlayerUsesAbility hook.
            player.OnActiveAbility += PlayerUsesAbility;
            NeedPauseBeforeSwitchTurn = false;
            playerTurnsCount = 0;
        }
    }

    /// <summary>
    /// Carries the tapped hero into ComputeMove(MoveAbility); the hero is fixed at construction.
    /// </summary>
    public sealed class MoveAbility : Move
    {
        private Hero hero;
        public MoveAbility(Hero hero)
        {
            this.hero = hero;
        }

        public Hero Hero
        {
            get
            {
                return hero;
            }
        }
    }

    /// <summary>
    /// Base type with no members, used only so move kinds share a type.
    /// </summary>
    public abstract class Move
    {
        protected Move()
        {

        }
    }
}
