using System;

namespace Match3.Game.Interfaces
{
	// Token: 0x02000352 RID: 850
	public interface IAnimationsQueue : IBaseInterface
	{
		// Token: 0x1700022F RID: 559
		// (get) Token: 0x06001032 RID: 4146
		bool AnimationsDone { get; }

		// Token: 0x14000030 RID: 48
		// (add) Token: 0x06001033 RID: 4147
		// (remove) Token: 0x06001034 RID: 4148
		event Action OnAnimationsDone;

		// Token: 0x06001035 RID: 4149
		void Clear();

		// Token: 0x06001036 RID: 4150
		void ForceSynchronizeVisual();
	}
}
