




/*
 * Handles the session server's connection report after joining. Connected either starts a new
 * battle from GameInfo, or restores one after a reconnect from GameState and TurnState. GameEnded
 * passes the embedded GameEnd to HandlerGameEnd, and InvalidSession ends or abandons the match.
 * Both Connected and GameEnded call SetConnectionToSession, which lets ClientPvP's reconnect wait
 * finish.
 */
using Game.Common;
using Game.Battle;
using GameEvent;

namespace HAPClient.PvP
{
    [Handle(typeof(Protocol.PvP.ConnectionStatus))]
    class HandlerConnectionStatus
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
        static void Handle(Protocol.PvP.ConnectionStatus message, ClientPvP client)
        {
            //Если игра не закончена, то Connected может быть в любом случае(GameInfo != null, GameState != null, TurnState != null)
            switch (message.Status)
            {
                case Protocol.PvP.ConnectionStatus.StatusType.Connected:
                    ClientPvP.Instance.SetConnectionToSession();
                    OnConnected(message);
                    break;
                case Protocol.PvP.ConnectionStatus.StatusType.GameEnded:
                    Logger.Warning("[HandlerConnectionStatus](Handle): Game is finished.");
                    ClientPvP.Instance.SetConnectionToSession();
                    HandlerGameEnd.HandleMessage(message.GameEnd);
                    break;
                case Protocol.PvP.ConnectionStatus.StatusType.InvalidSession:
                    OnInvalidSession();
                    break;
            }
        }

        private static void OnConnected( Protocol.PvP.ConnectionStatus connectInfo)
        {
            // The PvP loading screen is preferred, and without it the event starter's interface is
            // used. Both may be absent.
            Match3.Game.Interfaces.IPvP pvpInterface = Match3.Game.Interface.Get<Match3.Game.Interfaces.ILoadingPvP>();
            if (pvpInterface == null)
            {
                pvpInterface = Match3.Game.Interface.Get<IEventStarter>();
            }
            // GameInfo marks a new match.
            if (connectInfo.GameInfo != null)
            {
                if (Session.Instance != null)
                {
                    // A game that is already running is resynchronized rather than started a
                    // second time. A session of any other kind is left as it is.
                    if ((Session.Instance is GameOnlinePvP))
                    {
                        Logger.Error("[HandlerConnectionStatus](OnConnected): Can't start game - Session.Instance != null");
                        ClientPvP.Instance.SynchronizeGame();
                    }
                }
                else
                {
                    Logger.Warning("[HandlerConnectionStatus](OnConnected): Start game.");
                    if (pvpInterface != null)
                    {
                        // The enemy profile arrives as JSON. Its winstreak is updated from the
                        // message, using the server time one year from now, before the battle is
                        // built from the shared field seed.
                        Local.PlayerProgress enemyInfo = Local.Manager.Deserialize<Local.PlayerProgress>(connectInfo.GameInfo.EnemyJson);
                        enemyInfo.ActualizeWinstreak(GameCore.ConvertDateTimeToServerTime(
                                    GameCore.CurrentTimeUtc.AddYears(1)), connectInfo.GameInfo.EnemyWinstreak);
                        pvpInterface.CreateBattle(enemyInfo, connectInfo.GameInfo.FieldGenerationSeed, connectInfo.GameInfo.AllowOnlyMatch3);
                    }
                }
            }
            else if (connectInfo.GameState != null && connectInfo.TurnState != null)
            {
                if (Session.Instance != null)
                {
                    GameOnlinePvP gameOnlinePvP = Session.Instance as GameOnlinePvP;
                    if (gameOnlinePvP != null)
                    {
                        Logger.Error("[HandlerConnectionStatus](OnConnected): Can't recreate game - Session.Instance != null");
                        // An existing game is brought to the received board and turn state instead
                        // of being rebuilt.
                        gameOnlinePvP.Synchronize(connectInfo.GameState);
                        gameOnlinePvP.SynchronizeTurnState(
                            connectInfo.TurnState.YouTurn,
                            connectInfo.TurnState.Timer,
                            connectInfo.TurnState.AlreadyMoved);
                    }
                }
                else
                {
                    Logger.Warning("[HandlerConnectionStatus](OnConnected): Recreate game.");
                    if (pvpInterface != null)
                    {
                        // With no session at all, the battle is rebuilt from the received state.
                        pvpInterface.CreateBattle(connectInfo.GameState, connectInfo.TurnState);
                    }
                }
            }
            else
            {
                Logger.Warning("[HandlerConnectionStatus](OnConnected): Bad connection status: GameInfo: {0}, GameState: {1}, TurnState: {2}", connectInfo.GameInfo,
                    connectInfo.GameState, connectInfo.TurnState);
            }

            // Runs for every Connected status, including malformed ones, so the screen always
            // learns that a status arrived.
            if (pvpInterface != null)
            {
                pvpInterface.ReceivedConnectionStatus();
            }
        }

        private static void OnInvalidSession()
        {
            Logger.Warning("[HandlerConnectionStatus](Handle): Invalid session.");
            // Currencies are refunded only while the match's start threshold has not passed.
            bool isGaveBackCurrencies = !GameOnlinePvP.IsStartTresholdTimePassed;
            GameOnlinePvP gameOnline = Session.Instance as GameOnlinePvP;
            if (gameOnline != null)
            {
                // Called the same way HandlerGameEnd calls it: the refund flag, no victory, no
                // rewards, no surrender.
                gameOnline.GameEnd(isGaveBackCurrencies, false, new Local.Reward[] { }, false);
            }
            else
            {
                // Without a game, lives are returned directly and the player is sent to the main
                // menu.
                if (isGaveBackCurrencies)
                {
                    LoadingPvP.GiveBackPlayerLifes();
                }
                Match3.Game.Interfaces.IStateManager stateManager = Match3.Game.Interface.Get<Match3.Game.Interfaces.IStateManager>();
                stateManager.GoToMainMenu();
            }
        }
    }
}
