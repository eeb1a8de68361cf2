/*
 * Reacts to the server saying the player is not in a game. With an unfinished online game, the
 * client tries to rejoin the stored session. If that is impossible, the match ends with no victory
 * and no rewards, and a refund applies before the start threshold. Otherwise only a warning is
 * logged.
 */
using Game.Battle;
using System.Collections.Generic;

namespace HAPClient.PvP
{
    [Handle(typeof(Protocol.PvP.NotInGame))]
    class HandlerNotInGame
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
        static void Handle(Protocol.PvP.NotInGame message, ClientPvP client)
        {
            var session = Session.Instance as GameOnlinePvP;
            if (session != null && !session.IsGameEndReceived)
            {
                // Returns false only when the stored host, port or id fails validation, for
                // example after ClearSession.
                if (!ClientPvP.Instance.TryToReconnectToLastSession())
                {
                    session.GameEnd(!GameOnlinePvP.IsStartTresholdTimePassed, false, new List<Local.Reward>(), false);
                }
            }
            else
            {
                Logger.Warning("[HandlerNotIngame](Handle): Not in game!");
            }
        }
    }
}
