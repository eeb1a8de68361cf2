/*
 * Packages one frame of touch input. ScreenTouchData wraps an array of per-finger ScreenTouch
 * slots and builds a compact index of the slots whose phase is not None. Callers can loop from 0
 * to TouchCount, and GetByFingerId still reaches a slot directly.
 */
using UnityEngine;

namespace Elsarex.Framework.Input
{
	public struct ScreenTouchData
	{
		/// <summary>
		/// Read only by the constructor, so a change affects only ScreenTouchData built afterwards;
		/// the static constructor sets it to 5.
		/// </summary>
		public static int MaxFingerCount { get; set; }

		ScreenTouch[] touches;
		/// <summary>
		/// Maps a dense touch index to a slot in touches; only its first TouchCount entries are
		/// filled.
		/// </summary>
		byte[] activeFingerIndex;

		public int TouchCount { get; private set; }

		public ScreenTouch this [int index]
		{
			get
			{
				return touches[activeFingerIndex[index]];
			}
		}

		static ScreenTouchData()
		{
			MaxFingerCount = 5;
		}

		/// <summary>
		/// Scans at most MaxFingerCount slots in order. For phases None, Began, None, Moved,
		/// activeFingerIndex starts 1, 3, TouchCount is 2 and this[1] returns touches[3].
		/// </summary>
		public ScreenTouchData(ScreenTouch[] touches) : this()
		{
			this.TouchCount = 0;
			this.touches = touches;
			this.activeFingerIndex = new byte[touches.Length];
			int n = Mathf.Min(ScreenTouchData.MaxFingerCount, touches.Length);
			for (int i = 0; i < n; i++)
			{
				if (touches[i].Phase != ScreenTouchPhase.None)
				{
					this.activeFingerIndex[this.TouchCount] = (byte)i;
					this.TouchCount++;
				}
			}
		}

		public ScreenTouch GetByFingerId(int fingerId)
		{
			// Indexes the raw slot array, so fingerId must be a slot index below touches.Length.
			return this.touches[fingerId];
		}
	}

	public struct ScreenTouch
	{
		public int FingerId{ get; private set; }

		public float TimeDelta{ get; private set; }
		public float TimeElapsed{ get; private set; }
		public ScreenTouchPhase Phase{ get; private set; }
		public Vector2 PositionStart{ get; private set; }
		public Vector2 Position{ get; private set; }
		public Vector2 PositionDelta{ get; private set; }
		public int TapCount{ get; private set; }

		/// <summary>
		/// Copies every field from the ancestor and replaces only the phase.
		/// </summary>
		public ScreenTouch(ScreenTouch ancestorScreenTouch, ScreenTouchPhase phase) : this()
		{
			this.FingerId = ancestorScreenTouch.FingerId;

			this.Phase = phase;
			this.TapCount = ancestorScreenTouch.TapCount;
			this.TimeDelta = ancestorScreenTouch.TimeDelta;
			this.TimeElapsed = ancestorScreenTouch.TimeElapsed;
			this.PositionStart = ancestorScreenTouch.PositionStart;
			this.Position = ancestorScreenTouch.Position;
			this.PositionDelta = ancestorScreenTouch.PositionDelta;
		}

		public ScreenTouch(int fingerId, ScreenTouchPhase phase, Vector2 startPosition, Vector2 position, Vector2 deltaPosition, float timeElapsed, float deltaTime, int tapCount) : this()
		{
			this.FingerId = fingerId;
			this.Phase = ScreenTouchPhase.None;
			
			this.TapCount = tapCount;
			this.TimeDelta = deltaTime;
			this.TimeElapsed = timeElapsed;

			this.Phase = phase;
			this.PositionStart = startPosition;
			this.Position = position;
			this.PositionDelta = deltaPosition;
		}
	}
}
