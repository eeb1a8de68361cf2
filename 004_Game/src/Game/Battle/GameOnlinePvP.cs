/*
 * Client side of an online PvP match. Server messages arrive through the public methods: start,
 * full state sync, turn changes, enemy moves and game end. Most of them run as coroutines that
 * first wait for field animations, pending abilities and the turn-switch pause to finish.
 * Synchronize and SynchronizeTurnState are queued and run one at a time by UpdateRoutinesQueue.
 * NextTurnReceived, EnemyMoveReceived and GameEnd start their coroutines directly. The turn timer
 * pings the server halfway through a turn and keeps pinging after it expires. Once the game end
 * has been handled, further sync, turn and move messages are ignored.
 */
namespace Game.Battle
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

    using Game.Common;

	using HAPClient.PvP;

	using Local;

	using Match3.Game;
	using Match3.Game.Interfaces;
	using Match3.Field;
	using Match3.Runes;
    using Protocol.PvP;
	using UnityEngine;
	using Debug = Match3.Debug;
	using Rune = Match3.Runes.Rune;

    public class GameOnlinePvP : GameOnline
    {
        /// <summary>
        /// Set by GameEnd as soon as the end message arrives, before its visuals and result are
        /// processed.
        /// </summary>
        public bool IsGameEndReceived { get { return isGameEndReceived; } }
        /// <summary>
        /// Static across sessions; OnGameEnd reports it to analytics and then resets it to false.
        /// </summary>
        public static bool IsBattleWithBot { get; set; }
        public static DateTime StartFightTime { get; set; }
        /// <summary>
        /// Compares the seconds elapsed since StartFightTime with START_THRESHOLD_TIME. With the
        /// threshold of 0, this is true once the current UTC time reaches StartFightTime.
        /// </summary>
        public static bool IsStartTresholdTimePassed
        {
            get
            {
                return (DateTime.UtcNow).Subtract(StartFightTime).TotalSeconds >= START_THRESHOLD_TIME;
            }
        }

        /// <summary>
        /// Null until CreateEnemy has run.
        /// </summary>
        public override PlayerEnemy Enemy
		{
			get
			{
				return tempEnemy;
			}
		}

        /// <summary>
        /// Stays -1 until an OnStartPvP overload records the field seed.
        /// </summary>
        public int GameNumber { get { return gameNumber; } }

        private const float PAUSE_BEFORE_FIRST_SUPDATE = 0f;
        private const float START_THRESHOLD_TIME = 0f;

        private bool pvpStarted = false;
        private GameState lastServerState = null;
        private bool isPingSendInThisTurn = false;
        private StateBattle battleState = null;
        private bool isGameEndReceived = false;
        private int gameNumber = -1;
        /// <summary>
        /// Pending synchronize and turn-state routines. The argument 2 is only the starting
        /// capacity.
        /// </summary>
        private Queue<IEnumerator> routinesQueue = new Queue<IEnumerator>(2);
        private PlayerOnline tempEnemy = null;
        /// <summary>
        /// Up to four most recent field seeds taken from Synchronize, used to drop states that
        /// repeat.
        /// </summary>
        private LinkedList<int> fieldSeedsHistory = new LinkedList<int>();
        private bool isGameEndDone = false;
        /// <summary>
        /// Written as soon as a turn message arrives, before its coroutine waits. A waiting
        /// coroutine that finds a different value knows a newer message came in and stops.
        /// </summary>
        private bool lastReceivedTurnIsMine = false;

        /// <summary>
        /// Clears the local player's per-battle reward info. StateManager.Current must be a
        /// StateBattle, because battleState starts the queue coroutine below.
        /// </summary>
        public GameOnlinePvP(bool useBot = false) : base(useBot)
        {
	        Player.Info.SetEmptyLevelUpInfo();
	        Player.Info.SetEmptyHeroesExperienceStats();
	        Player.Info.TakeReward(null);
            isGameEndDone = false;
            pvpStarted = false;
            isGameEndReceived = false;
            tempEnemy = null;
            battleState = StateManager.Current as StateBattle;

            Debug.MoveLog.Clear();
            Debug.MoveLog.Add("Началась игра.");

            // OnTick drives the mid-turn ping; it is unsubscribed when the game end is handled.
            timer.Tick += OnTick;

            battleState.StartCoroutine(UpdateRoutinesQueue());
        }
		
        public override void Halt()
        {
            base.Halt();
        }

        /// <summary>
        /// Only the first start call, of either overload, takes effect. The seed goes into
        /// Field.Random before the field is generated from it.
        /// </summary>
        public void OnStartPvP(int seedNumber, bool allowOnlyMatch3)
        {
            if (pvpStarted)
            {
                return;
            }

            gameNumber = seedNumber;

            Field.Random.Seed = seedNumber;
            Field.Generate(allowOnlyMatch3);

            StringBuilder error = new StringBuilder();
            if (error.Length > 0)
            {
                Debug.LogError(error.ToString());
            }
            else
            {
                string message = "Start " + Field;
                Debug.Log(message);
                Debug.MoveLog.Add(message);
            }

            pvpStarted = true;
            isGameEndReceived = false;
        }

        /// <summary>
        /// Same as the seed overload, but the field is rebuilt from the server's full field state,
        /// and gameNumber takes that state's seed.
        /// </summary>
        public void OnStartPvP(GameState.FieldState fieldState)
        {
            if (pvpStarted)
            {
                return;
            }

            gameNumber = fieldState.RandomSeed;
            Field.Generate(fieldState);

            StringBuilder error = new StringBuilder();
            if (error.Length > 0)
            {
                Debug.LogError(error.ToString());
            }
            else
            {
                string message = "Start " + Field;
                Debug.Log(message);
                Debug.MoveLog.Add(message);
            }

            pvpStarted = true;
            isGameEndReceived = false;
        }

        /// <summary>
        /// Only the first call creates the enemy. It shares this session's manaAdditionRandom, and
        /// SetBattleState runs only after the enemy exists.
        /// </summary>
        public void CreateEnemy(PlayerProgress enemyProgress)
        {
            if (tempEnemy != null)
            {
                return;
            }
            tempEnemy = new PlayerOnline(enemyProgress);
			tempEnemy.ManaAdditionRandom = manaAdditionRandom;
            SetBattleState();
        }

        /// <summary>
        /// Ignored once the game end has been handled.
        /// </summary>
        public void Synchronize(GameState state)
        {
            if (isGameEndDone)
            {
                return;
            }

            if (fieldSeedsHistory.Contains(state.Field.RandomSeed))
            {
                // Plug for bug with old field synchronize. Can be briefly get two same synchronize but they start in other turn. It break PvP.
                return;
            }

            // The history stays at four entries. For example, with seeds A, B, C, D stored, adding
            // E drops A, so a later state with seed A is accepted again.
            fieldSeedsHistory.AddLast(state.Field.RandomSeed);
            if (fieldSeedsHistory.Count > 4)
            {
                fieldSeedsHistory.RemoveFirst();
            }

            // The state is applied later, after earlier queued routines and the visual wait.
            routinesQueue.Enqueue(SynchronizeRoutine(state));
        }

        protected override void AfterSwitchTurnAndAfterAbilitiesActivation()
        {
            base.AfterSwitchTurnAndAfterAbilitiesActivation();

            // After each turn switch, once visuals settle, the server is told animations are over,
            // unless the game is over or the end message has come in.
            battleState.StartCoroutine(AnimationOverAfterEffectsDelay());
        }

        private IEnumerator AnimationOverAfterEffectsDelay()
        {
            yield return battleState.StartCoroutine(WaitAllVisual());
            if (!IsOver && !isGameEndReceived)
            {
                ClientPvP.Instance.AnimationsOver();
            }
        }

        public void SynchronizeTurnState(bool isYourTurn, float serverTimer, bool alreadyMoved)
        {
            lastReceivedTurnIsMine = isYourTurn;
            routinesQueue.Enqueue(SyncTurnState(isYourTurn, serverTimer, alreadyMoved));
        }

        private IEnumerator SyncTurnState(bool isYourTurn, float serverTimer, bool alreadyMoved)
        {
            // Taken before waiting, so the time spent on visuals can be added to the server's
            // timer value.
            float time = Time.unscaledTime;
            yield return battleState.StartCoroutine(WaitAllVisual());

            Debug.Log("SyncTurnState to yourTurn = " + isYourTurn + " serverTimer = " + serverTimer + " alreadyMoved = " + alreadyMoved);
            Debug.Log("lastReceived = " + lastReceivedTurnIsMine);

            if (isYourTurn != lastReceivedTurnIsMine)
            {
                yield break; //already new msg received
            }

            if (isYourTurn)
            {
                if (WhoseTurn != Session.PlayerType.Local)
                {
                    StartPlayerTurn();
                }
                // Input stays off if the server says the local player has already moved this turn.
                Player.IsInputEnabled = !alreadyMoved;
            }
            else
            {
                if (WhoseTurn != Session.PlayerType.Enemy)
                {
                    StartEnemyTurn();
                }
            }

            // Example: the server reports 10 s, and waiting took 0.5 s, so the timer becomes 10.5,
            // clamped to the range 0 to Duration. Reaching Duration ends the turn, tells the
            // server animations are over, and disables input on the local turn.
            serverTimer = Mathf.Clamp(serverTimer + (Time.unscaledTime - time), 0, GameTimer.Duration);
            GameTimer.Time = serverTimer;
            if (serverTimer >= GameTimer.Duration)
            {
                EndOfTurn();
                ClientPvP.Instance.AnimationsOver();
                if (isYourTurn)
                {
                    DisablePlayerInput();
                }
            }
        }

        /// <summary>
        /// Runs one queued routine to completion before the next one starts, polling each frame
        /// while the queue is empty. The loop stops when this is no longer the current session or
        /// the game is over; any items left in the queue are not run.
        /// </summary>
        private IEnumerator UpdateRoutinesQueue()
        {
            while (Session.Instance == this && !IsOver)
            {
                if (routinesQueue.Count <= 0)
                {
                    yield return null;
                    continue;
                }
                yield return battleState.StartCoroutine(routinesQueue.Dequeue());
            }
        }

        /// <summary>
        /// Waits one frame, then while the pre-switch pause lasts, then until the animations queue
        /// (if present) is done and no abilities are pending, then one more frame.
        /// </summary>
        private IEnumerator WaitAllVisual()
        {
            yield return null;

            while (IsNowPauseBeforeSwitchTurn)
            {
                yield return null;
            }

            IAnimationsQueue animationsQueue = global::Match3.Game.Interface.Get<IAnimationsQueue>();
            while ((animationsQueue != null && !animationsQueue.AnimationsDone) || isWaitForAbilities)
            {
                yield return null;
            }
            yield return null;
        }

        private IEnumerator SynchronizeRoutine(GameState state)
        {
            // Input stays off for the whole sync. At the end it is turned back on only if the
            // timer is not over and the local player is active.
            Player.IsInputEnabled = false;

            #region Wait visual

            yield return battleState.StartCoroutine(WaitAllVisual());

            IAnimationsQueue animationsQueue = global::Match3.Game.Interface.Get<IAnimationsQueue>();

            #endregion

            #region Field speed

            // A temporary field of the same size is built from the server state, only to compare
            // with it. On a seed or cell mismatch, time scale becomes 5 and ability activation is
            // blocked; both are restored at the end of this routine.
            var serverField = new global::Match3.Field.Field(Field.Width, Field.Height, false);
            serverField.Generate(state.Field);
            if (serverField.Random.Seed != Field.Random.Seed || serverField.IsDifferent(Field))
            {
                // if we desynced and try to sync we should catchup
                const float desyncSpeed = 5;
                Time.timeScale = desyncSpeed;
                AllowActivateAbilities = false; // for prevent move with different ablities
            }

            #endregion

            // Consumed and cleared by SynchronizeInternal.
            lastServerState = state;
            // True means something was corrected, so the visuals are forced to match the data and
            // the routine waits for them to finish.
            if (animationsQueue != null && SynchronizeInternal())
            {
                animationsQueue.ForceSynchronizeVisual();
                while (!animationsQueue.AnimationsDone)
                {
                    yield return null;
                }
            }

            // With the turn time used up, the server is told animations are over (unless the end
            // message has arrived), and the game waits for the server if it is not over.
            if (GameTimer.TimeIsOver)
            {
                if (!isGameEndReceived)
                {
                    ClientPvP.Instance.AnimationsOver();

                }
                if (!IsOver)
                {
                    WaitServer(true);
                }
            }
            else if (ActivePlayer == Player)
            {
                Player.IsInputEnabled = true;
            }

            AllowActivateAbilities = true;
            Time.timeScale = 1;
        }

        /// <summary>
        /// Reconciles the field, local player and enemy with lastServerState, and returns true if
        /// any of them differed. Each section appends its mismatch text to one log. The difference
        /// mark adds a newline only after a section that wrote something. The final trailing
        /// character is trimmed before the log is written as an error.
        /// </summary>
        private bool SynchronizeInternal()
        {
            bool error = false;

            if (lastServerState == null)
            {
                return error;
            }

            StringBuilder log = new StringBuilder();
            int difference = 0;

            // error is still false here, so SynchronizeField always runs.
            error = error || SynchronizeField(lastServerState.Field, log);
            #region difference
            if (log.Length > difference)
            {
                log.Append("\n");
                difference = log.Length;
            }
            #endregion
            // When both players have the same name, the labels "LocalPlayer" and "RemotePlayer"
            // are passed so the log can tell them apart; otherwise the label is null.
            bool isSameUser = Player != null && Enemy != null && Player.Info.Name == Enemy.Info.Name;
            if (Player != null)
            {
                // Synchronize is called before "||", so it runs even when an error was already
                // found.
                error = Player.Synchronize(lastServerState.Player, isSameUser ? "LocalPlayer" : null, log) || error;
            }
            #region difference
            if (log.Length > difference)
            {
                log.Append("\n");
                difference = log.Length;
            }
            #endregion
            if (Enemy != null)
            {
                error = Enemy.Synchronize(lastServerState.Enemy, isSameUser ? "RemotePlayer" : null , log) || error;
            }
            #region difference
            if (log.Length > difference)
            {
                log.Append("\n");
                difference = log.Length;
            }
            #endregion

            if (log.Length > 0)
            {
                log.Remove(log.Length - 1, 1);
                string message = log.ToString();
                Debug.LogError(message);
                Debug.MoveLog.Add(message);
            }

            // Cleared so the same server state is never applied twice.
            lastServerState = null;

            return error;
        }

        /// <summary>
        /// Returns true if the seed or any cell differed. Player and Enemy must be non-null, since
        /// their mana receiving is blocked while corrections are made and released afterward.
        /// </summary>
        private bool SynchronizeField(GameState.FieldState fieldState, StringBuilder log)
        {
            bool error = false;

            if (fieldState == null || Field == null)
            {
                return error;
            }

            Player.BlockManaReceiving = true;
            Enemy.BlockManaReceiving = true;

            var serverField = new global::Match3.Field.Field(Field.Width, Field.Height, false);
            serverField.Generate(fieldState);

            if (serverField.Random.Seed != Field.Random.Seed)
            {
                error = true;
                log.Append("Field.Random.Seed are different: client = ");
                log.Append(Field.Random.Seed);
                log.Append("; server = ");
                log.Append(serverField.Random.Seed);
                log.Append("\n");
                // The client's seed is replaced with the server's.
                Field.Random.Seed = serverField.Random.Seed;
            }

            if (serverField.IsDifferent(Field))
            {
                error = true;
                log.Append("Field are different\n");
                log.Append("Server ");
                log.Append(serverField.Difference(Field));
                log.Append("\nClient ");
                log.Append(Field.Difference(serverField));

                List<Cell> cellsToDestroy = new List<Cell>();

                // Each cell, bottom to top and left to right, falls into one case. Client empty:
                // spawn the server rune, if any. Server empty: queue for destruction. Different
                // rune type: respawn or destroy. Different class: convert or destroy. Same bomb
                // with a different radius, or same line with a different axis: convert. Anything
                // else is left as is.
                foreach (int y in Field.FromBottomToTop)
                {
                    foreach (int x in Field.FromLeftToRight)
                    {
                        Cell cell = Field.GetCell(x, y);
                        Cell serverCell = serverField.GetCell(x, y);

                        // This cell has to be empty
                        if (cell.IsEmpty)
                        {
                            // If server cell has rune
                            if (!serverCell.IsEmpty)
                            {
                                Rune newRune = GetNewRuneFromServerCell(serverCell);

                                if (newRune != null)
                                {
                                    Field.SpawnRune(newRune, cell, true);
                                }
                            }
                            continue;
                        }

                        // This cell has to be empty
                        if (serverCell.IsEmpty)
                        {
                            cellsToDestroy.Add(cell);
                            continue;
                        }

                        // If runes are differents
                        if (!cell.Rune.GetType().Equals(serverCell.Rune.GetType()))
                        {
                            Rune newRune = GetNewRuneFromServerCell(serverCell);
                            if (newRune != null)
                            {
                                Field.SpawnRune(newRune, cell, true);
                            }
                            else
                            {
                                cellsToDestroy.Add(cell);
                            }
                            continue;
                        }

                        // If runes colors are differents
                        if (cell.Class != serverCell.Class)
                        {
                            Rune newRune = GetNewRuneFromServerCell(serverCell);
                            if (newRune != null)
                            {
                                Field.Convert(cell, (c) => { return newRune; });
                            }
                            else
                            {
                                cellsToDestroy.Add(cell);
                            }
                            continue;
                        }

                        // If it is bonus, then radius and axis are different
                        if (cell.RuneIs<RuneBonusBomb>())
                        {
                            // Reached only when type and class already match, so only bomb radius
                            // and line axis remain to compare.
                            if (cell.RuneAs<RuneBonusBomb>().Radius != serverCell.RuneAs<RuneBonusBomb>().Radius)
                            {
                                Field.Convert(cell, c => GetNewRuneFromServerCell(serverCell));
                            }
                            continue;
                        }
                        if (cell.RuneIs<RuneBonusLine>())
                        {
                            if (cell.RuneAs<RuneBonusLine>().Axis != serverCell.RuneAs<RuneBonusLine>().Axis)
                            {
                                Field.Convert(cell, c => GetNewRuneFromServerCell(serverCell));
                            }
                            continue;
                        }
                    }
                }

                // All destructions are done in one call after the scan, not while the scan is
                // running.
                if (cellsToDestroy.Count > 0)
                {
                    Field.Destroy(cellsToDestroy);
                }
            }

            Player.BlockManaReceiving = false;
            Enemy.BlockManaReceiving = false;
            return error;
        }

        /// <summary>
        /// Builds a new client rune copying the server cell: colored of its class, wild, bomb with
        /// its radius and class, line with its axis and class, or super clean-up. Any other kind
        /// returns null, which callers treat as destroy, or as no spawn for an empty cell.
        /// </summary>
        private Rune GetNewRuneFromServerCell(Cell serverCell)
        {
            if (serverCell.IsEmpty) { return null; }

            if (serverCell.IsSimple) { return new RuneColored(serverCell.Class, Field); }
            if (serverCell.IsWild) { return new RuneWild(Field); }
            if (serverCell.IsBonus)
            {
                if (serverCell.RuneIs<RuneBonusBomb>()) { return new RuneBonusBomb(serverCell.RuneAs<RuneBonusBomb>().Radius, serverCell.Class, Field); }
                if (serverCell.RuneIs<RuneBonusLine>()) { return new RuneBonusLine(serverCell.RuneAs<RuneBonusLine>().Axis, serverCell.Class, Field); }
            }
            else if (serverCell.IsSuper && serverCell.RuneIs<RuneSuperCleanUp>()) { return new RuneSuperCleanUp(Field); }
            return null;
        }

        /// <summary>
        /// Ignored after the game end is handled. The turn flag is recorded at once, and the
        /// coroutine runs outside the routines queue.
        /// </summary>
        public void NextTurnReceived(bool nextTurnIsMine, bool timerInterrupted)
        {
            if (isGameEndDone)
            {
                return;
            }

            lastReceivedTurnIsMine = nextTurnIsMine;
            battleState.StartCoroutine(NextTurnReceivedCoroutine(nextTurnIsMine, timerInterrupted));
        }

        public IEnumerator NextTurnReceivedCoroutine(bool nextTurnIsMine, bool timerInterrupted)
        {
            // Waits frame by frame, warning each time, until CreateEnemy has run.
            while (Enemy == null)
            {
                Debug.LogWarning("Enemy is null on NextTurnReceived");
                yield return null;
            }
            yield return battleState.StartCoroutine(WaitAllVisual());

            Debug.Log("PvP: next turn received: selfTurn = " + nextTurnIsMine);

            if (nextTurnIsMine != lastReceivedTurnIsMine)
            {
                yield break;
            }

            // The local turn starts only if it is currently the enemy's turn or nobody's. When the
            // server reports an interrupted timer, DamageTimeOver is called for the side whose
            // turn just ended.
            if (nextTurnIsMine && (WhoseTurn == Session.PlayerType.Enemy || WhoseTurn == Session.PlayerType.None))
            {
                StartPlayerTurn();
                if (timerInterrupted)
                {
                    DamageTimeOver(Session.PlayerType.Enemy);
                }
                yield break;
            }

            if (!nextTurnIsMine)
            {
                // Starts the enemy turn only if it is not already running, then applies the
                // time-over call to the local side when the timer was interrupted.
                if (whoseTurn != Session.PlayerType.Enemy)
                {
                    StartEnemyTurn();
                }
                if (timerInterrupted)
                {
                    DamageTimeOver(Session.PlayerType.Local);
                }
            }
        }

        /// <summary>
        /// Ignored after the game end is handled. It is logged and dropped if the match has not
        /// started.
        /// </summary>
        public void EnemyMoveReceived(int fromX, int fromY, int toX, int toY)
        {
            if (isGameEndDone)
            {
                return;
            }

            if (!pvpStarted)
            {
                Debug.LogErrorF("PvP: Enemy moved from ({0}, {1}) to ({2}, {3}) - pvpStarted == false", fromX, fromY, toX, toY);
                return;
            }

            battleState.StartCoroutine(EnemyMoveReceivedCoroutine(fromX, fromY, toX, toY));
        }

	    private IEnumerator EnemyMoveReceivedCoroutine(int fromX, int fromY, int toX, int toY)
	    {
            yield return battleState.StartCoroutine(WaitAllVisual());

            yield return null;

		    Cell cellTapped = Field.GetCell(fromX, fromY);
		    Cell cellMoved = Field.GetCell(toX, toY);

		    Debug.LogF("PvP: Enemy moved from {0} to {1}.", cellTapped, cellMoved);

		    // A leftover selection is tapped once through the enemy and cleared. The move is then
		    // replayed as two enemy taps: the origin cell, then the target cell.
		    if (SelectedCell != null)
		    {
			    tempEnemy.TapOnCell(SelectedCell);
			    SelectedCell = null;
		    }

		    tempEnemy.TapOnCell(cellTapped);
		    tempEnemy.TapOnCell(cellMoved);
        }

        /// <summary>
        /// Does not call the base version. When the game is over, it clears the turn owner.
        /// Otherwise it unselects any selected cell, and stops the timer only while animations are
        /// still running.
        /// </summary>
        protected override void EndOfTurn()
        {
            if (gameOver)
            {
                whoseTurn = Session.PlayerType.None;
                return;
            }

            if (SelectedCell != null)
            {
                Field.Events.Send(global::Match3.Events.Rune.Type.UnSelect, SelectedCell);
                SelectedCell = null;
            }

            if (!global::Match3.Game.Interface.Get<IAnimationsQueue>().AnimationsDone)
            {
                timer.Stop();
            }
        }

	    /// <summary>
	    /// Turn actions are dropped once the game is over.
	    /// </summary>
	    protected override void OnTurn(Action action)
	    {
		    if (action == null ||
		        gameOver)
		    {
			    return;
		    }
		    action.Invoke();
	    }

	    protected override void OnPlayerTurn()
        {
            base.OnPlayerTurn();

            isPingSendInThisTurn = false;
            // When the local timer expires, input is disabled and a wait for the server's response
            // is registered with a ping as its callback. The connection check then starts.
            timer.Start(
                    () =>
                    {
                        DisablePlayerInput();

                        ClientPvP.Instance.WaitingForResponseFromServer(
                                () =>
                                {
                                    PingServer();
                                });
                        if (battleState != null)
                        {
                            battleState.StartCoroutine(CheckConnectionAfterTimerEnd());
                        }
                    });
        }

        protected override void OnEnemyTurn()
        {
            base.OnEnemyTurn();

            isPingSendInThisTurn = false;
            // When the enemy timer expires, a server wait is registered whose callback asks for a
            // full game sync. The connection check then starts.
            timer.Start(
                    () =>
                    {
                        ClientPvP.Instance.WaitingForResponseFromServer(
                                () =>
                                {
                                    ClientPvP.Instance.SynchronizeGame();
                                });
                        if (battleState != null)
                        {
                            battleState.StartCoroutine(CheckConnectionAfterTimerEnd());
                        }
                    });
        }

        /// <summary>
        /// No pings after the end message; each ping asks the server for a response.
        /// </summary>
        private void PingServer()
        {
            if (!isGameEndReceived)
            {
                ClientPvP.Instance.Ping().NeedResponse = true;
            }
        }

        /// <summary>
        /// Waits 1 s, then pings every 5 s while the timer stays over and the game has not ended.
        /// It also stops if battleState becomes null.
        /// </summary>
        private IEnumerator CheckConnectionAfterTimerEnd()
        {
            Debug.LogWarningF("Start CheckConnectionAfterTimerEnd");
            float delay = 1f;
            if (battleState != null)
            {
                yield return battleState.StartCoroutine(new WaitForUnscaledSeconds(delay));
            }
            while (!IsOver && !isGameEndReceived && timer != null && timer.TimeIsOver)
            {
                Debug.LogWarningF("Send check ping to server...");
                PingServer();
                delay = 5f;
                if (battleState == null)
                {
                    break;
                }
                yield return battleState.StartCoroutine(new WaitForUnscaledSeconds(delay));
            }
        }

        /// <summary>
        /// Pings once per turn at half the timer. For example, in a 30 s turn it pings at 15 s. The
        /// flag is reset when each player or enemy turn starts.
        /// </summary>
        private void OnTick(float time, float normalizedTime)
        {
            if (!isPingSendInThisTurn && normalizedTime >= 0.5f)
            {
                PingServer();
                isPingSendInThisTurn = true;
            }
        }

        private void DisablePlayerInput()
        {
            // The selection is cleared only during the battle status; input is disabled
            // regardless.
            if (SelectedCell != null && Status == Session.GameStatus.Battle)
            {
                Field.Events.Send(global::Match3.Events.Rune.Type.UnSelect, SelectedCell);
                SelectedCell = null;
            }

            if (Player != null) { Player.IsInputEnabled = false; }
        }

        /// <summary>
        /// Skips null moves, and skips everything when no animations queue exists. Only moves made
        /// on the local turn are sent to the server after being computed.
        /// </summary>
        protected override void ComputeMove(global::Match3.Mechanics.Mechanics.MoveInfo move)
        {
            IAnimationsQueue animationsQueue = global::Match3.Game.Interface.Get<IAnimationsQueue>();

            if (move == null ||
                animationsQueue == null)
            {
                return;
            }

            base.ComputeMove(move);

            if (WhoseTurn == Session.PlayerType.Local)
            {
                ClientPvP.Instance.Move(move.From, move.To);
            }
        }

        public void DisableMovesAndAbilities()
        {
            global::Match3.Game.Interface.Get<IControls>().Enabled = false;
        }

        /// <summary>
        /// The end flag is set at once, which stops pings and further AnimationsOver calls. The
        /// result is applied after the visuals finish.
        /// </summary>
        public void GameEnd(
                bool isServerError,
                bool isLocalPlayerWin,
                IEnumerable<Reward> rewards,
                bool isSurrend)
        {
            isGameEndReceived = true;
            Debug.LogF(
                    "GameEnd received: isServerError {0} isLocalPlayerWin {1} isSurrend {2}",
                    isServerError,
                    isLocalPlayerWin,
                    isSurrend);
            battleState.StartCoroutine(GameEndAfterSyncVisual(isServerError, isLocalPlayerWin, rewards, isSurrend));
        }

        private bool IsAllPlayersHasHealth()
        {
            return Player != null && Enemy != null && Player.Health > 0 && Enemy.Health > 0;
        }

        /// <summary>
        /// Waits two frames, then for visuals. Unless someone surrendered, it switches to the other
        /// side's turn while both players are alive. It then waits up to 3 s of ITime deltaTime for
        /// a health to reach zero, leaving early once one does. Next, on server error it declares a
        /// draw; otherwise it applies rewards and names the loser by surrender or death. It
        /// unsubscribes the tick handler in all cases.
        /// </summary>
        private IEnumerator GameEndAfterSyncVisual(
                bool isServerError,
                bool isLocalPlayerWin,
                IEnumerable<Reward> rewards,
                bool isSurrend)
        {
            yield return null;
            yield return null;

            yield return battleState.StartCoroutine(WaitAllVisual());
            if (!isSurrend)
            {
                yield return null;
                if (IsAllPlayersHasHealth())
                {
                    if (WhoseTurn == Session.PlayerType.Enemy)
                    {
                        StartPlayerTurn();
                    }
                    else
                    {
                        StartEnemyTurn();
                    }
                }
                yield return null;
                float timeout = 3;
                ITime time = global::Match3.Game.Interface.Get<ITime>();
                while (IsAllPlayersHasHealth())
                {
                    timeout -= time.deltaTime;
                    Debug.Log("Wait health timeout = " + timeout);
                    if (timeout < 0)
                    {
                        break;
                    }
                    yield return null;
                    if (!IsAllPlayersHasHealth())
                    {
                        Debug.Log("Health is zero. Break waiting delay.");
                        break;
                    }
                }
                yield return null;
            }

            Debug.Log("Before end game");

            if (!IsOver)
            {
                if (isServerError)
                {
                    Debug.Log("Play draw because server error");
                    Draw();
                    // From here on, sync, turn and move messages are ignored.
                    isGameEndDone = true;
                    if (timer != null)
                    {
                        timer.Tick -= OnTick;
                    }
                    yield break;
                }

                Debug.Log("Do end game. Player = " + Player + " Enemy = " + Enemy);

                foreach (Reward reward in rewards)
                {
                    // Rewards are taken before the death or surrender result is applied.
                    PlayerProgress.Instance.TakeReward(reward);
                }

                if (isLocalPlayerWin)
                {
                    if (isSurrend)
                    {
                        PlayerSurrendered(Enemy);
                    }
                    else
                    {
                        PlayerDie(Enemy);
                    }
                }
                else
                {
                    if (isSurrend)
                    {
                        PlayerSurrendered(Player);
                    }
                    else
                    {
                        PlayerDie(Player);
                    }
                }
                isGameEndDone = true;
            }

            if (timer != null)
            {
                timer.Tick -= OnTick;
            }
        }

        /// <summary>
        /// A win adds to both the win and PvP counts, a loss only to the PvP count, and a draw to
        /// neither. GameOnlineEvent sessions skip these counters and analytics. Progress is saved
        /// in every case. Analytics reports anything other than EnemyWin, draws included, as a win.
        /// </summary>
        protected override void OnGameEnd()
        {
            base.OnGameEnd();

            switch (Status)
            {
                case Session.GameStatus.PlayerWin:
                    if (!(this is GameOnlineEvent))
                    {
                        PlayerProgress.Instance.WinCount++;
                        PlayerProgress.Instance.PvpCount++;
                    }
                    break;
                case Session.GameStatus.EnemyWin:
                    if (!(this is GameOnlineEvent))
                    {
                        PlayerProgress.Instance.PvpCount++;
                    }
                    break;
            }

            PlayerProgress.Instance.Save();

            if (!(this is GameOnlineEvent))
            {
                GameAnalyticsTracker.EndBattleArena(Status != Session.GameStatus.EnemyWin, IsBattleWithBot);
            }
            IsBattleWithBot = false;
        }

        /// <summary>
        /// Full experience for a win or draw, 0.6 for a loss, none for any other status.
        /// </summary>
        protected override float ExperienceMultiplier
        {
            get
            {
                switch (Status)
                {
                    case Session.GameStatus.PlayerWin:
                    case Session.GameStatus.Draw:
                        {
                            return 1f;
                        }
                    case Session.GameStatus.EnemyWin:
                        {
                            return 0.6f;
                        }
                    default:
                        {
                            return 0f;
                        }
                }
            }
        }
    }
}
