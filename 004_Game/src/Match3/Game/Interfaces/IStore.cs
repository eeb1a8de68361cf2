using System;

namespace Match3.Game.Interfaces
{
	public interface IStore : IBaseInterface
	{
		void Init();

		void Buy(string productId, Action<string> onSuccess, Action<string> onFailed);

		void SoftBuy(string productId, int price, Action<string> onSuccess, Action<string> onFailed);
	}
}
