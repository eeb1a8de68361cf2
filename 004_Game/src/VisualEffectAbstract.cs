/*
 * Base for pooled visual effects that fly from a start point to an end point along a Bezier curve
 * while scaling by a curve. A PlayTransition overload records where the ends come from.
 * ReplayTransitionWorker then cancels any running flight and starts the TransitionWorker
 * coroutine. The coroutine reads the ends each frame, calls the overridable position, scale and
 * rotation steps, and finishes by invoking the callback and Acquire. Effects are pooled by
 * EffectType through Key, and a shared static list follows the pool's acquire and release events.
 */
using Elsarex.Framework;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class VisualEffectAbstract : PoolItemDictionary<VisualEffectAbstract.EffectType, VisualEffectAbstract>
{
	public enum EffectType
	{
		Unknown = 0,
		Experience = 1,
		Coin = 2,
	}

	/// <summary>
	/// A mutable holder whose Position is read again every frame, so a caller can move an end point
	/// during a flight.
	/// </summary>
	public class PositionWrapper
	{
		public PositionWrapper()
		{
			Position = Vector3.zero;
		}

		public PositionWrapper(Vector3 value)
		{
			Position = value;
		}

		public Vector3 Position { get; set; }
	}

	// ===========================================================
	// Constants
	// ===========================================================

	// ===========================================================
	// Fields
	// ===========================================================

	[SerializeField]
	protected float transitionSpeed = 1f;

	[SerializeField]
	protected AnimationCurve transitionCurve;

	[SerializeField]
	protected AnimationCurve scaleCurve;

	[SerializeField]
	protected Vector3 bezierDirectionStart = Vector3.right;

	[SerializeField]
	protected Vector3 bezierDirectionEnd = Vector3.right;

	/// <summary>
	/// Shared by all effect types; only PoolEventInternal adds to it or removes from it.
	/// </summary>
	protected static List<VisualEffectAbstract> activeEffectsList = new List<VisualEffectAbstract>();

	protected CompoundSpriteAdvanced sprite;

	protected IEnumerator transitionWorker;

	protected Vector3 startPoint = Vector3.zero;

	protected Vector3 endPoint = Vector3.zero;

	protected Transform startTransform;

	protected Transform endTransform;
	
	protected PositionWrapper startPointRef;

	protected PositionWrapper endPointRef;

	protected float transitionTime;

	/// <summary>
	/// Stored for each flight and called once, with Done or Cancelled, then cleared together with
	/// userDataRef.
	/// </summary>
	protected OnTransitionEnd onTransitionEndCallback;

	protected object userDataRef;

	// ===========================================================
	// Constructors
	// ===========================================================

	// ===========================================================
	// Getters & Setters
	// ===========================================================

	/// <summary>
	/// External control for Time.deltaTime or Time.unscaledDeltaTime.
	/// </summary>
	public bool UseUnscaledDeltaTime { get; set; }

	protected virtual Vector3 BezierDirectionStart { get { return bezierDirectionStart; } }

	protected virtual Vector3 BezierDirectionEnd { get { return bezierDirectionEnd; } }

	/// <summary>
	/// Returns its input unchanged; Transform ends pass through it every frame.
	/// </summary>
	public static Vector3 ConvertGamePositionToUI(Vector3 positionInGameView)
	{
		return positionInGameView;
	}

    /// <summary>
    /// Seconds per flight, in scaled or unscaled time: transitionSpeed 2 gives 0.5.
    /// </summary>
    public float AnimationLength { get { return 1f / transitionSpeed; } }

	// ===========================================================
	// Methods for\from SUPERCLASS
	// ===========================================================

	// ===========================================================
	// Methods
	// ===========================================================

	public delegate void OnTransitionEnd(TransitionResult result, Vector3 endPosition, object userData);
	public enum TransitionResult
	{
		Done = 0,
		Cancelled = 1
	}

	public virtual void PlayTransition(Vector3 start, Vector3 end, OnTransitionEnd transitionEndcallback = null, object userData = null)
	{
		// Each overload clears the sources it does not use, because TransitionWorker prefers a
		// PositionWrapper, then a Transform, then the fixed point.
		startTransform = endTransform = null;
		startPointRef = endPointRef = null;
		startPoint = start;
		endPoint = end;
		ReplayTransitionWorker(transitionEndcallback, userData);
	}

	public virtual void PlayTransition(PositionWrapper start, PositionWrapper end, OnTransitionEnd transitionEndcallback = null, object userData = null)
	{
		startTransform = endTransform = null;
		// The fixed startPoint and endPoint keep their older values here; the wrappers override
		// them.
		startPointRef = start;
		endPointRef = end;

		ReplayTransitionWorker(transitionEndcallback, userData);
	}
	
	public virtual void PlayTransition(Transform start, Transform end, OnTransitionEnd transitionEndcallback = null, object userData = null)
	{
		startPointRef = endPointRef = null;
		startTransform = start;
		endTransform = end;

		ReplayTransitionWorker(transitionEndcallback, userData);
	}

	public virtual void PlayTransition(Vector3 start, Transform end, OnTransitionEnd transitionEndcallback = null, object userData = null)
	{
		startPointRef = endPointRef = null;
		startTransform = null;
		endTransform = end;
		startPoint = start;
		
		ReplayTransitionWorker(transitionEndcallback, userData);
	}

	public virtual void PlayTransition(Transform start, Vector3 end, OnTransitionEnd transitionEndcallback = null, object userData = null)
	{
		startPointRef = endPointRef = null;
		startTransform = start;
		endTransform = null;
		endPoint = end;

		ReplayTransitionWorker(transitionEndcallback, userData);
	}

	public void StopTransition()
	{
		ForceStopTransitionWorker(true);
	}

	// ===========================================================
	// MonoBehaviour methods
	// ===========================================================

	protected virtual void Awake()
	{
		base.Awake();
		gameObject.layer = Constants.LayersInt.UI;
		// StartTransition and ProcessTransition write to this component, so the object needs a
		// CompoundSpriteAdvanced.
		sprite = GetComponent<CompoundSpriteAdvanced>();
	}

	protected virtual void OnDestroy()
	{

	}

	// ===========================================================
	// Protected methods
	// ===========================================================

	protected virtual void StartTransition()
	{
		transitionTime = 0f;
		sprite.Scale = Vector2.one;
	}

	protected virtual Vector3 CalculatePosition(Vector3 a, Vector3 b, float t)
	{
		t = transitionCurve == null ? t : transitionCurve.Evaluate(t);
		// The control points are the ends shifted by the Bezier directions; with both left at
		// Vector3.right, each sits one unit to the right of its end.
		Vector3 start = a + BezierDirectionStart;
		Vector3 end = b + BezierDirectionEnd;

		return BezierTool.CalculateBezier(a, start, end, b, t);
	}

	protected virtual Vector2 CalculateScale(Vector3 a, Vector3 b, float t)
	{
		// Without a scaleCurve the scale equals t, so it grows from 0 to 1.
		float scale = scaleCurve == null ? t : scaleCurve.Evaluate(t);
		return new Vector2(scale, scale);
	}

	protected virtual Quaternion CalculateRotation(Vector3 a, Vector3 b, float t)
	{
		return Quaternion.identity;
	}

	protected virtual void ProcessTransition(Vector3 a, Vector3 b)
	{
		selfTransform.position = CalculatePosition(a, b, transitionTime);
		sprite.Scale = CalculateScale(a, b, transitionTime);
		sprite.Rotation = CalculateRotation(a, b, transitionTime);
	}

	protected virtual void OnStopTransition()
	{

	}

	/// <param name="acquire">If true, pool Acquiring will be applied to this effect.</param>
	protected void ForceStopTransitionWorker(bool acquire)
	{
		if (transitionWorker != null)
		{
			// OnStopTransition runs before the coroutine stops, and the cancelled callback
			// receives the position the effect had reached.
			OnStopTransition();
			StopCoroutine(transitionWorker);
			transitionWorker = null;

			if (onTransitionEndCallback != null)
			{
				onTransitionEndCallback( TransitionResult.Cancelled, selfTransform.position, userDataRef );
				onTransitionEndCallback = null;
				userDataRef = null;
			}
		}

		// Acquire runs even when no flight was playing.
		if (acquire) Acquire();
	}

	protected void ReplayTransitionWorker(OnTransitionEnd transitionEndcallback, object userData)
	{
		// Stopping before the new callback is stored means the previous caller, not the new one,
		// receives Cancelled.
		ForceStopTransitionWorker(false);
		onTransitionEndCallback = transitionEndcallback;
		userDataRef = userData;
		
		StartTransition();
		
		transitionWorker = TransitionWorker();
		StartCoroutine(transitionWorker);
	}

	protected IEnumerator TransitionWorker()
	{
		// These local copies start from the fixed points and are replaced each frame by a wrapper
		// or Transform end.
		var startPoint = this.startPoint;
		var endPoint = this.endPoint;

		bool needBreak = false;

		while (transitionTime <= 1f)
		{
			if (startPointRef != null) startPoint = startPointRef.Position;
			else if (startTransform != null) startPoint = ConvertGamePositionToUI(startTransform.position);
			
			if (endPointRef != null) endPoint = endPointRef.Position;
			else if (endTransform != null) endPoint = ConvertGamePositionToUI(endTransform.position);
      
			ProcessTransition(startPoint, endPoint);
			
			// needBreak lets one more frame draw at exactly t = 1 after the time is clamped, and
			// then leaves the loop.
			if (needBreak) break;

			// At 60 frames per second and transitionSpeed 1, t rises by about 0.0167 each frame.
			transitionTime += (UseUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime) * transitionSpeed;

			if (transitionTime >= 1f) 
			{
				transitionTime = 1f;
				needBreak = true;
			}

			yield return null;
		}

		selfTransform.position = endPoint;
		// Cleared before the callback, so a ForceStopTransitionWorker call made from inside it
		// finds no flight running.
		transitionWorker = null;
	  
		if (onTransitionEndCallback != null)
		{
			onTransitionEndCallback( TransitionResult.Done, selfTransform.position, userDataRef );
			onTransitionEndCallback = null;
			userDataRef = null;
		}
      
		OnStopTransition();
		Acquire();
	}

		// ===========================================================
	// Pool System
	// ===========================================================

	protected override void PoolEventInternal(PoolEvent poolEvent)
	{
		switch (poolEvent)
		{
			case PoolEvent.AfterAcquire:
				
				activeEffectsList.Add(this);
				
				break;
			case PoolEvent.AfterRelease:
				
				activeEffectsList.Remove(this);
				
				break;
		}
	}

	/// <summary>
	/// The base key is Unknown, and the setter ignores any value.
	/// </summary>
	public override VisualEffectAbstract.EffectType Key { get { return VisualEffectAbstract.EffectType.Unknown; } protected set {} }

	private static void CancelAllEffects()
	{
		// A copy is iterated because each Acquire may reach PoolEventInternal, which edits
		// activeEffectsList.
		var copyOfList = new List<VisualEffectAbstract>( activeEffectsList );
		
		foreach (var activeEffect in copyOfList)
		{
			activeEffect.ForceStopTransitionWorker(true);
		}
	}
}
