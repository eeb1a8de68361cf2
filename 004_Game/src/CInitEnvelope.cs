/*
 * Applies the init data nested in the new-player and known-player replies, in this order: configs,
 * resent stored purchases, PvP availability, store setup, then statistics upload.
 */
using Battle;
using Cheats;
using Elsarex.Net.Protocol;
using Local;
using Lz4;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Game.Net;
using Net.Envelopes.Server;
using UnityEngine;
using Debug = Match3.Debug;

public static class CInitEnvelope
{
    public static void Handle(Init packet)
    {
        // An empty config list leaves the existing configs in place.
        if (packet.configs.Count > 0)
            Configs.Set(packet);

        foreach (var purchase in StoreStorage.Get())
        {
            new SBuySkuEnvelope(purchase.productId, purchase.receipt, purchase.price, purchase.currency, purchase.date).Send();
        }

        GameActivities.Current.AvailablePvP = packet.pvp;

        // A PvP flag that is already on is cleared when the server reports PvP as unavailable.
        if (GameActivities.Current.PvP && !packet.pvp)
        {
            GameActivities.Current.PvP = false;
        }

        var store = Interface.Get<IStore>();
        store.Init();

        Statistics.Instance.SendStorageToServer();
    }
}
