/*
 * Runs coroutines and delayed callbacks from static code by hosting them on one hidden component
 * that is created on first use and kept across scene loads. Every Invoke helper wraps its callback
 * in a private iterator and starts it through StartCoroutine, which calls Initialize first, so
 * callers need no setup call.
 */
using System;
using System.Collections;
using UnityEngine;

public static class Coroutiner
{
    /// <summary>
    /// Empty component whose only job is to give static code a MonoBehaviour to run coroutines on.
    /// </summary>
    private sealed class Instance : MonoBehaviour
    {

    }
    private static GameObject coroutinerGameObject = null;
    private static Instance coroutiner = null;

    public static Action OnDrawGizmosEvent = () => { };

    public static void Initialize()
    {
        // Unity's overloaded null check also treats a destroyed GameObject as null, so a host
        // destroyed elsewhere is created again here.
        if (coroutinerGameObject == null)
        {
            coroutinerGameObject = new GameObject("Coroutiner");
            UnityEngine.Object.DontDestroyOnLoad(coroutinerGameObject);
            coroutiner = coroutinerGameObject.AddComponent<Instance>();
        }
    }

    public static Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null)
            return null;

        Initialize();

        return coroutiner.StartCoroutine(routine);
    }

    /// <summary>
    /// Stopping by IEnumerator only matches the same enumerator object that was passed to
    /// StartCoroutine. A null host means nothing was ever started.
    /// </summary>
    public static void StopCoroutine(IEnumerator routine)
    {
        if (coroutiner != null && routine != null)
            coroutiner.StopCoroutine(routine);
    }

    public static void InvokeAfterDelay(float delayInSeconds, Action afterDelayWork)
    {
        if (afterDelayWork == null)
            return;

        StartCoroutine(InvokeAfterDelayInternal(delayInSeconds, afterDelayWork, false));
    }

    public static void InvokeAfterDelayUnscaledDeltaTime(float delayInSeconds, Action afterDelayWork)
    {
        if (afterDelayWork == null)
            return;

        StartCoroutine(InvokeAfterDelayInternal(delayInSeconds, afterDelayWork, true));
    }

    public static void InvokeAtEndOfFrame(Action afterDelayWork, int frames = 1)
    {
        if (afterDelayWork == null)
            return;

        StartCoroutine(InvokeAtEndOfFrameInternal(afterDelayWork, frames));
    }

    public static void InvokeAfter(Func<bool> condition, Action afterDelayWork)
    {
        if (condition == null || afterDelayWork == null)
            return;

        StartCoroutine(InvokeAfterInternal(condition, afterDelayWork));
    }

    /// <summary>
    /// Subtracts each frame's delta before yielding, so at 60 fps a 0.05 s delay runs the callback
    /// about three frames later. A delay of zero or less skips the loop and runs the callback
    /// inside the StartCoroutine call. With scaled time the countdown stalls while Time.timeScale
    /// is 0.
    /// </summary>
    private static IEnumerator InvokeAfterDelayInternal(float delayInSeconds, Action afterDelayWork, bool useUnscaled)
    {
        while (delayInSeconds > 0)
        {
            delayInSeconds -= useUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            yield return null;
        }

        afterDelayWork();
    }

    /// <summary>
    /// A frame count of zero or less calls the work at once, inside StartCoroutine.
    /// </summary>
    private static IEnumerator InvokeAtEndOfFrameInternal(Action afterDelayWork, int frames)
    {
        for (int i = 0; i < frames; i++)
            yield return new WaitForEndOfFrame();

        afterDelayWork();
    }

    /// <summary>
    /// The condition is first checked when the coroutine starts and then once per frame. There is
    /// no timeout, so the coroutine keeps running until the condition turns true.
    /// </summary>
    private static IEnumerator InvokeAfterInternal(Func<bool> condition, Action afterDelayWork)
    {
        while (!condition())
        {
            yield return null;
        }

        afterDelayWork();
    }
}
