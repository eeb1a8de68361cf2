/*
 * Handles StartFight by connecting the PvP client to the session host, port and id from the
 * message. It then starts the fight on the PvP loading screen, or on the event starter when no
 * loading screen exists. If neither interface is found it only logs. If the session connection
 * cannot be started, it reports an internal error instead.
 */
using Match3.Game.Interfaces;
using HAPClient.PvP;
using Protocol.Matchmaking;
using UnityEngine;

namespace HAPClient.Progress
{
    [Handle(typeof(StartFight))]
    class HandlerStartFight
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        static void Handle(StartFight message)
        {
            IPvP pvp = (IPvP)Match3.Game.Interface.Get<ILoadingPvP>() ?? Match3.Game.Interface.Get<GameEvent.IEventStarter>();
            if (pvp == null)
            {
                Debug.LogWarningF("[HandlerStartFight]: Can't find IPvP object. pvp == null!");

                return;
            }

            if (!ClientPvP.Instance.TryToConnectToSession(message.Host, message.Port, message.SessionId))
            {
                Debug.LogWarningF("[HandlerStartFight]: Can't try to connect to session: " + message.SessionId);

                pvp.InternalError();

                return;
            }

            Debug.Log("Start fight with session id == " + message.SessionId);

            // The enemy's progress is rebuilt from its JSON and passed along with the event
            // health.
            pvp.StartFight(Local.Manager.Deserialize<Local.PlayerProgress>(message.EnemyInfo.EnemyJson), message.EventHealth);
        }
    }
}
