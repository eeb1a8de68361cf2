/*
 * Uses each ping to record the server build and act on the version check. If the version is
 * actual, the client is authorized when not already authorized. Otherwise the client returns to
 * the main menu unless a battle is running. Any fake PvP game also stops waiting for the server.
 */
using Battle;
using Elsarex.Net.Protocol;
using Local;
using Match3.Game.Interfaces;
using Match3.Score.Networking.Protocol;
using Net.Envelopes.Client;
using UnityEngine;
using Debug = Match3.Debug;

public class CPingEnvelope : ClientEnvelope
{
    public override ClientMessageType PacketType {
        get { return ClientMessageType.Ping; }
    }

    public override void Handle()
    {
        var ping = (CPing)Packet;
        OldClientBlocker.ServerVersion = ping.serverBuild;
        bool needChangeBehaviour = OldClientBlocker.IsActualVersion;

        if (needChangeBehaviour)
        {
            if (!Network.Authorized)
            {
                if (Network.DebugMode)
                    Debug.Log("Net: Server version received " + ping.serverBuild);

                Network.Authorize();
            }
        }
        else if (StateManager.CurrentState != StateManager.State.Battle)
            Interface.Get<IStateManager>().GoToMainMenu();

        // This step runs on every ping, whatever the version result.
        if (SingletonBehaviour<Game>.Instance is GameOnlineFakePvP)
        {
            (SingletonBehaviour<Game>.Instance as GameOnlineFakePvP).EndWaitServer();
        }
    }

    public override ClientEnvelope Create(object packet)
    {
        return new CPingEnvelope() {Packet = packet};
    }
}
