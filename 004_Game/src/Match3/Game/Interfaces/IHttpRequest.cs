using System;

namespace Match3.Game.Interfaces
{
	public interface IHttpRequest : IDisposable
	{
		bool isDone { get; }

		string error { get; }

		byte[] bytes { get; }
	}
}
