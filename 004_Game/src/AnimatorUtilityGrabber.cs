/*
 * Collects AnimatedObject entries from every AnimatorUtility under the given objects and plays
 * them later, using any MonoBehaviour as the coroutine host. Each grab call appends entries and
 * sets their animators' speed. PlayGrabbedAnimations first stops whatever this grabber started
 * before, then starts one coroutine per entry and records it under a running index, so
 * StopAllAnimations can halt the ones still waiting out their delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorUtilityGrabber
{
    private readonly List<AnimatorUtility.AnimatedObject> animations = new List<AnimatorUtility.AnimatedObject>(10);
    private MonoBehaviour currentCoroutineWorker;
    /// <summary>
    /// Holds only coroutines that are still waiting; each one removes its own key once it has
    /// started playback.
    /// </summary>
    private readonly Dictionary<int, IEnumerator> activeAnimations = new Dictionary<int, IEnumerator>();
    private int animationIndex;
    /// <summary>
    /// When set, each animator also gets Play(0) before its delay, along with the start speed.
    /// </summary>
    private bool needPlayEmptyStateOnStart;

    public AnimatorUtilityGrabber()
    {

    }

    public AnimatorUtilityGrabber(bool playEmptyStateOnStart)
    {
        needPlayEmptyStateOnStart = playEmptyStateOnStart;
    }

    public AnimatorUtilityGrabber GrabAnimationsFromObject(GameObject obj, bool destroyAfterGrab = false, float initialSpeed = 0f)
    {
        if (obj == null)
        {
            return this;
        }
        var utils = obj.GetComponentsInChildren<AnimatorUtility>(true);
        foreach (AnimatorUtility util in utils)
        {
            // These are the same entry instances the AnimatorUtility holds, and grabbing an object
            // twice adds its entries twice.
            animations.AddRange(util.AnimatedObjects);
            foreach (AnimatorUtility.AnimatedObject animObj in util.AnimatedObjects)
            {
                animObj.ForEachAnimator((animator) => { animator.speed = initialSpeed; });
            }
            if (destroyAfterGrab)
            {
                // Only the component is removed; its GameObject and the animators stay.
                MonoBehaviour.Destroy(util);
            }
        }

        return this;
    }

    public void PlayGrabbedAnimations(MonoBehaviour coroutineWorker, float speed = 1f, float delayOffset = 0f, float startSpeed = 0f)
    {
        if (coroutineWorker == null)
        {
            return;
        }
        // Stopping first means a second call restarts every entry instead of running two sets at
        // once.
        StopAllAnimations();
        currentCoroutineWorker = coroutineWorker;
        foreach (AnimatorUtility.AnimatedObject animObj in animations)
        {
            // The index is never reset, so keys stay unique across calls and Add does not hit a
            // duplicate.
            animationIndex++;
            IEnumerator anim = PlayAnimationOfObject(animObj, animationIndex, speed, delayOffset, startSpeed);
            activeAnimations.Add(animationIndex, anim);
            coroutineWorker.StartCoroutine(anim);
        }
    }

    public void ClearAnimations()
    {
        StopAllAnimations();
        animations.Clear();
    }

    public void StopAllAnimations()
    {
        if (currentCoroutineWorker != null)
        {
            foreach (KeyValuePair<int, IEnumerator> pair in activeAnimations)
            {
                currentCoroutineWorker.StopCoroutine(pair.Value);
            }
            currentCoroutineWorker = null;
        }
        activeAnimations.Clear();
    }


    private IEnumerator PlayAnimationOfObject(AnimatorUtility.AnimatedObject obj, int animIndex, float speed, float delayOffset, float startSpeed)
    {
        obj.ForEachAnimator(a =>
        {
            if (needPlayEmptyStateOnStart)
            {
                a.Play(0);
            }
            a.speed = startSpeed;
        });
        yield return new WaitForSeconds(obj.Delay + delayOffset);    // Определяем задержку анимаций
        obj.ForEachAnimator(a =>
        {
            a.speed = speed;
            // Plays from normalized time 0, unlike AnimatorUtility, which uses the entry's Time,
            // and relies on StateHash having been filled by RefreshStateHash.
            if (a.HasState(0, obj.StateHash)) a.Play(obj.StateHash, 0, 0);  // Воспроизведение анимации
        });
        // Reached only if the coroutine was not stopped; after this, StopAllAnimations no longer
        // touches the entry.
        activeAnimations.Remove(animIndex);
    }
}
