/*
 * Exposes the static Debug logging and its move log through the IDebug and IMoveLog interfaces,
 * forwarding each call unchanged.
 */
using Match3.Game.Interfaces;

namespace GameInterface
{
	
	public sealed class DebugWrapper : IDebug, IMoveLog, IBaseInterface
	{

		/// <summary>
		/// These members are explicit interface implementations, so they can only be reached
		/// through an interface-typed reference.
		/// </summary>
		void IDebug.Log(string message)
		{
			Debug.Log(message);
		}

		void IDebug.LogF(string format, params object[] args)
		{
			Debug.LogF(format, args);
		}

		void IDebug.LogError(string message)
		{
			Debug.LogError(message);
		}

		void IDebug.LogErrorF(string format, params object[] args)
		{
			Debug.LogErrorF(format, args);
		}

		void IDebug.LogWarning(string message)
		{
			Debug.LogWarning(message);
		}

		void IDebug.LogWarningF(string format, params object[] args)
		{
			Debug.LogWarningF(format, args);
		}



		void IMoveLog.Add(string move)
		{
			// Moves go into the static Debug.MoveLog, so every wrapper shares the same log.
			Debug.MoveLog.Add(move);
		}

		void IMoveLog.Clear()
		{
			Debug.MoveLog.Clear();
		}

		string IMoveLog.Get()
		{
			return Debug.MoveLog.Get();
		}

	}

}
