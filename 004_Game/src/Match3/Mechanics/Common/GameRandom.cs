/*
 * Deterministic linear congruential generator: instances with equal seeds return equal sequences.
 * Each instance also gets a unique, increasing Id starting at 1, even when created from several
 * threads.
 */
using System;
using System.Threading;

namespace Match3.Mechanics.Common {

  public sealed class GameRandom {

    private static int ids = 0;

    internal GameRandom() {
      this.Id = Interlocked.Increment(ref ids);
      this.Seed = Environment.TickCount;
    }

    public GameRandom(int seed) {
      this.Id = Interlocked.Increment(ref ids);
      this.Seed = seed;
    }

    public int Id {
      get;
      private set;
    }

    public int Seed {
      get;
      set;
    }

    public int GetNext() {
      Seed = Seed * 214013 + 2531011;
      // Int arithmetic wraps silently, and the shift and mask keep 15 bits, so results lie in
      // 0..32767; from seed 0 the first result is 38.
      return (Seed >> 16) & 0x7FFF;
    }

    public int GetNext(int max) {
      return GetNext() % max;
    }

    public int Range(int min, int max) {
      // max must exceed min; equal bounds divide by zero.
      return min + (GetNext() % (max - min));
    }
  }
}
