/*
 * A yield instruction that counts down the given seconds using unscaled frame time, so a coroutine
 * waiting on it resumes even while Time.timeScale is 0.
 */
using System.Collections;
using UnityEngine;

public class WaitForUnscaledSeconds : IEnumerator
{
    private float delay;
    private readonly float seconds;

    public WaitForUnscaledSeconds(float seconds)
    {
        delay = this.seconds = seconds;
    }

    object IEnumerator.Current { get { return delay; } }

    bool IEnumerator.MoveNext()
    {
        return (delay -= Time.unscaledDeltaTime) > 0f;
    }

    void IEnumerator.Reset()
    {
        delay = seconds;
    }
}
