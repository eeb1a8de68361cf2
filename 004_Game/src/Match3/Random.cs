/*
 * Provides a process-wide random source shared across threads through one lock. It is seeded from
 * the clock at startup, and setting Seed replaces the generator, so the same seed repeats the same
 * sequence.
 */
using System;

namespace Match3
{
  internal static class Random 
  {
    static Random()
    {
      seed = -1;
      random = new System.Random(seed= (int)DateTime.Now.Ticks);
    }
    
    public static int Seed
    {
      get 
      {
        lock(sync)
        { 
          return seed; 
        }
      }
      
      set 
      {
        lock(sync)
        { 
          random = new System.Random(seed = value); 
        }
      }
    }
    
    public static float value
    {
      get 
      {
        lock(sync) 
        {
          return (float)random.NextDouble();
        }
      }
    }
    
    public static int Range(int min, int max) 
    {
      lock(sync) 
      {
        // max is exclusive: Range(0, 10) returns 0 through 9.
        return random.Next(min, max);
      }
    }
    
    private static int seed;
    private static System.Random random;
    private static readonly object sync = new object();
  }
}
