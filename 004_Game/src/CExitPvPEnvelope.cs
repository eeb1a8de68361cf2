/*
 * Reacts to the server ending a PvP search or battle, depending on the reason it sends. Both
 * money-related reasons trigger a new PvP start request. Any other reason is reported to the PvP
 * loading screen if one exists. The pending online battle start is then refused, and the last PvP
 * battle is flagged as over.
 */
using Battle;
using Elsarex.Net.Protocol;
using Cheats;
using Localization;
using Local;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Score;
using Match3.Score.LevelTarget;
using UnityEngine;
using Debug = Match3.Debug;

public class CExitPvPEnvelope : ClientEnvelope
{
	public override ClientMessageType PacketType {
		get { return ClientMessageType.ExitPvP;	}
	}

	public override void Handle()
    {
		var envelope = (CExitPvP)Packet;
        Debug.LogWarningF("Exit PvP Received ({0})", envelope.reason);

	    var loading = Interface.Get<ILoadingPvP>();

        // Both no-money reasons resend the serialized profile and return early. In that case the
        // battle controller is not told, and LastPvpBattleIsOver keeps its previous value.
        switch (envelope.reason)
        {
            case ExitPvPReason.PLAYER_AND_ENEMY_NO_MONEY_BY_SERVER:
            case ExitPvPReason.PLAYER_NO_MONEY:
                new SStartPvPEnvelope(Local.Manager.SerializeProfile(PlayerProgress.Instance)).Send();
                if (loading != null)
                {
                    loading.SearchAgain();
                }

                return;
            
            case ExitPvPReason.ENEMY_NOT_FOUND:
                if (loading != null)
                {
                    loading.EnemyNotFound();
                }

                break;

            default:
                if (loading != null)
                {
                    loading.CancelledByServer(false);
                }

                break;
        }

	    var controller = Interface.Get<IBattleController>();
        if(controller != null)
            controller.DenyOnlineBattleStartRequest();

        Network.LastPvpBattleIsOver = true;
	}

	public override ClientEnvelope Create(object packet)
	{
        return new CExitPvPEnvelope { Packet = packet };
	}
}
