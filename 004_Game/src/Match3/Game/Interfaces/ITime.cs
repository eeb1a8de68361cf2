namespace Match3.Game.Interfaces
{
	public interface ITime : IBaseInterface
	{
		float time { get; }

		float deltaTime { get; }

		float unscaledDeltaTime { get; }

		float timeScale { get; set; }
	}
}
