using System;
using Game.Settings;

namespace Match3
{
  // Use global RandomInfo to set randoms custom seed
  public static class RandomInfo
  {
    public static int Seed
    {
      set { Random.Seed = value; }
      get { return Random.Seed; }
    }
  }
}
