/*
 * Exposes Unity's Time through the ITime interface, forwarding each member unchanged.
 */
using Match3.Game.Interfaces;

namespace GameInterface
{
	public sealed class TimeWrapper : ITime
	{
		float ITime.time
		{
			get { return UnityEngine.Time.time; }
		}

		float ITime.deltaTime
		{
			get { return UnityEngine.Time.deltaTime; }
		}

		float ITime.unscaledDeltaTime
		{
			get { return UnityEngine.Time.unscaledDeltaTime; }
		}

		float ITime.timeScale
		{
			get { return UnityEngine.Time.timeScale; }
			set { UnityEngine.Time.timeScale = value; }
		}
	}
}
