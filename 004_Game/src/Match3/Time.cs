/*
 * Wraps an ITime implementation fetched lazily from Interface. Without one, every read returns 0
 * and setting timeScale does nothing.
 */
using Match3.Game;
using Match3.Game.Interfaces;

namespace Match3
{
  internal static class Time
  {
    public static float time
    {
      get { return HasInstance ? timeInterface.time : 0f; }
    }
    
    public static float deltaTime
    {
      get { return HasInstance ? timeInterface.deltaTime : 0f; }
    }

    public static float unscaledDeltaTime
    {
      get { return HasInstance ? timeInterface.unscaledDeltaTime : 0f; }
    }
    
    public static float timeScale
    {
      set { if (HasInstance) timeInterface.timeScale = value; }
      
      get { return HasInstance ? timeInterface.timeScale : 0f; }
    }

    private static bool HasInstance
    {
      // Retries the lookup while it fails and keeps the first implementation found.
      get 
      {
        if (timeInterface == null)
          timeInterface = Interface.Get<ITime>();
        
        return timeInterface != null;
      }
    }
    
    private static ITime timeInterface = null;
  }
}
