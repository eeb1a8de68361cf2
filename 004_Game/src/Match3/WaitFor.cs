/*
 * Provides enumerator waits for a coroutine runner that calls MoveNext once per step. Each call
 * subtracts the frame's scaled or unscaled delta from the remaining delay and reports the wait
 * finished once the delay is no longer positive, or as soon as the optional predicate returns
 * true.
 */
using System;
using System.Collections;

namespace Match3
{
  internal sealed class WaitForEndOfFrame
  {
  }

  internal class WaitForSeconds : IEnumerator
  {
    public WaitForSeconds(float seconds)
    {
      delay = this.seconds = seconds;
    }
    
    public WaitForSeconds(float seconds, Func<bool> func) : this(seconds)
    {
      this.func = func;
    }

    object IEnumerator.Current
    {
      get
      {
        return delay;
      }
    }

    bool IEnumerator.MoveNext()
    {
      if (func != null && func()) return false;

      // Subtracts before comparing: a 1-second wait with 0.25-second frames finishes on the fourth
      // call, when the delay reaches exactly 0.
      return (delay -= Time.deltaTime) > 0;
    }
    
    void IEnumerator.Reset()
    {
      // Restores the full delay so the wait can run again.
      delay = seconds;
    }

    private float delay;
    private float seconds;
    private Func<bool> func;
  }

  internal class WaitForUnscaledSeconds : IEnumerator
  {
    public WaitForUnscaledSeconds(float seconds)
    {
      delay = this.seconds = seconds;
    }
    
    public WaitForUnscaledSeconds(float seconds, Func<bool> func) : this(seconds)
    {
      this.func = func;
    }
    
    object IEnumerator.Current
    {
      get
      {
        return delay;
      }
    }
    
    bool IEnumerator.MoveNext()
    {
      if (func != null && func()) return false;

      return (delay -= Time.unscaledDeltaTime) > 0;
    }
    
    void IEnumerator.Reset()
    {
      delay = seconds;
    }
    
    private float delay;
    private float seconds;
    private Func<bool> func;
  }
}
