using System;

namespace Match3.Game.Interfaces
{
	// Token: 0x02000376 RID: 886
	public interface IStore : IBaseInterface
	{
		// Token: 0x060010BF RID: 4287
		void Init();

		// Token: 0x060010C0 RID: 4288
		void Buy(string productId, Action<string> onSuccess, Action<string> onFailed);

		// Token: 0x060010C1 RID: 4289
		void SoftBuy(string productId, int price, Action<string> onSuccess, Action<string> onFailed);
	}
}
