/*
 * Tweens a Transform's scale, its local or world position, its z rotation, or its position
 * together with a scale pulse. Each public entry returns when the transform is null. Otherwise it
 * starts the matching coroutine on the first MonoBehaviour found on that transform's object, so
 * the tween stops if that object is disabled or destroyed. Each coroutine first waits for its
 * delay when the delay is positive. It then records the start value and, each frame, evaluates the
 * settings curve at elapsed time divided by Time. At the end it snaps to the target and calls
 * onAnimationEnd if one was given.
 */
using System.Collections;
using System;
using UnityEngine;


namespace Battle.Visual
{
	public static class RuneAnimation
	{
		public static void Scale(Transform transform, RuneAnimationSettings.SettingsVector3 settings, Action<Transform> onAnimationEnd = null, float additionalDelay = 0f)
		{
			if(transform == null)
				return;

			// The object must carry a MonoBehaviour; otherwise GetComponent returns null and the
			// call throws.
			transform.GetComponent<MonoBehaviour>().StartCoroutine(ScaleAnimation(transform, settings, onAnimationEnd, additionalDelay));
		}

		public static void Position(Transform transform, Vector3 position, RuneAnimationSettings.Settings settings, Action<Transform> onAnimationEnd = null, float additionalDelay = 0f)
		{
			if(transform == null)
				return;
			
			transform.GetComponent<MonoBehaviour>().StartCoroutine(PositionAnimation(transform, position, settings, onAnimationEnd, additionalDelay));
		}

		public static void PositionWorld(Transform transform, Vector3 position, RuneAnimationSettings.Settings settings, Action<Transform> onAnimationEnd = null, float additionalDelay = 0f)
		{
			if(transform == null)
				return;
			
			transform.GetComponent<MonoBehaviour>().StartCoroutine(WorldPositionAnimation(transform, position, settings, onAnimationEnd, additionalDelay));
		}
		
		public static void Rotation(Transform transform, RuneAnimationSettings.SettingsFloat settings, Action<Transform> onAnimationEnd = null)
		{
			if(transform == null)
				return;
			
			transform.GetComponent<MonoBehaviour>().StartCoroutine(RotationAnimation(transform, settings, onAnimationEnd));
		}

		public static void PositionScale(Transform transform, Vector3 position, RuneAnimationSettings.SettingsPositionScale settings, bool up, Action<Transform> onAnimationEnd = null, float additionalDelay = 0f)
		{
			if(transform == null)
				return;
			
			transform.GetComponent<MonoBehaviour>().StartCoroutine(PositionScaleAnimation(transform, position, settings, up, onAnimationEnd, additionalDelay));
		}

		public static void PositionScaleWorld(Transform transform, Vector3 position, RuneAnimationSettings.SettingsPositionScale settings, bool up, Action<Transform> onAnimationEnd = null, float additionalDelay = 0f)
		{
			if(transform == null)
				return;
			
			transform.GetComponent<MonoBehaviour>().StartCoroutine(WorldPositionScaleAnimation(transform, position, settings, up, onAnimationEnd, additionalDelay));
		}

		#region IEnumerators

		static IEnumerator ScaleAnimation(Transform transform, RuneAnimationSettings.SettingsVector3 settings, Action<Transform> onAnimationEnd, float additionalDelay)
		{
			if(settings.Delay + additionalDelay > 0f)
				yield return new WaitForSeconds(settings.Delay + additionalDelay);
			
			Vector3 from = transform.localScale;
			Vector3 delta = settings.Value - from;
			
			float time = 0f;
			// The frame wait comes before each update, so the first change lands one frame later,
			// and the last frame can evaluate the curve past 1. With Time 0.5 and frames of 0.2
			// seconds, the curve is sampled at 0.4, 0.8 and 1.2, and then the scale snaps to
			// Value. A Time of 0 or less skips the loop and sets the target at once.
			while(time < settings.Time)
			{
				yield return null;
				transform.localScale = from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time);
			}
			
			transform.localScale = settings.Value;
			
			if(onAnimationEnd != null)
				onAnimationEnd(transform);
		}

		static IEnumerator PositionAnimation(Transform transform, Vector3 position, RuneAnimationSettings.Settings settings, Action<Transform> onAnimationEnd, float additionalDelay = 0f)
		{
			if(settings.Delay + additionalDelay > 0f)
				yield return new WaitForSeconds(settings.Delay + additionalDelay);
			
			// The scale jumps to DefaultScale at once, before the move starts.
			transform.localScale = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.DefaultScale;
			
			Vector3 from = transform.localPosition;
			Vector3 delta = position - from;
			
			float time = 0f;
			while(time < settings.Time)
			{
				yield return null;
				transform.localPosition = from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time);
			} 
			
			transform.localPosition = position;
			
			if(onAnimationEnd != null)
				onAnimationEnd(transform);
		}

		static IEnumerator WorldPositionAnimation(Transform transform, Vector3 position, RuneAnimationSettings.Settings settings, Action<Transform> onAnimationEnd, float additionalDelay = 0f)
		{
			if(settings.Delay + additionalDelay > 0f)
				yield return new WaitForSeconds(settings.Delay + additionalDelay);
			
			transform.localScale = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.DefaultScale;
			
			Vector3 from = transform.position;
			Vector3 delta = position - from;
			
			float time = 0f;
			while(time < settings.Time)
			{
				yield return null;
				transform.position = from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time);
			} 
			
			transform.position = position;
			
			if(onAnimationEnd != null)
				onAnimationEnd(transform);
		}

		static IEnumerator RotationAnimation(Transform transform, RuneAnimationSettings.SettingsFloat settings, Action<Transform> onAnimationEnd)
		{
			// Waits only settings.Delay, because this entry takes no extra delay.
			if(settings.Delay > 0f)
				yield return new WaitForSeconds(settings.Delay);
			
			// eulerAngles.z lies from 0 to 360 and delta is a plain difference. Going from 350 to
			// a Value of 10 therefore turns through -340 degrees.
			float from = transform.localRotation.eulerAngles.z;
			float delta = settings.Value - from;
			
			float time = 0f;
			while(time < settings.Time)
			{
				yield return null;
				transform.localRotation = Quaternion.Euler(0f, 0f, from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time));
			}
			
			transform.localRotation = Quaternion.Euler(0f, 0f, settings.Value);
			
			if(onAnimationEnd != null)
				onAnimationEnd(transform);
		}

		static IEnumerator PositionScaleAnimation(Transform transform, Vector3 position, RuneAnimationSettings.SettingsPositionScale settings, bool up, Action<Transform> onAnimationEnd, float additionalDelay = 0f)
		{
			if(settings.Delay + additionalDelay > 0f)
				yield return new WaitForSeconds(settings.Delay + additionalDelay);
			
			Vector3 from = transform.localPosition;
			Vector3 delta = position - from;

			Vector3 scaleFrom = transform.localScale;
			Vector3 scaleTo = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.DefaultScale;
			// Every component of settings.Scale is multiplied by DefaultScale.x. With DefaultScale
			// (1,1,1) and Scale (1.2,1.2,1.2), the centre is 1.2 when up is true and 0.8 when it
			// is false.
			Vector3 scaleCenter = scaleTo + (settings.Scale * scaleTo.x - scaleTo) * (up ? 1f : -1f);
			Vector3 scaleDeltaCenter = scaleCenter - scaleFrom;
			Vector3 scaleDelta = scaleCenter - scaleTo;
			
			float time = 0f, halfLength = settings.Time * .5f;
			while(time < settings.Time)
			{
				yield return null;
				transform.localPosition = from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time);
				
				// Both halves sample ScaleCurve at time over the whole Time. The first half scales
				// from the start value toward scaleCenter, and the second from DefaultScale toward
				// scaleCenter. If the curve is 1 at the midpoint and 0 at both ends, the scale
				// rises or sinks to scaleCenter and settles back to DefaultScale.
				if(time < halfLength)
				{
					transform.localScale = scaleFrom + scaleDeltaCenter * settings.ScaleCurve.Evaluate(time / settings.Time);
				}
				else
				{
					transform.localScale = scaleTo + scaleDelta * settings.ScaleCurve.Evaluate(time / settings.Time);
				}
			}
			
			// Only the position is snapped, so the scale stays at the curve's value from the last
			// frame.
			transform.localPosition = position;
			
			if(onAnimationEnd != null)
				onAnimationEnd(transform);
		}

		static IEnumerator WorldPositionScaleAnimation(Transform transform, Vector3 position, RuneAnimationSettings.SettingsPositionScale settings, bool up, Action<Transform> onAnimationEnd, float additionalDelay = 0f)
		{
			if(settings.Delay + additionalDelay > 0f)
				yield return new WaitForSeconds(settings.Delay + additionalDelay);
			
			// Same as PositionScaleAnimation, but it moves the world position while still scaling
			// in local space.
			Vector3 from = transform.position;
			Vector3 delta = position - from;
			
			Vector3 scaleFrom = transform.localScale;
			Vector3 scaleTo = SingletonMonoBehaviour<RuneAnimationSettings>.Instance.DefaultScale;
			Vector3 scaleCenter = scaleTo + (settings.Scale * scaleTo.x - scaleTo) * (up ? 1f : -1f);
			Vector3 scaleDeltaCenter = scaleCenter - scaleFrom;
			Vector3 scaleDelta = scaleCenter - scaleTo;
			
			float time = 0f, halfLength = settings.Time * .5f;
			while(time < settings.Time)
			{
				yield return null;
				transform.position = from + delta * settings.Curve.Evaluate((time += Time.deltaTime) / settings.Time);
				
				if(time < halfLength)
				{
					transform.localScale = scaleFrom + scaleDeltaCenter * settings.ScaleCurve.Evaluate(time / settings.Time);
				}
				else
				{
					transform.localScale = scaleTo + scaleDelta * settings.ScaleCurve.Evaluate(time / settings.Time);
				}
			}
			
			transform.position = position;
			
			if(onAnimationEnd != null)
				onAnimationEnd(transform);
		}

		#endregion//IEnumerators
	}
}
