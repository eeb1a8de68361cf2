/*
 * Reacts to the matchmaking server reporting that the player is not in an arena by telling the PvP
 * loading screen that no enemy was found.
 */
using HAPClient.PvP;



using UI;


namespace HAPClient
{
    [Handle(typeof(Protocol.Matchmaking.NotInArena))]
    static class HandlerNotInArena
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
        static void Handle(Protocol.Matchmaking.NotInArena message, Progress.ClientProgress client)
        {
            Logger.Warning("[HandlerNotInArena](Handle): NotInArena!");
            var pvpInterface = Match3.Game.Interface.Get<Match3.Game.Interfaces.ILoadingPvP>();
            // Get returns null when no PvP loading interface is registered, and then the message
            // only produces the warning.
            if (pvpInterface != null)
            {
                pvpInterface.EnemyNotFound();
            }
        }
    }
}
