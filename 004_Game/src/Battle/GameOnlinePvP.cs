/*
 * Runs the client side of a server-driven PvP match-3 battle. Server messages arrive through
 * OnStartPvP, CreateEnemy, the Synchronize overloads, NextTurnReceived, EnemyMoveReceived, YouWin
 * and YouLose. The local field and both players are reconciled against the server's copy, and
 * enemy swaps are replayed as taps by a PlayerOnline. Local moves and ability uses raise a sync
 * counter, and local moves are sent as envelopes before the base game computes them. Steps that
 * wait for animations, a delay or pending abilities run as coroutines on Coroutiner.Global. A
 * stored server state is applied once and then cleared, and result packets are held until
 * CheckWinLosePackets can end the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Local;
using Match3;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Game.Utils;
using Match3.Mechanics.Common;
using Match3.Mechanics.Field;
using Match3.Mechanics.Runes;
using Match3.Mechanics.Mechanics.Mechanics;
using Net.Envelopes.Server;
using Elsarex.Net.Protocol;

namespace Battle
{
    /// <summary> Игра PvP с сервером. </summary>
    public sealed class GameOnlinePvP : GameOnline
    {
        #region Constants
        /// <summary>
        /// Wait in unscaled seconds before the first update request made by OnStartPvP; even at
        /// zero, the request still goes through SendUpdateWithDelay and its pvpStarted check.
        /// </summary>
        const float PAUSE_BEFORE_FIRST_SUPDATE = 0.0f;
        #endregion

        #region Fields
        /// <summary> Начался ли PvP? </summary>
        bool pvpStarted;

        /// <summary>
        /// Handle of the pending SendUpdateWithDelay coroutine; OnStartPvP aborts it before
        /// starting another, and the coroutine sets it back to null once finished.
        /// </summary>
        IEnumerator updateDelayCoroutine;

        /// <summary> Список весов геройских рун, присланных с сервера. </summary>
        List<RuneWeight> serverWeights;

        /// <summary> Игровое состояние, присланное с сервера. </summary>
        GameState lastServerState;

        /// <summary>
        /// Result packets are kept until CheckWinLosePackets applies them; when both are set, only
        /// the win packet is acted on.
        /// </summary>
        CYouWin youWinPacket;
        CYouLose youLosePacket;
        /// <summary>
        /// Match id given to OnStartPvP, which also uses it as the field's random seed; it is -1
        /// before that call.
        /// </summary>
        int gameNumber=-1;
        #endregion

        #region Public interface
        public GameOnlinePvP(bool useBot) : base(useBot) 
        {
            // Per-match reset before the server start arrives: level-up info is set empty,
            // TakeReward gets null, the last server field, started flag and enemy are cleared, and
            // the move log is emptied and given its first entry.
            Player.Info.SetEmptyLevelUpInfo();
            Player.Info.TakeReward(null);
            LastServerField = null;
            pvpStarted = false;
            tempEnemy = null;
            Match3.Debug.MoveLog.Clear();
            Match3.Debug.MoveLog.Add("Началась игра.");
        }

        /// <summary> Последнее состояние поля, присланное с сервера. </summary>
        public GameField   LastServerField { get; private set; }

        /// <summary>
        /// Set only by CreateEnemy and returned by Enemy, so Enemy stays null until a non-null
        /// CStartPvP arrives.
        /// </summary>
        PlayerOnline tempEnemy;
        public override PlayerEnemy Enemy { get { return tempEnemy; } }

        public int GameNumber
        {
            get { return gameNumber; }
        }
        public override void Halt()
        {
            base.Halt();
        }

        public override void YouWin(CYouWin packet)
        {
            // Kept in the field so that later CheckWinLosePackets calls, including the one after
            // ability activation, still see it while the game is not over.
            youWinPacket = packet;
            CheckWinLosePackets();
        }

        public override void YouLose(CYouLose packet)
        {
            // A loss packet is acted on only while no win packet is stored.
            youLosePacket = packet;
            CheckWinLosePackets();
        }
        


        /// <summary>
        /// Метод вызывается при успешном начале pvp на стороне сервера.
        /// </summary>
        /// <param name="fieldFromServer">Начальное поле.</param>
        /// <param name="weights">Взвешенный список рун (приходит с сервера)</param>
        /// <param name="gameNumber">ID партии</param>
        public void OnStartPvP(GameField fieldFromServer, List<Elsarex.Net.Protocol.RuneWeight> weights, int gameNumber)
        {
            this.gameNumber=gameNumber;

            // Seeding from the match id before Generate makes the local random sequence depend
            // only on that id; SynchronizeField then logs the seed and adopts the server's if the
            // server field carries a different one.
            Field.Random.Seed = gameNumber;
            // The assignment inside the call also keeps the weights in serverWeights.
            Field.SetChances(serverWeights = weights);
            Field.Generate();
            var log = new StringBuilder();
            // The locally generated field is patched cell by cell to match the server's start
            // field, and any mismatch text goes into log.
            SynchronizeField(fieldFromServer, log);
            LastServerField = fieldFromServer;
            // A non-empty log means the generated field differed from the server's and is reported
            // as an error; otherwise the start field is logged and added to the move log.
            if (log.Length > 0)
                Match3.Debug.LogError(log.ToString());
            else
            {
                var msg = "Start " + Field.ToString();
                Match3.Debug.Log(msg);
                Match3.Debug.MoveLog.Add(msg);
            }
            pvpStarted = true;
            // Aborting a still-pending delayed request keeps at most one queued when OnStartPvP
            // runs again.
            if (updateDelayCoroutine != null)
            {
                Coroutiner.Global.Abort(updateDelayCoroutine);
                updateDelayCoroutine = null;
            }
            updateDelayCoroutine = SendUpdateWithDelay(PAUSE_BEFORE_FIRST_SUPDATE);
            Coroutiner.Global.Start(updateDelayCoroutine);
            // Runs alongside the delayed request and reports the game as loaded once the animation
            // queue exists and has finished.
            Coroutiner.Global.Start(SendGameLoaded());
        }

        /// <summary>
        /// Создать объект противника (после сервера).
        /// </summary>
        public void CreateEnemy(CStartPvP enemyInfo)
        {
            // Only the first non-null start packet builds the enemy; later calls are ignored, and
            // a null packet leaves the enemy null.
            if (tempEnemy != null)
                return;
            
            if (enemyInfo == null)
            {
                tempEnemy = null;
                return;
            }

            // The array has one slot per received hero, and each hero lands at its
            // positionInSquad, so positions must lie in 0..Count-1 or the indexing throws; members
            // without heroData leave a null slot.
            var squad = new HeroProgress[enemyInfo.enemyHeroes.Count];
            foreach (var member in enemyInfo.enemyHeroes)
                squad[member.positionInSquad] = member.heroData != null ? Manager.DeserializeHero(member.heroData) : null;
            var squadProgress = new SquadProgress(squad);
            tempEnemy=new PlayerOnline(new PlayerProgress(0, enemyInfo.enemyGrade, enemyInfo.enemyRank, 0, 0, 
                enemyInfo.enemyName, squadProgress, null, null, Base.PlayerSettings.Instance.MaxLifes,
                DateTime.UtcNow, enemyInfo.enemyWinstrick));
            // The enemy shares the game's manaAdditionRandom.
            tempEnemy.ManaAdditionRandom = manaAdditionRandom;
            // Enemy returns tempEnemy, so this sets the id on the player just built.
            Enemy.Id = enemyInfo.enemyId;
            SetBattleState();
        }
        #endregion
        /// <summary>
        /// Requests updates only if the match is still started after the wait, because OnStopPvP
        /// may have cleared pvpStarted in the meantime; the handle is cleared either way.
        /// </summary>
        IEnumerator SendUpdateWithDelay(float seconds)
        {
            yield return new WaitForUnscaledSeconds(seconds);
            if (pvpStarted)
                RequestNewUpdates();
            updateDelayCoroutine = null;
        }

        #region Ability synchronization
        /// <summary>
        /// Raised by ComputeMove for local moves and by PlayerUsesAbility; it is lowered only
        /// through DecrementSyncCounter.
        /// </summary>
        int syncCount;

        public void IncrementSyncCounter() { syncCount++;  }
        public void DecrementSyncCounter() { syncCount--; }
        #endregion

        #region Field and runes synchronization
        public void Synchronize(CGameState state)
        {
            // Input goes off at once, before the coroutine's first step, so the player cannot act
            // while the server state is applied.
            DisablePlayerInput();
            Coroutiner.Global.Start(SynchronizeRoutine(state));
        }

        /// <summary>
        /// Only stores the state. The next SynchronizeInternal, run after ability activation,
        /// applies it, unless SynchronizeRoutine replaces it first.
        /// </summary>
        public void Synchronize(GameState state)
        {
            lastServerState = state;
        }

        protected override void AfterAbilitiesActivation()
        {
            base.AfterAbilitiesActivation();
            // If a server state is stored, this tells the server the animations are over and
            // applies that state before the result packets are checked.
            SynchronizeInternal(true);
            CheckWinLosePackets();
            if(!IsOver)
            {
                // If the game is still running while either side has less than 1 health, the end
                // message is polled for until it arrives.
                if(Player.Health<1||Enemy.Health<1)
                {
                    Coroutiner.Global.Start(WaitForEndMessage());
                }
            }
        }

        /// <summary>
        /// Sends an S-Update request once per second until the game is over.
        /// </summary>
        IEnumerator WaitForEndMessage()
        {
            while (!IsOver)
            {
                SUpdateEnvelope.SendSUpdateIfNeeded();
                yield return new WaitForSeconds(1.0f);
            }
        }

        public void CheckWinLosePackets()
        {
            // Returns early once IsOver is set; otherwise a stored packet is applied on every
            // call.
            if (IsOver) return;
            if (youWinPacket != null)
            {
                // isSurrend selects surrender over death. Either way the enemy is the side that
                // loses, and the server wait is lifted.
                if (youWinPacket.isSurrend)
                    PlayerSurrendered(Enemy);
                else
                    PlayerDie(Enemy);
                WaitServer(false);
            }
            else if (youLosePacket != null)
            {
                // Mirrors the win case, with the local player as the loser.
                if (youLosePacket.isSurrend)
                    PlayerSurrendered(Player);
                else
                    PlayerDie(Player);
                WaitServer(false);
            }
        }

        IEnumerator SynchronizeRoutine(CGameState state)
        {
            if (Network.DebugMode)
                Match3.Debug.LogWarning("Synchronize game state with server...");

            // The packet's state replaces any stored one and is applied at once, without sending
            // animations-over.
            lastServerState = state.gameState;
            SynchronizeInternal(false);

            if (state.yourTurn)
                StartPlayerTurn();
            else
                StartEnemyTurn();

            // Example: with Duration 30 and timerMs 12500, Time becomes 30 - 12.5 = 17.5; a
            // negative timerMs is treated as 0 and gives Time = Duration.
            long timerTime = state.timerMs;
            timerTime = timerTime >= 0 ? timerTime : 0;
            GameTimer.Time = GameTimer.Duration - (float)timerTime / 1000;
            // With no time left, the turn ends immediately, and on the player's own turn input is
            // switched off again after StartPlayerTurn.
            if (timerTime <= 0)
            {
                EndOfTurn();
                if (state.yourTurn)
                    DisablePlayerInput();
            }

            // Visuals are forced to the new state, then the routine waits for the animations to
            // finish, switching input off each frame.
            if (Match3.Game.Interface.Get<IAnimationsQueue>() != null)
                Match3.Game.Interface.Get<IAnimationsQueue>().ForceSynchronizeVisual();

            while (Match3.Game.Interface.Get<IAnimationsQueue>()!=null && !Match3.Game.Interface.Get<IAnimationsQueue>().AnimationsDone)
            {
                yield return null;
                Player.IsInputEnabled = false;
            }
            // If time ran out meanwhile, the server is told the animations are over, and the game
            // waits for it unless the game is over; otherwise input comes back only when the local
            // player is active.
            if (GameTimer.TimeIsOver)
            {
                new SAnimationsOverEnvelope().Send();
                if (!IsOver)
                    WaitServer(true);
            }
            else if (ActivePlayer == Player)
                Player.IsInputEnabled = true;
        }

        void SynchronizeInternal(bool sendAnimationsOver)
        {
            // Without a stored state nothing happens, not even the animations-over message.
            if (lastServerState == null)
                return;

            if(sendAnimationsOver)
            {
                new SAnimationsOverEnvelope().Send();
                if (!IsOver)
                    WaitServer(true);
            }

            var log = new StringBuilder();
            // len marks where the last section ended. A newline is appended only after a section
            // that added text, so sections are separated without blank lines.
            var len = 0;
            SynchronizeField(lastServerState.fieldState, log);
            if (log.Length > len) { log.Append("\n"); len = log.Length; }

            bool sameNames = Player != null && Enemy != null && Player.Info.Name == Enemy.Info.Name;

            if (Player != null)
                Player.Synchronize(lastServerState.playerState, sameNames ? "LocalPlayer" : null, log);
            if(log.Length > len) { log.Append("\n"); len = log.Length; }
            if (Enemy != null)
                Enemy.Synchronize(lastServerState.enemyState, sameNames ? "RemotePlayer" : null, log);
            if(log.Length > len) { log.Append("\n"); len = log.Length; }
            if (log.Length > 0)
            {
                // Drops the trailing newline left by the last section before logging.
                log.Remove(log.Length - 1, 1);
                string logString = log.ToString();
                Match3.Debug.LogError(logString);
                Match3.Debug.MoveLog.Add(logString);
            }
            // Cleared so that each server state is applied only once.
            lastServerState = null;
        }

        void SynchronizeField(GameField fieldState, StringBuilder log)
        {
            // Nothing is compared when either the server field or the local field is missing.
            if (fieldState == null || Field == null)
                return;

            // A separate field of the local size is built from the server data, so the two can be
            // compared cell by cell.
            var serverField = new Match3.Mechanics.Field.Field(Field.Width, Field.Height, false);
            serverField.Generate(fieldState);

            // A seed mismatch is logged, and the local seed takes the server's value, so later
            // random results follow the server's seed.
            if (serverField.Random.Seed != Field.Random.Seed)
            {
                log.Append("Field.Random.Seed are different: client = ");
                log.Append(Field.Random.Seed);
                log.Append("; server = ");
                log.Append(serverField.Random.Seed);
                log.Append("\n");
                Field.Random.Seed = serverField.Random.Seed;
            }
            // Cells are walked only when the fields differ; the Difference text from each side is
            // logged first.
            if (serverField.IsDifferent(Field))
            {
                log.Append("Field are different\n");

                
                
                log.Append("Server ");
                log.Append(serverField.Difference(Field));
                log.Append("\nClient ");
                log.Append(Field.Difference(serverField));

                List<Cell> toDestroy = new List<Cell>();
                // Walks rows bottom to top and columns left to right, comparing each local cell
                // with the server cell at the same position and patching it.
                foreach (int row in Field.FromBottomToTop)
                    foreach (int col in Field.FromLeftToRight)
                    {
                        var cell = Field.GetCell(col, row);
                        var serverCell = serverField.GetCell(col, row);
                        // Local cell empty, server cell filled: a matching rune is spawned, and if
                        // none can be built the cell stays empty.
                        if (cell.IsEmpty)
                        {
                            if (!serverCell.IsEmpty)
                            {
                                var newRune = GetNewRuneFromServerCell(serverCell);
                                if (newRune != null)
                                    Field.SpawnRune(newRune, cell, true);   
                            }
                            continue;
                        }
                        // Local cell filled, server cell empty: the cell is queued for
                        // destruction.
                        if (serverCell.IsEmpty)
                        {
                            toDestroy.Add(cell);
                            continue;
                        }
                        // A rune of a different type is replaced by a new rune, or is destroyed if
                        // the server rune cannot be rebuilt.
                        if (!cell.Rune.GetType().Equals(serverCell.Rune.GetType()))
                        {
                            var newRune = GetNewRuneFromServerCell(serverCell);
                            if (newRune != null)
                                Field.SpawnRune(newRune, cell, true);
                            else
                                toDestroy.Add(cell);
                            continue;
                        }
                        // A rune of the same type but a different class is converted in place
                        // instead of respawned, with the same destroy fallback.
                        if (cell.Class != serverCell.Class)
                        {
                            var newRune = GetNewRuneFromServerCell(serverCell);
                            if (newRune != null)
                                Field.Convert(cell, c => newRune);
                            else
                                toDestroy.Add(cell);
                            continue;
                        }
                        // Runes of the same type and class can still differ: bombs with another
                        // Radius and lines with another Axis are converted to the server's
                        // version, and other runes are left alone.
                        if (cell.RuneIs<RuneBonusBomb>())
                        {
                            if (cell.RuneAs<RuneBonusBomb>().Radius != serverCell.RuneAs<RuneBonusBomb>().Radius)
                                Field.Convert(cell, c => GetNewRuneFromServerCell(serverCell));
                        }
                        else if (cell.RuneIs<RuneBonusLine>())
                        {
                            if (cell.RuneAs<RuneBonusLine>().Axis != serverCell.RuneAs<RuneBonusLine>().Axis)
                                Field.Convert(cell, c => GetNewRuneFromServerCell(serverCell));
                        }
                    }
                // Destruction happens in one batch after the walk, not while cells are still being
                // compared.
                if (toDestroy.Count > 0)
                    Field.Destroy(toDestroy);                
            }
        }

        /// <summary>
        /// Builds a fresh rune bound to the local Field from the server cell's kind, class, and
        /// bomb radius or line axis. It returns null for an empty cell, for bonus runes other than
        /// bomb or line, for super runes other than RuneSuperCleanUp, and for anything else;
        /// callers then skip or destroy the cell.
        /// </summary>
        Rune GetNewRuneFromServerCell(Cell serverCell)
        {
            if (serverCell.IsEmpty)
                return null;
            if (serverCell.IsSimple)
                return new RuneColored(serverCell.Class, Field);
            if (serverCell.IsWild)
                return new RuneWild(Field);
            if (serverCell.IsBonus)
            {
                if (serverCell.RuneIs<RuneBonusBomb>())
                    return new RuneBonusBomb(serverCell.RuneAs<RuneBonusBomb>().Radius, serverCell.Class, Field);
                if (serverCell.RuneIs<RuneBonusLine>())
                    return new RuneBonusLine(serverCell.RuneAs<RuneBonusLine>().Axis, serverCell.Class, Field);
            }
            else if (serverCell.IsSuper && serverCell.RuneIs<RuneSuperCleanUp>())
            {
                return new RuneSuperCleanUp(Field);
            }
            return null;
        }


        
        #endregion

        #region Multistroke moves
        /// <summary>
        /// Метод вызывается сообщением S-Update, присланным с сервера.
        /// Цель этого метода - восстановление игрового состояния (up to last turn), присланного с сервера.
        /// </summary>
        public void NextTurnReceived(bool nextTurnIsMine, bool timerInterrupted)
        {
            // Runs as a coroutine because the turn change may have to wait for the enemy and for
            // pending abilities.
            Coroutiner.Global.Start(NextTurnReceivedCoroutine(nextTurnIsMine, timerInterrupted));
        }

        /// <summary>
        /// Waits until the animation queue exists and has finished, then reports the game as loaded
        /// and waits for the server unless the game is over.
        /// </summary>
        public IEnumerator SendGameLoaded()
        {
            while (Match3.Game.Interface.Get<IAnimationsQueue>() == null || !Match3.Game.Interface.Get<IAnimationsQueue>().AnimationsDone)
                yield return null;
            new SGameLoadedEnvelope().Send();
            if (!IsOver)
                WaitServer(true);
        }

        public IEnumerator NextTurnReceivedCoroutine(bool nextTurnIsMine, bool timerInterrupted)
        {
            // Holds the turn change, with a warning every frame, until an enemy has been created.
            while (Enemy == null)
            {
                Match3.Debug.LogWarning("Enemy is null on NextTurnReceived");
                yield return null;
            }
            // Then waits until abilities still being resolved are done.
            while (isWaitForAbilities)
                yield return null;
            // The server wait is lifted and the next update is requested before the turn switches.
            WaitServer(false);
            RequestNewUpdates();

            Match3.Debug.Log("PvP: next turn received: selfTurn = " + nextTurnIsMine);

            // Example: when the next turn is the player's and the enemy or nobody holds the turn,
            // the player's turn starts; when the player already holds it, a bonus turn is given. A
            // timer interruption damages the side whose turn just ended.
            if (nextTurnIsMine && (WhoseTurn == PlayerType.Enemy || WhoseTurn == PlayerType.None))
            {
                StartPlayerTurn();
                if (timerInterrupted)
                    DamageTimeOver(PlayerType.Enemy);
            }
            else if (nextTurnIsMine)
                StartBonusTurn();
            else
            {
                // The enemy side follows the same rule: a bonus turn if the enemy already holds
                // the turn, otherwise the enemy's turn begins.
                if (whoseTurn == PlayerType.Enemy)
                    StartBonusTurn();
                else
                    StartEnemyTurn();
                if (timerInterrupted)
                    DamageTimeOver(PlayerType.Local);
            }
        }

        public void RequestNewUpdates()
        {
            // No requests are sent after the game is over.
            if (gameOver)
                return;
            SUpdateEnvelope.SendSUpdateIfNeeded();
        }

        public void OnStopPvP()
        {
            Match3.Debug.Log("PvP: stopped");
            // Clearing the flag makes a pending delayed request and any later enemy moves do
            // nothing; the local runes are removed, and the server field is forgotten.
            pvpStarted = false;
            DropField();
            LastServerField = null;
        }

        public void EnemyMoveReceived(int cellX, int cellY, MoveDirection direction)
        {
            if (!pvpStarted)
                return;
            // The target cell is the source moved one step, with Y growing upward: (3,4) UP gives
            // (3,5), and (3,4) LEFT gives (2,4).
            int _cellX = cellX, _cellY = cellY;

            switch (direction)
            {
                case MoveDirection.UP: _cellY++; break;
                case MoveDirection.DOWN: _cellY--; break;
                case MoveDirection.LEFT: _cellX--; break;
                case MoveDirection.RIGHT: _cellX++; break;
            }
            Match3.Debug.Log("PvP: Enemy moved: " + direction + " to X: " + _cellX + " to Y: " + _cellY);

            var cellFrom = Field.GetCell(cellX, cellY);
            var cellTo = Field.GetCell(_cellX, _cellY);
            // A leftover selection is tapped through the enemy and cleared before the two taps
            // that replay the swap from source to target.
            if (SelectedCell != null)
            {
                tempEnemy.TapOnCell(SelectedCell);
                SelectedCell = null;
            }
            tempEnemy.TapOnCell(cellFrom);
            tempEnemy.TapOnCell(cellTo);
        }
        #endregion

        #region Turns
        protected override void EndOfTurn()
        {
            // After the game ends, no one holds the turn and nothing else runs.
            if (gameOver)
            {
                whoseTurn = PlayerType.None;
                return;
            }

            // Any selection is dropped through an UnSelect event, and the timer is stopped while
            // animations are still playing.
            if (SelectedCell != null)
            {
                Field.Events.Send(Match3.Mechanics.Events.Rune.Type.UnSelect, SelectedCell);
                SelectedCell = null;
            }
            if (!Match3.Game.Interface.Get<IAnimationsQueue>().AnimationsDone)
            {
                timer.Stop();
            }
        }

        protected override void OnTurn(Action action)
        {
            // Turn actions are skipped when none is given or once the game is over.
            if (action == null || gameOver)
                return;
            action();
        }
        protected override void OnPlayerTurn()
        {
            base.OnPlayerTurn();
            // The player's timer gets DisablePlayerInput as its callback; the enemy's timer gets
            // none.
            timer.Start(DisablePlayerInput);
        }
        protected override void OnEnemyTurn()
        {
            base.OnEnemyTurn();
            timer.Start(null);
        }

        void DisablePlayerInput()
        {
            // The UnSelect event is sent only during battle, but input is switched off regardless.
            if (SelectedCell != null && Status==GameStatus.Battle)
            {
                Field.Events.Send(Match3.Mechanics.Events.Rune.Type.UnSelect, SelectedCell);
                SelectedCell = null;
            }
            if(Player != null)
                Player.IsInputEnabled = false;
        }
        
        #endregion

        #region Internal implementation

        void DropField()
        {
            // Clears the runes of the field on Game.Instance.
            Game.Instance.Field.DestroyRunes();
        }

        protected override void ComputeMove(MoveInfo move)
        {
            var animationsQueue = Match3.Game.Interface.Get<IAnimationsQueue>();
            // Without a move or an animation queue, the move is not computed at all.
            if (move == null || animationsQueue == null)
                return;

            // Only local moves go to the server, as a start cell plus a direction, and they are
            // counted before the base game computes them.
            if (WhoseTurn == PlayerType.Local)
            {
                IncrementSyncCounter();
                new SMoveEnvelope(move.From.X, move.From.Y, GetDirection(move)).Send();
            }
            base.ComputeMove(move);
        }

        MoveDirection GetDirection(MoveInfo move)
        {
            // X is checked before Y, so identical cells give DOWN; the mapping is the inverse of
            // the one EnemyMoveReceived applies.
            if (move.To.X > move.From.X) return MoveDirection.RIGHT;
            if (move.To.X < move.From.X) return MoveDirection.LEFT;
            if (move.To.Y > move.From.Y) return MoveDirection.UP;
            return MoveDirection.DOWN;
        }

        public override void PlayerUsesAbility(Hero abililityOwner, Hero target, Ability ability)
        {
            // Counts the use and writes it to the move log, adding the target hero and its owner
            // when there is a target.
            IncrementSyncCounter();
            if(target == null)
                Match3.Debug.MoveLog.Add(string.Format("Игрок {0} использовал абилку героя {1}", abililityOwner.Owner, abililityOwner));
            else 
                Match3.Debug.MoveLog.Add(string.Format("Игрок {0} использовал абилку героя {1} на героя {2} игрока {3}", abililityOwner.Owner, abililityOwner, target, target.Owner));
        }

        public void DisableMovesAndAbilities()
        {
            // Turns off the whole controls interface, not only the player's input flag.
            Match3.Game.Interface.Get<IControls>().Enabled = false;
        }

        protected override void OnGameEnd()
        {
            base.OnGameEnd();
            switch(Status)
            {
                case GameStatus.PlayerWin:
                // A draw counts as a win. Each counted win also raises MaxWinStreak when the new
                // streak exceeds it.
                case GameStatus.Draw:
                    PlayerProgress.Instance.WinCount++;
                    // Example: a WinstrickLength of 5 and a MaxWinStreak of 5 give a streak of 6
                    // and a maximum of 6; with a maximum of 8, the maximum stays 8.
                    PlayerProgress.Instance.MaxWinStreak=Math.Max(PlayerProgress.Instance.MaxWinStreak, ++PlayerProgress.Instance.WinstrickLength);
                    PlayerProgress.Instance.PvpCount++;
                    break;
                // A loss only adds to the match count and leaves the streak unchanged here; other
                // statuses change nothing.
                case GameStatus.EnemyWin:
                    PlayerProgress.Instance.PvpCount++;
                    break;
            }
        }
        #endregion
    }
}
