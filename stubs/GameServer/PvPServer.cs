/*
 * Stand-in game server: the PvP session server that ClientPvP connects to after StartFight. The
 * progress server creates a session for a player and a server bot; the client connects with its
 * auth token and the session id and gets the game's start info, then the two sides take turns
 * of the game's timer length (GameTimerSettings' duration in the configs) on the session's field
 * (Duel): the player moves or lets the time run out; on the bot's turn the bot makes its move on
 * the field after a short wait and the client plays it. A turn passes when the client reports its
 * animations over, or when its timer runs out. The game ends when a side's health is gone, with
 * the duel's reward for a victory; Surrender ends it with a defeat. An event battle's result goes
 * to the player's event progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Protocol;
using Protocol.PvP;
using GameTimerSettings = Game.Settings.GameTimerSettings;
using PlayerSettings = Game.Settings.PlayerSettings;

namespace GameServer
{
    public sealed class PvPServer : TcpServer
    {
        private const int DEFAULT_TURN_SECONDS = 15;
        private const int BOT_MOVE_MS = 500;

        private sealed class Session
        {
            public string Id;
            public string PlayerId;
            public string EnemyJson;
            public ArenaType Arena;
            public int EventId;
            public int EnemyWinstreak;
            public int Seed;
            public Connection Connection;
            public bool Started;
            public bool PlayerTurn;
            public bool Moved;
            public int Turn;
            public DateTime TurnStart;
            public GameEnd End;
            public Duel Game;
            public int PlayerTimeouts;
            public int EnemyTimeouts;
        }

        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Random random = new Random();

        protected override string Name { get { return "pvp"; } }

        /// <summary> Called by the progress server under State.Lock; returns the new session's id. </summary>
        public string CreateSession(string playerId, string enemyJson, ArenaType arena, int eventId, int enemyWinstreak, long enemyHealth)
        {
            var session = new Session
            {
                Id = State.NewId(),
                PlayerId = playerId,
                EnemyJson = enemyJson,
                Arena = arena,
                EventId = eventId,
                EnemyWinstreak = enemyWinstreak,
                Seed = State.Seed ?? random.Next()
            };
            session.Game = new Duel(session.Seed, enemyHealth);
            sessions[session.Id] = session;
            return session.Id;
        }

        protected override IEnumerable<Message> Handle(Connection connection, Message message)
        {
            if(message is DeliveryConfirmation || message is Ping && !message.NeedResponse)
                return null;

            if(message is Ping)
                return new Message[] { new Ping(State.ServerVersion ?? (message as Ping).Version) };

            if(message is SayGoodbye)
            {
                connection.Close();
                return null;
            }

            lock(State.Lock)
            {
                var auth = message as Auth;
                if(auth != null)
                {
                    AuthSession authSession;
                    State.Sessions.TryGetValue(auth.Token ?? string.Empty, out authSession);
                    connection.Session = authSession;
                    return authSession == null ? new Message[] { new AuthorizationRequired(AuthorizationRequired.ReasonType.InvalidToken) } : null;
                }

                if(connection.Session == null)
                    return new Message[] { new AuthorizationRequired(AuthorizationRequired.ReasonType.GeneralError) };

                var connect = message as ConnectToSession;
                if(connect != null)
                    return Connect(connection, connect);

                Session session = null;
                foreach(var s in sessions.Values)
                    if(s.Connection == connection)
                        session = s;
                if(session == null || session.End != null)
                    return new Message[] { new NotInGame() };

                if(message is GameScreenLoaded)
                {
                    if(!session.Started)
                    {
                        session.Started = true;
                        StartTurn(session, true);
                    }
                    return new Message[] { TurnState(session) };
                }

                var move = message as Move;
                if(move != null)
                {
                    if(!session.PlayerTurn || session.Moved)
                        return new Message[] { new WrongMove(WrongMove.ReasonType.NotYourTurn, move) };
                    if(!session.Game.Move(true, move.From, move.To))
                        return new Message[] { new WrongMove(WrongMove.ReasonType.NoCombinations, move) };
                    session.Moved = true;
                    return null;
                }

                if(message is AnimationsOver)
                    return session.Moved ? new Message[] { PassTurn(session, false) } : null;

                if(message is SynchronizeGame)
                    return new Message[] { session.Game.State(), TurnState(session) };

                if(message is Surrender)
                    return new Message[] { EndGame(session, GameEnd.StatusType.Defeat, true) };
            }

            Log.Write(Name, "no answer for " + message.GetType().Name);
            return null;
        }

        private IEnumerable<Message> Connect(Connection connection, ConnectToSession connect)
        {
            Session session;
            if(connect.SessionId == null || !sessions.TryGetValue(connect.SessionId, out session) || session.PlayerId != connection.Session.PlayerId)
                return new Message[] { new ConnectionStatus(ConnectionStatus.StatusType.InvalidSession) };

            session.Connection = connection;
            if(session.End != null)
                return new Message[] { new ConnectionStatus(session.End) };

            return new Message[] { new ConnectionStatus(new ConnectionStatus.GameStartInfo(session.Seed, false, session.EnemyJson, session.EnemyWinstreak)) };
        }

        private static int TurnSeconds
        {
            get
            {
                if(State.TurnSeconds > 0)
                    return State.TurnSeconds;
                var duration = (int)GameTimerSettings.Instance.Duration;
                return duration > 0 ? duration : DEFAULT_TURN_SECONDS;
            }
        }

        /// <summary>
        /// Starts a turn and its timer. On the bot's turn the bot moves after a short wait; a turn
        /// whose timer runs out passes with its side's time out, or, when its move was made and the
        /// client never reported its animations over, passes as after them.
        /// </summary>
        private static void StartTurn(Session session, bool playerTurn)
        {
            session.PlayerTurn = playerTurn;
            session.Moved = false;
            session.TurnStart = DateTime.UtcNow;
            var turn = ++session.Turn;

            if(!playerTurn)
                Task.Delay(BOT_MOVE_MS).ContinueWith(_ =>
                {
                    Move move;
                    lock(State.Lock)
                    {
                        if(session.End != null || session.Turn != turn)
                            return;
                        move = session.Game.BotMove();
                        if(move == null || !session.Game.Move(false, move.From, move.To))
                            return;
                        session.Moved = true;
                    }
                    Send(session, move);
                });

            Task.Delay(TurnSeconds * 1000).ContinueWith(_ =>
            {
                Message next;
                lock(State.Lock)
                {
                    if(session.End != null || session.Turn != turn)
                        return;
                    next = PassTurn(session, !session.Moved);
                }
                Send(session, next);
            });
        }

        /// <summary> Ends the turn: the game's end when a side's health is gone, else the other side's turn. </summary>
        private static Message PassTurn(Session session, bool timeIsOut)
        {
            if(timeIsOut)
                session.Game.TimeIsOut(session.PlayerTurn, session.PlayerTurn ? ++session.PlayerTimeouts : ++session.EnemyTimeouts);

            if(session.Game.IsOver)
                return EndGame(session, session.Game.PlayerHealth > 0 ? GameEnd.StatusType.Victory : GameEnd.StatusType.Defeat, false);

            StartTurn(session, !session.PlayerTurn);
            return new NextTurn(session.PlayerTurn, timeIsOut);
        }

        private static void Send(Session session, Message message)
        {
            var connection = session.Connection;
            if(connection != null && message != null)
                connection.Send(message);
        }

        private static TurnState TurnState(Session session)
        {
            var left = TurnSeconds - (float)(DateTime.UtcNow - session.TurnStart).TotalSeconds;
            return new TurnState(session.PlayerTurn, session.Moved, Math.Max(0f, left));
        }

        /// <summary>
        /// The game's end: a duel's victory brings the duel's reward (PlayerSettings' glory and
        /// gold for a PvP win) and moves the winstreak; an event battle's damage goes to the event.
        /// </summary>
        private static GameEnd EndGame(Session session, GameEnd.StatusType status, bool surrender)
        {
            session.Turn++;
            var victory = status == GameEnd.StatusType.Victory;
            var reward = new GameEnd.RewardInfo(0, 0, 0, new int[0], new int[0]);
            if(session.Arena == ArenaType.Duel)
            {
                if(victory)
                    reward = new GameEnd.RewardInfo((int)PlayerSettings.Instance.PvpWinGlory, PlayerSettings.Instance.PvpWinSoftMoney, 0, new int[0], new int[0]);
                ProgressServer.GameEnded(session.PlayerId, victory);
            }
            else
                ProgressServer.EventBattleEnded(session.PlayerId, session.EventId, session.Game.DamageToEnemy);
            session.End = new GameEnd(session.Id, status, reward, surrender);
            return session.End;
        }
    }
}
