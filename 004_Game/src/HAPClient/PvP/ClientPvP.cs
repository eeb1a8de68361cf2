/*
 * Drives the client's connection to a PvP game session. TryToConnectToSession stores the host,
 * port and session id and connects, and FirstMessages supplies a ConnectToSession request for that
 * id. Gameplay calls such as Move, Surrender and SynchronizeGame send nothing unless an online PvP
 * game exists and its end has not been received. OnStateChange watches the connection: a drop
 * during a live game starts TryToReconnectToLastSession, whose WaitingForReconnect coroutine shows
 * a waiting dialog for up to RECONNECT_TIME seconds, and a later Connected closes the dialog and
 * resynchronizes. Message handlers use InvokeForGameOnline either to run their work on the current
 * game at once or to wait frame by frame until the battle exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


using Random = UnityEngine.Random;

using HAPClient.PvP;


using System.Net.Sockets;
using UI.DialogWindows;
using HAPClient.Progress;


using Object = UnityEngine.Object;

using Match3.Field;
using Game.Battle;
using GameEvent;


namespace HAPClient.PvP
{
    /// <summary>
    /// Handlers reach this client through ClientPvP.Instance, so the fields below are shared by
    /// every handler and coroutine.
    /// </summary>
    public class ClientPvP : ClientBase<ClientPvP>
    {
        #region поля и свойства
        /// <summary>
        /// Seconds that WaitingForReconnect keeps the dialog waiting before enabling its exit
        /// button. The time is summed from Time.deltaTime, so at 60 frames per second it lasts
        /// about 1200 frames.
        /// </summary>
        private readonly float RECONNECT_TIME = 20f;
        /// <summary>
        /// Seconds that WaitAndAct waits before running the callback passed to
        /// WaitingForResponseFromServer.
        /// </summary>
        private readonly float RESPONSE_WAIT_TIME = 2f;

        //Контекст для активной сессии
        private string sessionId;

        //Флаг того, что нужно ждать подключения
        private float reconnectWaitingTime;
        /// <summary>
        /// Set by SetConnectionToSession when the server reports Connected or GameEnded, and
        /// cleared when the link drops during a live game. WaitingForReconnect polls it to end its
        /// wait.
        /// </summary>
        private bool isConnectedToSession;

        //Каждый запрос на сервер засекает время ожидания ответа. Действует на любой запрос, кроме Move
        private float responseWaitingTime;
        /// <summary>
        /// Holds the last callback given to WaitingForResponseFromServer, and each call overwrites
        /// it.
        /// </summary>
        private Action responseWaitingFailAct;


        public override Protocol.ServerType ServerType
        {
            get { return Protocol.ServerType.PvP; }
        }

        #endregion
        #region Публичные методы
        public void SetConnectionToSession()
        {
            isConnectedToSession = true;
        }
        /// <summary>
        /// Запрос о желании закрыть соединение
        /// </summary>
        public void RequestDisconnect()
        {
            StateManager.State state = StateManager.CurrentState;
            // In Battle and the two PvP loading states the request is ignored, which keeps the
            // session link open while a match loads or runs.
            if (state != StateManager.State.Battle &&
                state != StateManager.State.LoadingEventPVP &&
                state != StateManager.State.LoadingPvP)
            {
                Disconnect(warning: true, sayGoodbye: true);
            }
        }
        /// <summary>
        /// При получении сообщения о матчмейкинге - отключаемся от лобби, подключаемся к сессии
        /// </summary>
        public bool TryToConnectToSession(string host, int port, string sessionId)
        {
            //Если подключен - отключаемся от предыдущей сессии
            if (IsConnected)
            {
                // The old link is dropped before the new info is validated, so a call with bad
                // info still leaves the client disconnected.
                Disconnect(warning: false, sayGoodbye: true);
            }
            // The port must lie in 0..65535, and an empty host or session id is rejected. On
            // rejection nothing is stored, so the previous host, port and id stay available for
            // reconnects.
            if (string.IsNullOrEmpty(host) || port < 0 || port > 65535 || string.IsNullOrEmpty(sessionId))
            {
                Warning("TryToConnectToSession: Bad PVP session info. Host: {0}, port: {1}, sessionId: {2}", host, port, sessionId);
                return false;
            }
            this.host = host;
            this.port = port;
            this.sessionId = sessionId;
            // A fresh session has no earlier drop, so reaching Connected will not send
            // SynchronizeGame from OnStateChange.
            isLastSessionDisconnectExists = false;

            ConnectToSession();
            return true;
        }

        /// <summary>
        /// -1 marks that no session is stored yet, and the range checks reject it until
        /// TryToConnectToSession sets a real port.
        /// </summary>
        private int port = -1;
        private string host;
        /// <summary>
        /// Set by OnStateChange after it starts a reconnect and cleared on the next Connected.
        /// While it is true, WaitingForReconnect exits at once, so repeated attempts open no
        /// further dialogs.
        /// </summary>
        private bool isTryingToConnectNow;
        private WaitingForConnectionWindow waitingDialog;

        public bool TryToReconnectToLastSession()
        {
            // Reuses the stored host, port and id. After ClearSession the id is null, so this
            // returns false without connecting.
            if (string.IsNullOrEmpty(host) || port < 0 || port > 65535 || string.IsNullOrEmpty(sessionId))
            {
                Warning("TryToReconnectToLastSession: Bad PVP session info. Host: {0}, port: {1}, sessionId: {2}", host, port, sessionId);
                return false;
            }
            ConnectToSession();
            // StartCoroutine runs WaitingForReconnect up to its first yield right away, before
            // OnStateChange sets isTryingToConnectNow. The first attempt therefore passes the
            // coroutine's guard.
            StartCoroutine(WaitingForReconnect());
            return true;
        }
        protected override IEnumerable<Protocol.Message> FirstMessages
        {
            get
            {
                // The message is built on each enumeration, so it carries the sessionId that is
                // current at connect time.
                Protocol.PvP.ConnectToSession message = new Protocol.PvP.ConnectToSession(sessionId);
                message.NeedResponse = true;
                message.OnConfirm += (self, responses) =>
                {
                    //по какой то причине не ушел в сессию. пробуем еще раз
                    if (responses == null || responses.Length < 1)
                    {
                        TryToReconnectToLastSession();
                    }
                };
                yield return message;
            }
        }
        private void ConnectToSession()
        {
            // Copies the endpoint into the base-class Host and Port before Connect, and Host
            // becomes null when no host was stored.
            Host = (string.IsNullOrEmpty(host) ? null : "session.pvp.example");
            Port = port;
            Connect();
        }
        public void Move(Cell from, Cell to)
        {
            // This guard is shared by all the senders below: nothing is sent without an online PvP
            // game or after its GameEnd arrived, so input made after the match has ended is
            // dropped here.
            if (!(Session.Instance is GameOnlinePvP) ||
                (Session.Instance as GameOnlinePvP).IsGameEndReceived) return;
            Send(new Protocol.Message[] { new Protocol.PvP.Move(new Protocol.PvP.Move.Cell(from.X, from.Y), new Protocol.PvP.Move.Cell(to.X, to.Y)) });
        }
        public void AnimationsOver()
        {
            if (!(Session.Instance is GameOnlinePvP) ||
                (Session.Instance as GameOnlinePvP).IsGameEndReceived) return;
            Send(new Protocol.Message[] { new Protocol.PvP.AnimationsOver() });
        }
        public void Surrender()
        {
            if (!(Session.Instance is GameOnlinePvP) ||
                (Session.Instance as GameOnlinePvP).IsGameEndReceived) return;
            Send(new Protocol.Message[] { new Protocol.PvP.Surrender() });
        }
        public void GameScreenLoaded()
        {
            if (!(Session.Instance is GameOnlinePvP) ||
                (Session.Instance as GameOnlinePvP).IsGameEndReceived) return;
            Send(new Protocol.Message[] { new Protocol.PvP.GameScreenLoaded() });
        }

        public void SynchronizeGame()
        {
            if (!(Session.Instance is GameOnlinePvP) ||
                (Session.Instance as GameOnlinePvP).IsGameEndReceived)
            {
                return;
            }
            Send(new Protocol.Message[] { new Protocol.PvP.SynchronizeGame() });
        }

        /// <summary>
        /// Если в течение RESPONSE_WAIT_TIME мы ничего не получили в ответ, то вызываем переданный колбэк
        /// </summary>
        public void WaitingForResponseFromServer(Action otherwiseAct)
        {
            // The callback is stored, and WaitAndAct invokes it once RESPONSE_WAIT_TIME (2
            // seconds) has passed. A null callback starts nothing.
            if (otherwiseAct != null) StartCoroutine(WaitAndAct(RESPONSE_WAIT_TIME, responseWaitingFailAct = otherwiseAct));
        }

        /// <summary>
        /// Метод, предназначенный для того, чтобы ждать определенное состояние (STATE), и когда оно наступает, то выполнить действие (ACTION). 
        /// Если состояние не наступило (FAIL), или действие провалилось, то вызываем функцию FailMethod 
        /// </summary>
        public void TryToExecute(Func<bool> waitingCondition, Func<bool> executeCondition, Action act, bool isCloseConnectionOnFail, string onFailMessage, Action onFailAction = null)
        {
            // Runs CheckAndAct as a coroutine, so the caller returns at once and the outcome
            // arrives on later frames.
            StartCoroutine(CheckAndAct(waitingCondition, executeCondition, act, isCloseConnectionOnFail, onFailMessage, onFailAction));
        }

        public bool IsNeedNowWaitForApplyBattleMessages
        {
            get
            {
                // State is used as a bit set here: the mask test holds only when every bit of the
                // current state lies inside this set, so for example Battle passes.
                const StateManager.State waitingForStates = StateManager.State.None | StateManager.State.LoadingEventPVP | StateManager.State.LoadingPvP | StateManager.State.Battle;
                // Keeps waiting while a state switch runs, or while no session exists yet in one
                // of these states. Once both stop, CheckAndAct moves on to
                // IsCanNowToApplyBattleMessages.
                return StateManager.IsSwitching || (Session.Instance == null && (StateManager.CurrentState & waitingForStates) == StateManager.CurrentState);
            }
        }
        public bool IsCanNowToApplyBattleMessages
        {
            // Messages are applied only in Battle and only when the session is an online PvP game.
            get { return StateManager.CurrentState == StateManager.State.Battle && Session.Instance is GameOnlinePvP; }
        }

        /// <summary>
        /// invoke action if game online.
        /// Wait game if need.
        /// return true if invoked right now.
        /// </summary>
        public bool InvokeForGameOnline(Action<GameOnlinePvP> invokeAction, string invokerName, Action onFailAction = null)
        {
            // Fast path: when a game already exists, the action runs synchronously and true is
            // returned.
            GameOnlinePvP gameOnlinePvP = Session.Instance as GameOnlinePvP;
            if (gameOnlinePvP != null)
            {
                invokeAction(gameOnlinePvP);
                return true;
            }

            // Otherwise the method waits until loading ends, then runs the action if Battle with
            // an online game was reached. On failure the connection is closed, the message is
            // logged and onFailAction runs.
            TryToExecute(
                () => IsNeedNowWaitForApplyBattleMessages,
                () => IsCanNowToApplyBattleMessages,
                () =>
                {
                    GameOnlinePvP newGameOnlinePvP = Session.Instance as GameOnlinePvP;
                    if (newGameOnlinePvP != null)
                    {
                        invokeAction(newGameOnlinePvP);
                    }
                    else
                    {
                        Log("Error: game is not online pvp");
                        if (onFailAction != null) onFailAction();
                    }
                },
                true,
                string.Format("[{1}]: Session.Instance is null! Current state is {0}", StateManager.CurrentState, invokerName),
                onFailAction
            );
            // False only means the action was deferred and may still fail, and callers learn of a
            // failure through onFailAction.
            return false;
        }
        #endregion
        #region Переопределенные методы

        protected override void ReceivedEngineeringWorks()
        {
        }

        protected override void OnStateChange(ClientBase.StateType previous, ClientBase.StateType current)
        {
            base.OnStateChange(previous, current);

            // Computed once before the branches. A state change counts as happening during a game
            // only while an online PvP game exists whose end has not been received.
            bool isGameNotOnline = !(Session.Instance is GameOnlinePvP) || (Session.Instance as GameOnlinePvP).IsGameEndReceived;
            if (current == StateType.Connected)
            {
                // Reaching Connected ends any reconnect attempt and closes the waiting dialog, so
                // WaitingForReconnect later finds the dialog null and leaves it alone.
                isTryingToConnectNow = false;

                if (waitingDialog != null)
                {
                    waitingDialog.Close();
                    waitingDialog = null;
                }

                // Only after a drop in a live game is a full resync requested, so that the game
                // catches up on the gap.
                if (isLastSessionDisconnectExists)
                {
                    SynchronizeGame();
                }
            }
            else if (!isGameNotOnline)
            {

                // Only a change from an active or pending connection to Notconnected counts as a
                // drop, and other changes do nothing here.
                if (
                    (previous == StateType.Disconnecting)
                    || (previous == StateType.Connected)
                    || (previous == StateType.Connecting))
                {
                    if (current == StateType.Notconnected)
                    {
                        isConnectedToSession = false;
                        isLastSessionDisconnectExists = true;

                        if (TryToReconnectToLastSession())
                        {
                            SynchronizeGame();
                            // Set after TryToReconnectToLastSession has returned, so the
                            // WaitingForReconnect it started already passed its guard, while later
                            // attempts are stopped by it.
                            isTryingToConnectNow = true;
                        }
                    }
                }
            }

            // Independent of the branches above: on Connected, an app state with any bit outside
            // this set makes the client drop the link again.
            const StateManager.State pvpStates = StateManager.State.None | StateManager.State.Hub | StateManager.State.LoadingPvP | StateManager.State.Battle | StateManager.State.LoadingEventPVP;
            if (current == ClientBase.StateType.Connected && (StateManager.CurrentState & pvpStates) != StateManager.CurrentState)
            {
                Warning("Disconnect because current state not available for pvp messages. current state = {0}", StateManager.CurrentState);
                Disconnect(true, true);
            }
        }

        public void ClearSession()
        {
            // A null id makes both connect methods reject the stored info.
            sessionId = null;
        }

        /// <inheritdoc />
        protected override void OnApplicationPause(bool pause)
        {
            base.OnApplicationPause(pause);
            //отправлять Синхронизацию при невыходе из игры слишком частно - никто так не делает и отваливается по таймауту
            //так что теперь если игра не идет, у нас синхронизация в случае активности приложения
            if (!pause)
            {
                // Runs only on resume: a live battle is resynchronized, and otherwise an open link
                // is pinged and a response is required.
                if (IsGameOnlineInProgress)
                {
                    SynchronizeGame();
                }
                else if (IsConnected)
                {
                    Ping().NeedResponse = true;
                }
            }
        }
        #endregion
        #region Внутренние вычисляемые параметры
        private bool IsGameOnlineInProgress
        {
            get
            {
                var session = Session.Instance;
                return session is GameOnlinePvP && session.Status == Session.GameStatus.Battle && !session.IsOver;
            }
        }
        #endregion
        #region Внутренние методы
        /// <summary>
        /// Set when the link drops during a live game and cleared by a new TryToConnectToSession.
        /// On the next Connected it makes OnStateChange send SynchronizeGame.
        /// </summary>
        private bool isLastSessionDisconnectExists;
        /// <summary>
        /// Ожидание переподключения к серверу.
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitingForReconnect()
        {
            // Leaves at once if another reconnect is in progress or if there is no unfinished
            // online game.
            if (isTryingToConnectNow
                || !(Session.Instance is GameOnlinePvP)
                || (Session.Instance as GameOnlinePvP).IsGameEndReceived)
            {

                yield break;
            }
            // Waits frame by frame for Battle, so a drop during loading shows the dialog only once
            // the battle is up.
            while (StateManager.CurrentState != StateManager.State.Battle)
            {
                yield return null;
            }
            Log("Show waiting dialog.");
            // A ConnectionStatus handled before Battle may already have set the flag, and then no
            // dialog is needed.
            if (isConnectedToSession)
            {
                Log("isConnectedToSession == true. skip waiting screen");
                yield break;
            }
            else
            {
                waitingDialog = Instantiate(UI.WindowPrefabs.Instance.waitingForConnectionWindow);
                // Confirm is the player's way out: the match is ended through HaltGameOnline
                // instead of waiting longer.
                waitingDialog.Confirm += () =>
                {
                    HaltGameOnline();
                    waitingDialog = null;
                };
            }
            reconnectWaitingTime = 0;
            isConnectedToSession = false;

            // Stops as soon as SetConnectionToSession runs, and otherwise after 20 seconds have
            // accumulated.
            while (!isConnectedToSession && reconnectWaitingTime < RECONNECT_TIME)
            {
                reconnectWaitingTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // OnStateChange may already have closed and cleared the dialog on Connected.
            if (waitingDialog != null)
            {
                if (isConnectedToSession)
                {
                    Log("isConnectedToSession == true");
                    waitingDialog.Close();
                    waitingDialog = null;
                }
                else
                {
                    Log("isConnectedToSession == false");
                    // On timeout the dialog stays open and only its exit button is enabled, which
                    // leaves the choice to the player.
                    waitingDialog.SetEnabledExitButton(true);
                }
            }
        }

        public void HaltGameOnline()
        {
            // The outcome comes later, when CheckServer receives the reachability result.
            ClientProgress.Instance.CheckServerConnection(CheckServer);
        }

        private void CheckServer(bool accessible)
        {
            // With no online game nothing happens. Otherwise a reachable server ends the match as
            // a draw, and an unreachable one calls PlayerDie for the local player.
            GameOnlinePvP game = Session.Instance as GameOnlinePvP;
            if (game != null)
            {
                if (accessible)
                {
                    game.Draw();
                }
                else
                {
                    game.PlayerDie(game.Player);
                }
            }
        }

        private IEnumerator WaitAndAct(float waitTime, Action act)
        {
            if (act == null)
            {
                yield break;
            }
            yield return new WaitForSeconds(waitTime);

            act();
        }

        private IEnumerator CheckAndAct(Func<bool> waitingCondition, Func<bool> executeCondition, Action act, bool isCloseConnectionOnFail,
            string onFailMessage,
            Action onFailAction = null)
        {
            // Polls at the end of each frame until the wait condition turns false.
            while (waitingCondition())
            {
                yield return new WaitForEndOfFrame();
            }
            if (executeCondition())
            {
                act();
                yield break;
            }
            // On failure the order is: disconnect with warning and goodbye, then log, then run the
            // fail callback.
            if (isCloseConnectionOnFail) Disconnect(true, true);
            Warning(onFailMessage);
            if (onFailAction != null) onFailAction();
        }
        #endregion
    }
}
