/*
 * Logs each wrong-packet report from the server and recovers according to its description.
 * Recovery means requesting game state, closing or settling a finished PvP battle, invalidating
 * the session, or reporting the player as not found. Any other description is only logged.
 */
using Battle;
using Elsarex.Net.Protocol;
using Local;
using Match3.Game.Interfaces;
using UnityEngine;
using Debug = Match3.Debug;


public class CWrongPacketEnvelope : ClientEnvelope
{
    public override ClientMessageType PacketType {
        get { return ClientMessageType.WrongPacket; }
    }

    public override void Handle()
    {
        var envelope = (CWrongPacket)Packet;
        Debug.LogError(string.Format("Wrong packet: {0}", envelope.description));
        switch (envelope.description)
        {
            // Both game-state errors are answered by asking the server for the current game state.
            case WrongPacket.BAD_GAME_STATE_ANUMATION:
            case WrongPacket.NEED_GAME_STATE:
                new SGameStateEnvelope().Send();
                break;

            // In online PvP, the first such report marks the battle over and returns to the main
            // menu; later reports check pending win/lose packets. A fake PvP game instead gets a
            // synthetic surrender loss with zero experience before the same check. Any other game
            // type does nothing.
            case WrongPacket.PACKET_AFTER_GAME:
                if (SingletonBehaviour<Game>.Instance is GameOnlinePvP)
                {
                    if (!Network.LastPvpBattleIsOver)
                    {
                        Network.LastPvpBattleIsOver = true;
                        Interface.Get<IStateManager>().GoToMainMenu();
                    }
                    else
                    {
                        (SingletonBehaviour<Game>.Instance as GameOnlinePvP).CheckWinLosePackets();
                    }
                }
                else if (SingletonBehaviour<Game>.Instance is GameOnlineFakePvP)
                {
                    var game = SingletonBehaviour<Game>.Instance as GameOnlineFakePvP;
                    var packet = new CYouLose {exp = 0, isSurrend = true};
                    game.YouLose(packet);
                    (SingletonBehaviour<Game>.Instance as GameOnlineFakePvP).CheckWinLosePackets();
                }

                break;

            case WrongPacket.INVALID_SESSION:
                Network.InvalidateSession();
                break;
        
            case WrongPacket.PLAYER_NOT_IN_GAME:
                Network.ReceivedPlayerNotFound();
                break; 
        }
    }

    public override ClientEnvelope Create(object packet)
    {
        return new CWrongPacketEnvelope {Packet = packet};
    }
}
