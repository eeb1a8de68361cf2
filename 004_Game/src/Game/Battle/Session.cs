/*
 * Runs one match-3 battle between the local player and an enemy. It builds the field, timer,
 * health and ability services, then alternates turns. A player's taps on cells or heroes become
 * moves. Each move goes through ability activation and then either ends the turn or grants a bonus
 * turn. Missed turns are punished with growing damage. When a player dies, surrenders or the
 * battle is drawn, a coroutine waits for animations and abilities to settle before it sets the
 * final status, which adjusts lives and experience. Halt tears everything down and destroys the
 * component.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Game.Common;
using UnityEngine;
using HAPClient.Progress;
using Local;
using Game.Settings;
using Match3.Common;
using Match3.Field;
using Match3.Mechanics;
using Time = Match3.Time;

namespace Game.Battle
{
    using Debug = Match3.Debug;
    using Coroutiner = Match3.Game.Utils.Coroutiner;

    /// <summary>
    /// Base for concrete battle modes. Subclasses supply Enemy and override the empty hooks
    /// (OnTurn, OnGameEnd, AfterAbilitiesActivation and others) to decide when queued turn
    /// callbacks actually run.
    /// </summary>
    public abstract class Session : SingletonBehaviour<Session>
    {
        /// <summary>
        /// Seconds to wait before handing the turn over when AbilityEvents.SwitchTurn sets
        /// NeedPauseBeforeSwitchTurn.
        /// </summary>
        protected const float CONTINUOUS_ABILITIES_PAUSE_BEFORE_TURN = 1.25f;


        /// <summary>
        /// Fixed seed 1, and the same instance is handed to the local player in the constructor, so
        /// mana additions draw from one shared sequence.
        /// </summary>
        protected Match3.Common.GameRandom manaAdditionRandom = new Match3.Common.GameRandom(1);
        public abstract PlayerEnemy Enemy { get; }
        protected PlayerType whoseTurn;
        protected Timer timer;

        /// <summary>
        /// Set once by Draw, PlayerDie or PlayerSurrendered. It blocks every later end-of-battle
        /// request and makes turn methods return early.
        /// </summary>
        protected bool gameOver;

        /// <summary>
        /// Counts consecutive missed turns per side. GetDamage uses it to pick the penalty, and
        /// TapOnCell resets it when that side attempts a move.
        /// </summary>
        protected int localTimeOverCounter;
        protected int enemyTimeOverCounter;

        /// <summary>
        /// Filled by TapOnCell with a description of the attempted swap, then appended to the move
        /// log by ComputeMove together with the resulting move type.
        /// </summary>
        private string moveLog = string.Empty;
        /** \{ Поля-члены */
        private Field field;
        private PlayerControls player;
        private AbilityEvents abilityEvents;
        private HealthManager healthManager;
        private GameStatus status;

        /// <summary>
        /// Flipped once by SetBattleState on the first turn start, so OnBattleStart and
        /// abilityEvents.Initialize run only once per battle.
        /// </summary>
        private bool battleStarted;
        private int playerTurnsCount;
        /** \} */

        public event Action<PlayerType> OnTurnStart;
        public event Action<PlayerType> OnBonusTurnStart;
        public event Action OnBattleStart;
        public event Action<GameStatus> OnStatusChange;


        /// <summary>
        /// Resets formula state, creates the local player (bot-driven when useBot is true) from the
        /// saved progress, and builds the field from the field settings. The tutorial flag is
        /// passed when the tutorial is not complete. Rune chances come from the per-class base
        /// chance settings. Halt undoes the core event subscription made here.
        /// </summary>
        public Session(bool useBot)
        {
            SelectedCell = null;
            Local.FormulaApi.Reset();
            player = useBot ? (PlayerControls)new PlayerControlsBot(PlayerProgress.Instance) : new PlayerControls(PlayerProgress.Instance);
            player.ManaAdditionRandom = manaAdditionRandom;

            field = new Field(Settings.FieldSettings.Instance.Width, Settings.FieldSettings.Instance.Height, !PlayerProgress.Instance.Tutorial.IsComplete);

            field.SetChances(Settings.RuneBaseChance.AllPairs.Select(pair => new KeyValuePair<HeroClass, int>(pair.Key, pair.Value.Chance)));

            Actions.SubscribeToCoreEvents(field);
            timer = new Timer();
            healthManager = new HealthManager();

            abilityEvents = new AbilityEvents();

            // Ability activations by the local player are routed to PlayerUsesAbility, which
            // subclasses override.
            player.OnActiveAbility += PlayerUsesAbility;

            NeedPauseBeforeSwitchTurn = false;

            playerTurnsCount = 0;
            AllowActivateAbilities = true;
        }

        /// <summary>
        /// True only while a deferred turn start is pending after AbilityEvents.SwitchTurn asked
        /// for a pause.
        /// </summary>
        public bool IsNowPauseBeforeSwitchTurn { get; private set; }
        public bool IsBattleStarted { get { return battleStarted; } }

        public Match3.Mechanics.Mechanics Match3 { get { return field.Mechanics; } }

        public Field Field { get { return field; } }

        public Timer GameTimer { get { return timer; } }

        public AbilityEvents AbilityEvents { get { return abilityEvents; } }

        public int PlayerTurnsCount
        {
            get
            {
                return this.playerTurnsCount;
            }
            set
            {
                this.playerTurnsCount = value;
            }
        }

        /// <summary>
        /// Raises OnStatusChange before storing the value, so handlers receive the new status while
        /// Status still returns the old one. Setting the same value again does nothing. The setter
        /// also adjusts lives: a win refunds lives and a loss only resets the life timer limit, and
        /// both save progress.
        /// </summary>
        public virtual GameStatus Status
        {
            get { return status; }
            protected set
            {
                if (status == value) return;

                if (OnStatusChange != null) OnStatusChange(value);

                status = value;

                if (status == GameStatus.PlayerWin)
                {
                    // Online wins refund PvpActivationCostLifes, but only when the timer limit was
                    // not already at MaxLifes. Other modes give back one life unconditionally.
                    if (Instance is GameOnline)
                    {
                        if (PlayerProgress.Instance.LifesTimerLimit != Settings.PlayerSettings.Instance.MaxLifes)
                        {
                            PlayerProgress.Instance.Lifes += Settings.PlayerSettings.Instance.PvpActivationCostLifes;
                            PlayerProgress.Instance.LifesTimerLimit = Settings.PlayerSettings.Instance.MaxLifes;
                        }

                        PlayerProgress.Instance.Save();
                    }
                    else
                    {
                        player.Info.Lifes++;
                        player.Info.LifesTimerLimit = Settings.PlayerSettings.Instance.MaxLifes;
                        player.Info.Save();
                    }
                }
                else
                if (status == GameStatus.EnemyWin)
                {
                    player.Info.LifesTimerLimit = Settings.PlayerSettings.Instance.MaxLifes;
                    player.Info.Save();
                }
            }
        }

        public bool IsOver { get { return gameOver; } }

        public PlayerType WhoseTurn { get { return whoseTurn; } protected set { whoseTurn = value; } }

        /// <summary>
        /// Returns null when WhoseTurn is None, which EndOfTurn sets once the game is over.
        /// </summary>
        public Player ActivePlayer
        {
            get
            {
                switch (whoseTurn)
                {
                    case PlayerType.Local: return player;
                    case PlayerType.Enemy: return Enemy;
                    default: return null;
                }
            }
        }

        public PlayerControls Player { get { return player; } }
        public bool AllowActivateAbilities { get; set; }

        /// <summary>
        /// Ends the battle immediately. If it was still loading, running or drawn, the spent life
        /// is returned, and then the case falls through to reset the life timer limit. A decided
        /// battle only resets the limit. After teardown the player field is null, which makes a
        /// pending WaitForBattleEnd exit without applying a result.
        /// </summary>
        public virtual void Halt()
        {
            if (Enemy != null) Enemy.Unsubscribe();

            if (player != null)
            {
                switch (status)
                {
                    case GameStatus.Loading:
                    case GameStatus.Battle:
                    case GameStatus.Draw:
                        player.Info.Lifes++;
                        goto case GameStatus.PlayerWin;
                    case GameStatus.PlayerWin:
                    case GameStatus.EnemyWin:
                        player.Info.LifesTimerLimit = Settings.PlayerSettings.Instance.MaxLifes;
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

        public Player GetPlayer(PlayerType type)
        {
            switch (type)
            {
                case PlayerType.Local: return Player;
                case PlayerType.Enemy: return Enemy;
                default: return null;
            }
        }

        /// <summary>
        /// Matches by reference against the local player and Enemy. Any other player, or null,
        /// yields None.
        /// </summary>
        public PlayerType GetPlayerType(Player player)
        {
            if (player == null) return PlayerType.None;
            if (player == this.player) return PlayerType.Local;
            if (player == Enemy) return PlayerType.Enemy;

            return PlayerType.None;
        }

        public PlayerType GetEnemyOf(PlayerType player)
        {
            switch (player)
            {
                case PlayerType.Local: return PlayerType.Enemy;
                case PlayerType.Enemy: return PlayerType.Local;
                default: return PlayerType.None;
            }
        }

        public Player GetEnemyOf(Player player)
        {
            if (player == this.player) return Enemy;
            if (player == Enemy) return this.player;

            return null;
        }

        /// <summary>
        /// Ends the battle as a draw, after pending animations, through WaitForBattleEnd. A
        /// NullReferenceException while starting the coroutine is only logged, and gameOver stays
        /// set, so no further end request is accepted.
        /// </summary>
        public void Draw()
        {
            if (gameOver) return;

            gameOver = true;
            try
            {
                Coroutiner.Global.Start(WaitForBattleEnd(GameStatus.Draw));
            }
            catch (NullReferenceException e)
            {
                UnityEngine.Debug.LogWarning("Exception was found: \n" + e);
            }
        }

        /// <summary>
        /// The outcome follows the dying player's runtime type: a PlayerControls death means the
        /// enemy wins, a PlayerEnemy death means the local player wins, and any other type gives a
        /// draw. Null input or an already finished game is ignored.
        /// </summary>
        public void PlayerDie(Player player)
        {
            if (player == null || gameOver) return;

            gameOver = true;

            GameStatus outcome = GameStatus.Draw;

            if (player is PlayerControls) outcome = GameStatus.EnemyWin;
            else if (player is PlayerEnemy) outcome = GameStatus.PlayerWin;

            Coroutiner.Global.Start(WaitForBattleEnd(outcome));
        }

        /// <summary>
        /// Same outcome mapping as PlayerDie, but virtual so modes can add their own surrender
        /// handling.
        /// </summary>
        public virtual void PlayerSurrendered(Player player)
        {
            if (player == null || gameOver) return;

            gameOver = true;

            GameStatus outcome = GameStatus.Draw;

            if (player is PlayerControls) outcome = GameStatus.EnemyWin;
            else if (player is PlayerEnemy) outcome = GameStatus.PlayerWin;

            Coroutiner.Global.Start(WaitForBattleEnd(outcome));
        }

        /// <summary>
        /// Reset to false right before AbilityEvents.SwitchTurn in each turn start. SwitchTurn may
        /// set it through this public setter to request the pause.
        /// </summary>
        public bool NeedPauseBeforeSwitchTurn { get; set; }

        /// <summary>
        /// The local turn counter increases whenever a local turn ends, even on the last one. After
        /// game over it clears WhoseTurn instead of starting the next turn. Otherwise it drops any
        /// half-made selection and hands control to the other side.
        /// </summary>
        protected virtual void EndOfTurn()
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

            this.SendEvents();

            if (WhoseTurn == PlayerType.Local)
            {
                this.StartEnemyTurn();
            }
            else if (WhoseTurn == PlayerType.Enemy)
            {
                this.StartPlayerTurn();
            }
        }

        /// <summary>
        /// Before the game-over check, it pings the server when the current battle info has a chest
        /// in its reward. It then marks the battle as started (the first time only) and notifies
        /// the enemy that the turn has passed. Finally it either defers or immediately passes
        /// OnPlayerTurn to OnTurn.
        /// </summary>
        protected virtual void StartPlayerTurn()
        {
            var curBattleInfo = SingletonBehaviour<InstancesSystem>.Instance.CurrentBattleInfo;
            if (curBattleInfo != null && curBattleInfo.SearchChestInReward() != null)
                HAPClient.ClientBase<ClientProgress>.Instance.CheckServerConnection(null);

            if (gameOver) return;

            SendEvents();
            SetBattleState();
            Enemy.TurnOfTheEnemy();

            NeedPauseBeforeSwitchTurn = false;
            AbilityEvents.SwitchTurn(Player);
            if (NeedPauseBeforeSwitchTurn)
            {
                IsNowPauseBeforeSwitchTurn = true;
                Coroutiner.Global.Start(DeferredCall(CONTINUOUS_ABILITIES_PAUSE_BEFORE_TURN, () =>
                {
                    OnTurn(OnPlayerTurn);
                    IsNowPauseBeforeSwitchTurn = false;
                }));
            }
            else
            {
                OnTurn(OnPlayerTurn);
            }
        }
        /// <summary>
        /// Mirror of StartPlayerTurn for the enemy side, without the server ping. The local player
        /// is notified that the turn has passed.
        /// </summary>
        protected virtual void StartEnemyTurn()
        {
            if (gameOver) return;

            SendEvents();
            SetBattleState();
            Player.TurnOfTheEnemy();

            NeedPauseBeforeSwitchTurn = false;
            AbilityEvents.SwitchTurn(Enemy);
            if (NeedPauseBeforeSwitchTurn)
            {
                IsNowPauseBeforeSwitchTurn = true;
                Coroutiner.Global.Start(DeferredCall(CONTINUOUS_ABILITIES_PAUSE_BEFORE_TURN, () =>
                {
                    OnTurn(OnEnemyTurn);
                    IsNowPauseBeforeSwitchTurn = false;
                }));
            }
            else
            {
                OnTurn(OnEnemyTurn);
            }
        }

        /// <summary>
        /// Gives the same side another move: WhoseTurn is left unchanged, so OnBonusTurn later
        /// skips OnTurnStart and the formula reset.
        /// </summary>
        protected virtual void StartBonusTurn()
        {
            OnBonusTurnStart(whoseTurn);

            SendEvents();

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
        /// Empty in the base class, so no turn callback runs unless a subclass invokes the action,
        /// for example at once or after animations.
        /// </summary>
        protected virtual void OnTurn(Action action)
        {
        }

        /// <summary>
        /// Clears a pending first-tap selection and sends UnSelect, so the rune highlight does not
        /// carry over to the next turn.
        /// </summary>
        private void SendEvents()
        {
            if (SelectedCell != null)
            {
                field.Events.Send(global::Match3.Events.Rune.Type.UnSelect, SelectedCell, null);
                SelectedCell = null;
            }
        }

        /// <summary>
        /// OnTurnStart and the formula reset fire only when the turn really changes sides, not on a
        /// bonus turn. At the end it removes itself from OnAnimationsDone, so an animation-queue
        /// subscription triggers it only once.
        /// </summary>
        protected virtual void OnPlayerTurn()
        {
            if (gameOver) return;

            if (WhoseTurn != PlayerType.Local)
            {
                if (OnTurnStart != null)
                    OnTurnStart.Invoke(PlayerType.Local);
                Local.FormulaApi.Reset();
            }

            WhoseTurn = PlayerType.Local;

            Player.YourTurn();
            global::Match3.Game.Interface.Get<Match3.Game.Interfaces.IAnimationsQueue>().OnAnimationsDone -= OnPlayerTurn;
        }

        /// <summary>
        /// Enemy counterpart of OnPlayerTurn, with the same side-change check and
        /// self-unsubscription.
        /// </summary>
        protected virtual void OnEnemyTurn()
        {
            if (gameOver) return;

            if (WhoseTurn != PlayerType.Enemy)
            {
                if (OnTurnStart != null)
                    OnTurnStart.Invoke(PlayerType.Enemy);
                Local.FormulaApi.Reset();
            }

            WhoseTurn = PlayerType.Enemy;
            Enemy.YourTurn();
            global::Match3.Game.Interface.Get<Match3.Game.Interfaces.IAnimationsQueue>().OnAnimationsDone -= OnEnemyTurn;
        }

        /// <summary>
        /// Reuses the side's normal turn start, which skips OnTurnStart because WhoseTurn is
        /// unchanged, and then restarts the timer for the extra move.
        /// </summary>
        protected virtual void OnBonusTurn()
        {
            if (gameOver) return;

            if (WhoseTurn == PlayerType.Local)
            {
                OnPlayerTurn();
            }
            else if (WhoseTurn == PlayerType.Enemy)
            {
                OnEnemyTurn();
            }

            timer.Reset();

            global::Match3.Game.Interface.Get<Match3.Game.Interfaces.IAnimationsQueue>().OnAnimationsDone -= OnBonusTurn;
        }

        /// <summary>
        /// EndOfTurn runs first and hands the turn over. The penalty is then applied to the side
        /// that ran out of time.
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
        /// Damage is added with the victim as both source and target. The player's defence
        /// modifiers are cleared around the Add call and then restored from the clones taken before
        /// it. The last damage per side is recorded for the formula system.
        /// </summary>
        protected void DamageTimeOver(PlayerType playerType)
        {
            if (gameOver) return;

            Debug.MoveLog.Add(string.Format("{0} пропустил ход", playerType == PlayerType.Local ? "Локальный игрок" : "Противник"));
            Local.FormulaApi.LastPlayerTimeOver = GetPlayer(playerType);
            var damage = GetDamage(playerType);
            var currentPlayer = GetPlayer(playerType);
            var ModifierDefenceValue = currentPlayer.ModifierDefence.Clone;
            var ModifierDefencePersentValue = currentPlayer.ModifierDefencePersent.Clone;
            currentPlayer.ModifierDefence.Reset();
            currentPlayer.ModifierDefencePersent.Reset();
            HealthManager.Instance.Add(new HealthManager.DamageInfo(HealthManager.DamageType.AdditionalDamage, damage, playerType, playerType));
            currentPlayer.ModifierDefence.CopyFrom(ModifierDefenceValue);
            currentPlayer.ModifierDefencePersent.CopyFrom(ModifierDefencePersentValue);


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
        /// The penalty grows with consecutive misses. A first miss (counter 0) uses DamageFormula1
        /// and a second uses DamageFormula2. From the third on, the damage equals the player's
        /// current Health. For example, three timeouts in a row with no move attempt make the third
        /// one deal damage equal to all remaining health.
        /// </summary>
        protected int GetDamage(PlayerType playerType)
        {
            int counter = 0;
            if (playerType == PlayerType.Local)
            {
                counter = this.localTimeOverCounter;
            }
            else
            {
                counter = this.enemyTimeOverCounter;
            }
            FormulaSettings formula = null;
            switch (counter)
            {
                case 0:
                    formula = Settings.GameTimerSettings.Instance.DamageFormula1; break;
                case 1:
                    formula = Settings.GameTimerSettings.Instance.DamageFormula2; break;
                default:
                    return this.GetPlayer(playerType).Health;
            }

            return FormulaManager.GetFormula(formula).ValueInt;
        }

        /// <summary>
        /// Runs at every turn start but acts only once. It fires OnBattleStart, initializes ability
        /// events and sets Status to Battle, which also raises OnStatusChange.
        /// </summary>
        protected void SetBattleState()
        {
            if (!battleStarted)
            {
                battleStarted = true;
                if (OnBattleStart != null) OnBattleStart();

                abilityEvents.Initialize();

                Status = GameStatus.Battle;
            }
        }

        /// <summary>
        /// Read by WaitForBattleEnd after Status holds the final result: a win or a draw gives 1.5,
        /// and an enemy win or any other status gives 0.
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
                        return 0f;
                    default:
                        return 0f;
                }
            }
        }
        protected virtual void OnGameEnd()
        {

        }

        /// <summary>
        /// A null action ends the coroutine immediately without waiting.
        /// </summary>
        private IEnumerator DeferredCall(float delay, Action action)
        {
            if (action == null) yield break;

            yield return new Match3.WaitForSeconds(delay);
            action.Invoke();
        }

        /// <summary>
        /// Spends this frame's unscaled time from the budget and reports when it is used up. For
        /// example, 0.01 left with a 0.016 frame gives -0.006 and returns true.
        /// </summary>
        private bool RefreshBattleEndTimeLimit(float currentTime, out float nextTime)
        {
            nextTime = currentTime - Time.unscaledDeltaTime;
            return nextTime <= 0f;
        }

        /// <summary>
        /// Shares one 10-second budget, in unscaled time, across all passes. The first loop waits
        /// frame by frame until animations are done, the timer is not paused and no abilities are
        /// pending. The second loop then requires 0.5 seconds of calm. If animations or abilities
        /// resume during that time, the outer loop runs again. When the budget runs out, waiting
        /// stops and the result is forced.
        /// </summary>
        private IEnumerator WaitForBattleEnd(GameStatus newStatus)
        {
            float battleEndTimeLimit = 10f;
            bool doStop = false;
            bool isAnimationQueueIsDone = false;
            bool waitAgain = true;

            while (waitAgain)
            {
                waitAgain = false;

                do
                {
                    yield return null;

                    isAnimationQueueIsDone = global::Match3.Game.Interface.Get<Match3.Game.Interfaces.IAnimationsQueue>() == null || global::Match3.Game.Interface.Get<Match3.Game.Interfaces.IAnimationsQueue>().AnimationsDone;
                    // Because of short-circuiting, the budget drains in this loop only while
                    // animations are running and no abilities are pending. Waiting on abilities or
                    // on a paused timer does not consume it.
                    if (!isAnimationQueueIsDone && !this.isWaitForAbilities && RefreshBattleEndTimeLimit(battleEndTimeLimit, out battleEndTimeLimit))
                    {
                        Debug.LogWarningF("WaitForBattleEnd to long. Break waiting loop 1. isWaitForAbilities = {0}, !AnimationsQueue.Done = {1}, GameTimer.Paused = {2}", isWaitForAbilities, !isAnimationQueueIsDone, GameTimer != null && GameTimer.Paused);
                        doStop = true;
                        break;
                    }
                }
                while (!isAnimationQueueIsDone || GameTimer != null && GameTimer.Paused || isWaitForAbilities);

                yield return null;

                float delay = 0.5f;

                while (delay > 0f && !doStop)
                {
                    var anims = global::Match3.Game.Interface.Get<Match3.Game.Interfaces.IAnimationsQueue>();
                    if (anims != null && !anims.AnimationsDone || this.isWaitForAbilities)
                    {
                        waitAgain = true;
                        break;
                    }

                    yield return null;

                    delay -= Time.unscaledDeltaTime;

                    if (RefreshBattleEndTimeLimit(battleEndTimeLimit, out battleEndTimeLimit))
                    {
                        Debug.LogWarningF("WaitForBattleEnd to long. Break waiting loop 2. isWaitForAbilities = {0}, delay = {1}", isWaitForAbilities, delay);
                        doStop = true;
                        break;
                    }
                }
            }

            if (doStop)
            {
                Debug.LogWarningF("Force stop battle end: " + (Visual.AnimationsQueue.Instance != null ? Visual.AnimationsQueue.Instance.AnimationsDoneStatusDebug : string.Empty));
            }

            // Halt has already torn the session down, so no result or experience is applied.
            if (player == null)
                yield break;

            // Setting Status applies the life changes, and the experience multiplier then reads
            // the new status. That is why this order must be kept.
            Status = newStatus;
            player.ApplyExperience(ExperienceMultiplier);

            if (Instance == null) Debug.LogWarningF("WaitForBattleEnd: Game.Instance is NULL");

            OnGameEnd();

            Match3.Game.Interfaces.IBattleController controller = global::Match3.Game.Interface.Get<Match3.Game.Interfaces.IBattleController>();
            if (controller != null) controller.BattleEnd();
        }

        /// <summary>
        /// Метод вызывается при активации персонажем способности
        /// </summary>
        public virtual void PlayerUsesAbility(Hero abililityOwner, Hero target, Ability ability)
        {
        }
        /// <summary>
        /// Builds bot progress from hero settings not already used by the local squad. It picks up
        /// to four distinct heroes at random, without replacement. For example, with 6 unused
        /// heroes it takes 4, and with 3 it takes all 3.
        /// </summary>
        protected Local.PlayerProgress GetRandomPlayer()
        {
            var availableHeroes = new List<HeroSettings>();

            foreach (HeroSettings heroSettings in MultitonBehaviour<object, HeroSettings>.AllInstances)
            {
                bool nextHero = false;
                foreach (Hero currentHero in Player.Squad)
                {
                    if (currentHero != null)
                    {
                        if (currentHero.Info.Settings == heroSettings)
                        {
                            nextHero = true;
                            break;
                        }
                    }
                }
                if (nextHero) continue;
                availableHeroes.Add(heroSettings);
            }

            int heroesCount = Mathf.Min(4, availableHeroes.Count);
            var heroes = new Local.HeroProgress[heroesCount];
            for (int i = 0; i < heroesCount; i++)
            {
                int heroIndex = global::Match3.Random.Range(0, availableHeroes.Count);
                heroes[i] = new Local.HeroProgress(availableHeroes[heroIndex], 0, 1, new ItemProgress[0]);
                availableHeroes.RemoveAt(heroIndex);
            }

            var squadInfo = new Local.SquadProgress(heroes);
            var inventory = new Local.InventoryProgress();

            return new Local.PlayerProgress(0, 0, 0, 0, 0, 0, "Bot", squadInfo, inventory, new HashSet<HeroProgress>(), new HashSet<int>(), Settings.PlayerSettings.Instance.MaxLifes, DateTime.UtcNow, DateTime.UtcNow, 0, 0);
        }

        /// <summary>
        /// True ends the turn and false grants a bonus turn. TapOnCell already filters out invalid
        /// moves, so in the base class valid moves always end the turn. Subclasses can override
        /// this to grant extra turns.
        /// </summary>
        protected virtual bool CheckForEndOfTurn(Mechanics.MoveInfo move)
        {
            if (move == null) return false;

            switch (move.Type)
            {
                case Mechanics.MoveType.Invalid: return false;
            }

            return true;
        }

        public bool IsWaitForAbilities { get { return isWaitForAbilities; } }

        /// <summary>
        /// Logs the swap text prepared in TapOnCell together with the move result, then hands the
        /// move to the active player's ability phase.
        /// </summary>
        protected virtual void ComputeMove(Mechanics.MoveInfo move)
        {
            if (move == null) return;

            Debug.MoveLog.Add(string.Format("{0} и получил {1}", moveLog, move.Type));

            WaitForAbilities(ActivePlayer, move);
        }

        /// <summary>
        /// Stops the game timer during resolution. With abilities allowed, input is disabled and a
        /// coroutine waits for activation. Otherwise the same sequence runs at once:
        /// AfterAbilitiesActivation, then the end-of-turn or bonus-turn decision, then
        /// AfterSwitchTurnAndAfterAbilitiesActivation.
        /// </summary>
        protected void WaitForAbilities(Player player, Mechanics.MoveInfo move)
        {
            GameTimer.Stop();

            if (AllowActivateAbilities)
            {
                player.IsInputEnabled = false;

                player.StartActivateAbilities();

                Coroutiner.Global.Start(
                    WaitForAbilitiesCoroutine(player, move));
            }
            else
            {
                AfterAbilitiesActivation();

                if (CheckForEndOfTurn(move))
                {
                    EndOfTurn();
                }
                else
                {
                    StartBonusTurn();
                }

                AfterSwitchTurnAndAfterAbilitiesActivation();
            }
        }
        protected virtual void AfterAbilitiesActivation()
        {

        }
        protected virtual void AfterSwitchTurnAndAfterAbilitiesActivation()
        {

        }
        /// <summary>
        /// True while WaitForAbilitiesCoroutine polls. WaitForBattleEnd keeps waiting while it is
        /// set.
        /// </summary>
        protected bool isWaitForAbilities = false;
        /// <summary>
        /// Polls the player's AbilitiesActivated flag each frame and then runs the same hook and
        /// turn sequence as the immediate branch of WaitForAbilities.
        /// </summary>
        private IEnumerator WaitForAbilitiesCoroutine(Player player, Mechanics.MoveInfo move)
        {
            isWaitForAbilities = true;

            while (!player.AbilitiesActivated) yield return null;

            isWaitForAbilities = false;

            AfterAbilitiesActivation();

            if (CheckForEndOfTurn(move))
            {
                EndOfTurn();
            }
            else
            {
                StartBonusTurn();
            }

            AfterSwitchTurnAndAfterAbilitiesActivation();
        }

        /// <summary>
        /// Hero taps never end the turn in the base class.
        /// </summary>
        protected virtual bool CheckForEndOfTurn(MoveAbility move)
        {
            return false;
        }

        /// <summary>
        /// Ignores a move without a hero. Unlike cell moves, it skips the ability-activation phase
        /// and the move log.
        /// </summary>
        protected virtual void ComputeMove(MoveAbility move)
        {
            if (move == null || move.Hero == null) return;

            if (CheckForEndOfTurn(move))
            {
                EndOfTurn();
            }
        }

        /// <summary>
        /// Holds the first tapped cell between the two taps of a swap.
        /// </summary>
        public Cell SelectedCell { protected set; get; }
        /// <summary>
        /// Uses two taps: the first selects a movable cell, and the second attempts a swap from the
        /// selected cell to the tapped one. Any second tap resets the current side's missed-turn
        /// counter, even if the move turns out invalid. The selection is cleared afterwards without
        /// sending UnSelect.
        /// </summary>
        public void TapOnCell(Cell secondCell)
        {
            if (secondCell == null) return;

            if (SelectedCell == null)
            {
                if (secondCell.IsMovable)
                {
                    SelectedCell = secondCell;

                    field.Events.Send(global::Match3.Events.Rune.Type.Select, SelectedCell, null);
                }
            }
            else
            {
                string playerStr = string.Empty;
                if (WhoseTurn == PlayerType.Local)
                {
                    this.localTimeOverCounter = 0;
                    playerStr = "Локальный игрок";
                }
                else
                {
                    this.enemyTimeOverCounter = 0;
                    playerStr = "Противник";
                }
                this.moveLog = String.Format("{0} сдвинул ячейку {1} в ячейку {2}", playerStr, this.SelectedCell, secondCell);
                Mechanics.MoveInfo move = field.Mechanics.Move(SelectedCell, secondCell);
                if (move != null && move.Type != Mechanics.MoveType.Invalid)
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

        /// <summary>
        /// Wraps the hero in a MoveAbility so the ability overload of ComputeMove handles it.
        /// </summary>
        public void TapOnHero(Hero hero)
        {
            ComputeMove(new MoveAbility(hero));
        }

        /// <summary>
        /// Loading is the default until the first turn starts. PlayerWin, EnemyWin and Draw are
        /// final.
        /// </summary>
        public enum GameStatus
        {
            Loading,
            Battle,
            PlayerWin,
            EnemyWin,
            Draw
        }

        /// <summary>
        /// None is used for unknown players and after game over.
        /// </summary>
        public enum PlayerType
        {
            None,
            Local,
            Enemy
        }
    }

    /// <summary>
    /// Base type for move descriptions. MoveAbility is its only shown subclass.
    /// </summary>
    public abstract class Move
    {
        protected Move() { }
    }

    /// <summary>
    /// Represents tapping a hero to use its ability.
    /// </summary>
    public sealed class MoveAbility : Move
    {
        private Hero hero;
        public MoveAbility(Hero hero) { this.hero = hero; }
        public Hero Hero { get { return hero; } }
    }
}
