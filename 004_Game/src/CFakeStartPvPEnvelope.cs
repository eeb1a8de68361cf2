/*
 * Starts a fake PvP battle. The loading screen, if present, is told to start the battle. A
 * coroutine on the global Coroutiner then waits for the game singleton before handing it the
 * packet.
 */
using System.Collections;
using System.Collections.Generic;
using Battle;
using Battle.Player;
using Cheats;
using Elsarex.Net.Protocol;
using Local;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Game.Utils;
using Match3.Score;
using Match3.Score.LevelTarget;
using UnityEngine;
using Debug = Match3.Debug;

public sealed class CFakeStartPvPEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.FakeStartPvP; }
	}

	public override void Handle()
	{
	    ILoadingPvP loading = Interface.Get<ILoadingPvP>();
        if (loading != null)
	    {
	        loading.StartBattle();
	    }
        Coroutiner.Global.Start(OnGameExist());
	}

	public override ClientEnvelope Create(object packet)
	{
		return new CFakeStartPvPEnvelope() { Packet = packet };
	}

    /// <summary>
    /// Polls once per frame until a Game exists. If that game is not a GameOnlineFakePvP, the
    /// coroutine ends and does nothing. Otherwise the game receives this envelope's packet, and the
    /// battle controller approves the online start.
    /// </summary>
    private IEnumerator OnGameExist()
    {
        while (SingletonBehaviour<Game>.Instance == null)
        {
            yield return null;
        }

        var packet = (CFakeStartPvP) Packet;
        if (SingletonBehaviour<Game>.Instance is GameOnlineFakePvP)
        {
            var game = SingletonBehaviour<Game>.Instance as GameOnlineFakePvP;
            game.OnStartPvP(packet);
            Interface.Get<IBattleController>().ApproveOnlineBattleStartRequest();
            Debug.MoveLog.Add("Game started...........");
        }
    }
}
