using System;

namespace Match3.Game.Interfaces
{
	public interface IAnimationsQueue : IBaseInterface
	{
		bool AnimationsDone { get; }

		event Action OnAnimationsDone;

		void Clear();

		void ForceSynchronizeVisual();
	}
}
