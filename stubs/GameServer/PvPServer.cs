/*
 * Stand-in game server: the PvP session server that ClientPvP connects to after StartFight. The
 * progress server creates a session for a player and a server bot; the client connects with its
 * auth token and the session id and gets the game's start info, then the two sides take turns
 * of the game's timer length (GameTimerSettings' duration in the configs): the player moves or
 * lets the time run out, and on the bot's turn the bot lets its time run out. Surrender ends the
 * game with a defeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Protocol;
using Protocol.PvP;

namespace GameServer
{
    public sealed class PvPServer : TcpServer
    {
        private const int DEFAULT_TURN_SECONDS = 15;
        private const int BOT_TURN_MS = 2000;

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
        }

        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Random random = new Random();

        protected override string Name { get { return "pvp"; } }

        /// <summary> Called by the progress server under State.Lock; returns the new session's id. </summary>
        public string CreateSession(string playerId, string enemyJson, ArenaType arena, int eventId, int enemyWinstreak)
        {
            var session = new Session
            {
                Id = State.NewId(),
                PlayerId = playerId,
                EnemyJson = enemyJson,
                Arena = arena,
                EventId = eventId,
                EnemyWinstreak = enemyWinstreak,
                Seed = random.Next()
            };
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
                    session.Moved = true;
                    return null;
                }

                if(message is AnimationsOver)
                {
                    if(session.PlayerTurn && session.Moved)
                    {
                        StartTurn(session, false);
                        return new Message[] { new NextTurn(false, false) };
                    }
                    return null;
                }

                if(message is SynchronizeGame)
                    return new Message[] { TurnState(session) };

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
                var duration = ProgressServer.ConfigObjects(State.Configs == null ? null : State.Configs.BaseConfigs)
                    .Where(o => ProgressServer.Number(o, "duration") != null && o["bonusDuration"] != null)
                    .Select(o => (int)ProgressServer.Number(o, "duration").Value).FirstOrDefault();
                return duration > 0 ? duration : DEFAULT_TURN_SECONDS;
            }
        }

        /// <summary>
        /// Starts a turn and its timer. The bot's turn ends after a short wait with its time run
        /// out; the player's turn ends when the timer runs out without a move.
        /// </summary>
        private static void StartTurn(Session session, bool playerTurn)
        {
            session.PlayerTurn = playerTurn;
            session.Moved = false;
            session.TurnStart = DateTime.UtcNow;
            var turn = ++session.Turn;

            Task.Delay(playerTurn ? TurnSeconds * 1000 : BOT_TURN_MS).ContinueWith(_ =>
            {
                Connection connection;
                NextTurn next;
                lock(State.Lock)
                {
                    if(session.End != null || session.Turn != turn || session.Moved)
                        return;
                    StartTurn(session, !session.PlayerTurn);
                    connection = session.Connection;
                    next = new NextTurn(session.PlayerTurn, true);
                }
                if(connection != null)
                    connection.Send(next);
            });
        }

        private static TurnState TurnState(Session session)
        {
            var left = TurnSeconds - (float)(DateTime.UtcNow - session.TurnStart).TotalSeconds;
            return new TurnState(session.PlayerTurn, session.Moved, Math.Max(0f, left));
        }

        private static GameEnd EndGame(Session session, GameEnd.StatusType status, bool surrender)
        {
            var reward = new GameEnd.RewardInfo(0, 0, 0, new int[0], new int[0]);
            session.End = new GameEnd(session.Id, status, reward, surrender);
            if(session.Arena == ArenaType.Duel)
                ProgressServer.GameEnded(session.PlayerId, status == GameEnd.StatusType.Victory);
            return session.End;
        }
    }
}
