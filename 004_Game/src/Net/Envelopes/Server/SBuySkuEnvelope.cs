/*
 * Reports a store purchase to the server in one BuySku message: product id, receipt, price,
 * currency and date, together with the client platform info.
 */
using Elsarex.Net.Protocol;

namespace Net.Envelopes.Server {
  public class SBuySkuEnvelope : ServerEnvelope {
    public SBuySkuEnvelope(string productId, string receipt, string price, string currency, long date) {
      Packet = new SBuySku {
        productId = productId,
        receipt = receipt,
        price = price,
        currency = currency,
        date = date,
        clientInfo = Network.ClientPlatformInfo
      };
    }

    public override ServerMessageType PacketType {
      get {
        return ServerMessageType.BuySku;
      }
    }
  }
}
