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
        lock(random)
        { 
          return seed; 
        }
      }
      
      set 
      {
        lock(random)
        { 
          random = new System.Random(seed = value); 
        }
      }
    }
    
    public static float value
    {
      get 
      {
        lock(random) 
        {
          return (float)random.NextDouble();
        }
      }
    }
    
    public static int Range(int min, int max) 
    {
      lock(random) 
      {
        return random.Next(min, max);
      }
    }
    
    private static int seed;
    private static System.Random random;
  }
}
