using Protocol = HAPClient.Protocol;
using HAPClient.PvP;
using HAPClient.Game.Match3;

using RewardType = HAPClient.Data.Local.Reward.RewardType;

using Match3 = HAPClient.Game.Match3;

using UI;

using Local = HAPClient.Data.Local;
using Zlib;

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
            if (pvpInterface != null)
            {
                pvpInterface.EnemyNotFound();
            }
        }
    }
}
