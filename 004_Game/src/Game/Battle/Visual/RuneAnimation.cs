/*
 * Tweens a Transform's scale, position, z-rotation, or position plus a scale pulse over time,
 * driven by per-animation settings objects and shared defaults from the RuneAnimationSettings
 * singleton. Each public method starts a coroutine on a MonoBehaviour found on the same
 * GameObject, so the animation lives and dies with that component. Every coroutine follows the
 * same shape: optional delay, capture the start value, ease toward the target with an
 * AnimationCurve on each frame, set the target value at the end, then invoke the optional callback
 * with the animated transform.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
    public static class RuneAnimation{
        /// <summary>
        /// A null transform is silently ignored. Otherwise the GameObject must carry some
        /// MonoBehaviour, because GetComponent is used only to host the coroutine; additionalDelay
        /// is added to settings.Delay.
        /// </summary>
        public static void Scale(Transform transform, RuneAnimationSettings.SettingsVector3 settings,Action<Transform> onAnimationEnd = null, float additionalDelay = 0)
        {
            if (transform != null)
                transform.GetComponent<MonoBehaviour>().StartCoroutine(ScaleAnimation(transform, settings, onAnimationEnd,additionalDelay));
        }
        public static void Position(Transform transform, Vector3 position, RuneAnimationSettings.Settings settings,Action<Transform> onAnimationEnd = null, float additionalDelay = 0)
        {
            if (transform != null)
                transform.GetComponent<MonoBehaviour>().StartCoroutine(PositionAnimation(transform, position, settings, onAnimationEnd,additionalDelay));
        }
        /// <summary>
        /// Same as Position, but moves in world space via transform.position, so parent transforms
        /// do not affect the target.
        /// </summary>
        public static void PositionWorld(Transform transform, Vector3 position, RuneAnimationSettings.Settings settings,Action<Transform> onAnimationEnd = null, float additionalDelay = 0)
        {
            if (transform != null)
                transform.GetComponent<MonoBehaviour>().StartCoroutine(WorldPositionAnimation(transform, position, settings, onAnimationEnd,additionalDelay));
        }

        /// <summary>
        /// Unlike the other entry points, this one takes no additionalDelay; only settings.Delay
        /// applies.
        /// </summary>
        public static void Rotation(Transform transform, RuneAnimationSettings.SettingsFloat settings, Action<Transform> onAnimationEnd = null)
        {
            if (transform != null)
                transform.GetComponent<MonoBehaviour>().StartCoroutine(RotationAnimation(transform, settings, onAnimationEnd));

        }
        /// <summary>
        /// up selects whether the mid-animation scale peak is larger (true) or smaller (false) than
        /// the default scale.
        /// </summary>
        public static void PositionScale(Transform transform, Vector3 position, RuneAnimationSettings.SettingsPositionScale settings,bool up = false,Action<Transform> onAnimationEnd = null, float additionalDelay = 0)
        {
            if (transform != null)
                transform.GetComponent<MonoBehaviour>().StartCoroutine(PositionScaleAnimation(transform, position, settings,up, onAnimationEnd,additionalDelay));
        }
        public static void PositionScaleWorld(Transform transform, Vector3 position, RuneAnimationSettings.SettingsPositionScale settings, bool up, Action<Transform> onAnimationEnd = null, float additionalDelay = 0)
        {
            if (transform != null)
                transform.GetComponent<MonoBehaviour>().StartCoroutine(WorldPositionScaleAnimation(transform, position, settings, up, onAnimationEnd, additionalDelay));
        }

        private static IEnumerator ScaleAnimation(Transform transform, RuneAnimationSettings.SettingsVector3 settings, Action<Transform> onAnimationEnd,float additionalDelay)
        {
            // The wait is skipped entirely when the combined delay is zero or negative, so the
            // first frame of animation starts one frame later rather than after a zero-length
            // wait.
            if (settings.Delay + additionalDelay > 0)
            {
                yield return new WaitForSeconds(settings.Delay + additionalDelay);
            }
            // The start value is read after the delay, so any change made to the transform while
            // waiting becomes the new starting point.
            var from = transform.localScale;
            var delta = settings.Value - from;
           
            float time = 0;
            // A Time of zero or less skips the loop and jumps straight to the target. Otherwise
            // each iteration yields first, then advances time, so the first visible step happens a
            // frame after the start. For example, with Time 0.5 and 0.2 s frames, the ratios are
            // 0.4, 0.8 and 1.2. The last ratio runs past 1, and the snap below corrects it.
            while (time < settings.Time)
            {
                yield return null;
                transform.localScale =  from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time);
            }
            // This final assignment guarantees the exact target regardless of frame timing or the
            // curve's end value.
            transform.localScale = settings.Value;

            if (onAnimationEnd != null)
                onAnimationEnd(transform);
        }
        private static IEnumerator PositionAnimation(Transform transform, Vector3 position, RuneAnimationSettings.Settings settings, Action<Transform> onAnimationEnd, float additionalDelay = 0)
        {
            if (settings.Delay + additionalDelay > 0)
            {
                yield return new WaitForSeconds(settings.Delay + additionalDelay);
            }
            // Position moves begin by forcing the shared default scale, discarding any scale left
            // by an earlier animation.
            transform.localScale = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.DefaultScale;

            var from = transform.localPosition;
            var delta = position - from;

            float time = 0;
            while (time < settings.Time)
            {
                yield return null;
                transform.localPosition = from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time);
            }
            transform.localPosition = position;
            if (onAnimationEnd != null)
                onAnimationEnd(transform);

        }
        private static IEnumerator WorldPositionAnimation(Transform transform, Vector3 position, RuneAnimationSettings.Settings settings, Action<Transform> onAnimationEnd, float additionalDelay = 0)
        {
            if (settings.Delay + additionalDelay > 0)
            {
                yield return new WaitForSeconds(settings.Delay + additionalDelay);
            }
            transform.localScale = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.DefaultScale;

            var from = transform.position;
            var delta = position - from;

            float time = 0;
            while (time < settings.Time)
            {
                yield return null;
                transform.position = from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time);
            }
            transform.position = position;
            if (onAnimationEnd != null)
                onAnimationEnd(transform);

        }
        private static IEnumerator RotationAnimation(Transform transform, RuneAnimationSettings.SettingsFloat settings, Action<Transform> onAnimationEnd)
        {
            if (settings.Delay > 0)
            {
                yield return new WaitForSeconds(settings.Delay);
            }
            // Only z is animated, and x and y rotation are reset to zero on every frame. The start
            // angle comes from eulerAngles, which lies in [0, 360). For example, going from 350 to
            // 10 gives a delta of -340, so the rotation sweeps backward through 340 degrees.
            var from = transform.localRotation.eulerAngles.z;
            var delta = settings.Value - from;

            float time = 0;
            while (time < settings.Time)
            {
                yield return null; 
                transform.localRotation = Quaternion.Euler(0, 0, from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time));
            }
            transform.localRotation = Quaternion.Euler(0, 0, settings.Value);
            if (onAnimationEnd != null)
                onAnimationEnd(transform);
        }
        private static IEnumerator PositionScaleAnimation(Transform transform, Vector3 position, RuneAnimationSettings.SettingsPositionScale settings,bool up, Action<Transform> onAnimationEnd, float additionalDelay = 0)
        {
            if (settings.Delay + additionalDelay > 0)
            {
                yield return new WaitForSeconds(settings.Delay + additionalDelay);
            }
            var from = transform.localPosition;
            var delta = position - from;

            var scaleFrom = transform.localScale;
            var scaleTo = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.DefaultScale;
            // settings.Scale is multiplied by the default scale's x component, then mirrored
            // around the default for a downward pulse. For example, with a default of (1,1,1) and
            // Scale (1.2,1.2,1.2), the peak is 1.2 when up and 0.8 when down; with a default of
            // (2,2,2), the peak is 2.4 or 1.6.
            var scaleCenter = scaleTo + ((settings.Scale * scaleTo.x) - scaleTo) * (up ? 1f : -1f);

            var scaleDeltaCenter = scaleCenter - scaleFrom;
            var scaleDelta = scaleCenter - scaleTo;
            

            float time = 0;
            // Scale runs in two halves with a different base in each: from the current scale
            // toward the peak, then from the default scale toward the peak.
            float halfLength = settings.Time * 0.5f;

            while (time < settings.Time)
            {
                yield return null;
                
                transform.localPosition = from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time);

                // Both halves feed the full-length ratio time/settings.Time into ScaleCurve. Scale
                // reaches the peak at mid-point only if the curve returns 1 at 0.5, and ends on
                // the default scale only if it returns 0 at 1.
                if (time < halfLength)
                {
                    transform.localScale = scaleFrom + scaleDeltaCenter * settings.ScaleCurve.Evaluate(time / settings.Time);
                }
                else
                {
                    transform.localScale = scaleTo + scaleDelta * settings.ScaleCurve.Evaluate(time / settings.Time);
                }
            }
            // Only position is set exactly here; the final scale is whatever the last frame's
            // ScaleCurve evaluation produced.
            transform.localPosition = position;
            if (onAnimationEnd != null)
                onAnimationEnd(transform);
        }
        /// <summary>
        /// World-space twin of PositionScaleAnimation; position uses transform.position while the
        /// scale pulse still works on localScale.
        /// </summary>
        private static IEnumerator WorldPositionScaleAnimation(Transform transform, Vector3 position, RuneAnimationSettings.SettingsPositionScale settings, bool up, Action<Transform> onAnimationEnd, float additionalDelay = 0)
        {
            if (settings.Delay + additionalDelay > 0)
            {
                yield return new WaitForSeconds(settings.Delay + additionalDelay);
            }
            var from = transform.position;
            var delta = position - from;

            var scaleFrom = transform.localScale;
            var scaleTo = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.DefaultScale;
            // Same peak calculation as the local version, based on the singleton's DefaultScale.
            var scaleCenter = scaleTo + ((settings.Scale * scaleTo.x) - scaleTo) * (up ? 1f : -1f);

            var scaleDeltaCenter = scaleCenter - scaleFrom;
            var scaleDelta = scaleCenter - scaleTo;


            float time = 0;
            float halfLength = settings.Time * 0.5f;

            while (time < settings.Time)
            {
                yield return null;

                transform.position = from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time);

                // The split at halfLength matches the local version, so the same ScaleCurve rules
                // apply here.
                if (time < halfLength)
                {
                    transform.localScale = scaleFrom + scaleDeltaCenter * settings.ScaleCurve.Evaluate(time / settings.Time);
                }
                else
                {
                    transform.localScale = scaleTo + scaleDelta * settings.ScaleCurve.Evaluate(time / settings.Time);
                }
            }
            // As in the local variant, the world position is exact here but scale is not snapped
            // before the callback runs.
            transform.position = position;
            if (onAnimationEnd != null)
                onAnimationEnd(transform);
        }
    }
}
