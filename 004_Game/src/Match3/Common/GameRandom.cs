/*
 * Seedable linear congruential generator whose whole state is the public Seed, so a sequence can
 * be replayed by restoring the seed. Each instance also gets a process-wide unique Id.
 */
using System;
using System.Threading;

namespace Match3.Common
{
	public sealed class GameRandom
	{
		private static int ids = 0;

        internal
		GameRandom()
        {
			Id = Interlocked.Increment(ref ids);
			Seed = Environment.TickCount;
		}

		public GameRandom(int seed)
		{
			Id = Interlocked.Increment(ref ids);
			Seed = seed;
		}

		public int Id { get; private set; }

		public int Seed { get; set; }

		public int GetNext()
		{
			// The multiply wraps on overflow in unchecked context, and bits 16 to 30 give a result
			// from 0 to 32767.
			Seed = Seed * 214013 + 2531011;
			return (Seed >> 16) & 0x7FFF;
		}

		public int GetNext(int max)
		{
			return GetNext() % max;
		}

		/// <summary>
		/// Returns a value in [min, max) when max &gt; min; for example, Range(5, 8) with GetNext
		/// giving 10 returns 5 + 10 % 3 = 6.
		/// </summary>
		public int Range (int min, int max)
		{
			return min + (GetNext() % (max - min));
		}
	}
}
