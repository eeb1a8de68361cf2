/*
 * Exposes the in-app store InApps.Store through the IStore interface. The store's callbacks take
 * no argument; the wrapper passes the product id on to the interface's callbacks.
 */
using System;
using Match3.Game.Interfaces;

namespace GameInterface
{
	public sealed class StoreWrapper : IStore
	{
		void IStore.Init()
		{
			InApps.Store.Init();
		}

		void IStore.Buy(string productId, Action<string> onSuccess, Action<string> onFailed)
		{
			InApps.Store.Buy(productId, () => { if (onSuccess != null) onSuccess(productId); }, () => { if (onFailed != null) onFailed(productId); });
		}

		void IStore.SoftBuy(string productId, int price, Action<string> onSuccess, Action<string> onFailed)
		{
			InApps.Store.SoftBuy(productId, price, () => { if (onSuccess != null) onSuccess(productId); }, () => { if (onFailed != null) onFailed(productId); });
		}
	}
}
