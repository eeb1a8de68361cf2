/*
 * Handles a buy-sku packet by dropping its stored receipt and passing the purchase to the
 * registered store for completion.
 */
using Elsarex.Net.Protocol;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Game.Net;

namespace Net.Envelopes.Client
{
    public class CBuySkuEnvelope : ClientEnvelope
    {
        public override ClientMessageType PacketType
        {
            get
            {
                return ClientMessageType.BuySku;
            }
        }


        public CBuySkuEnvelope()
        {
        }

        public override void Handle()
        {
            CBuySku cBuySku = (CBuySku)this.Packet;
            // The receipt is removed before the store lookup, so it is dropped even when no IStore
            // is registered.
            StoreStorage.Remove(cBuySku.receipt);
            IStore store = Interface.Get<IStore>();
            if (store != null)
            {
                store.CompleteBuyCurrency(cBuySku);
            }
        }

        public override ClientEnvelope Create(object packet)
        {
            return new CBuySkuEnvelope
            {
                Packet = packet
            };
        }
    }
}
