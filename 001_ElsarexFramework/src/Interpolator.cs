/*
 * Frame-driven tweening: each Update advances a normalized timer, shapes the progress by play mode
 * and hands it to a subclass to apply. Subscribers registered at progress points fire as the timer
 * crosses them. InterpolatorSingleFunction passes the progress through one curve before calling
 * Interpolate.
 */
using System;
using UnityEngine;

namespace Elsarex.Framework {
	public abstract class Interpolator : MonoCachedGeneric<Interpolator> {
		public enum PlayMode  {
			Once,
			Loop,
			PingPong
		}
		
		[SerializeField]
		public float time = 1;

		[SerializeField]
		private PlayMode playMode;
		
		[SerializeField]
		public bool unscaledDeltaTime = false;
		[SerializeField]
		public bool invertDirection = false;

		[SerializeField]
		private bool playOnAwake = false;
		
		private bool isActive = false;

		private PublisherTimeEvent timePublisher = new PublisherTimeEvent();

		public PlayMode Mode {
			get{
				return playMode;
			}
			set{
				playMode = value;
				
				switch(playMode){
				case PlayMode.Loop: 
				case PlayMode.PingPong:
					timePublisher.Loop = true;
					break;
				default:
					timePublisher.Loop = false;
					break;
				}
			}
		}
		
		public bool IsActive {
			get {
				return isActive;
			}
			private set {
				isActive = value;
				// Disabling the component stops Unity from calling Update while the tween is
				// paused or finished.
				this.enabled = isActive;
			}
		}

		void Update(){
			if(IsActive){
				float timeDelta;
				if(unscaledDeltaTime){
					timeDelta = Time.unscaledDeltaTime;
				}else{
					timeDelta = Time.deltaTime;
				}
				// The timer's interval is 1, so each step is a fraction of the duration: with time
				// 2, a 0.016 s frame advances 0.008. A duration of zero jumps to the end in one
				// frame.
				timeDelta = time != 0? timeDelta / time : 1;

				UpdateValue(timePublisher.UpdateTimer(timeDelta));
			}
		}
		
		public void Play(){
			timePublisher.ResetTimer();
			// Applies the start value at once instead of waiting for the next Update.
			UpdateValue(timePublisher.UpdateTimer(0));
			
			IsActive = true;
		}

		public void Unpause(){
			IsActive = true;
		}

		public void Pause(){
			IsActive = false;
		}

		public void ForceToEnd(){
			UpdateValue(timePublisher.ForceToEnd());
		}
		
		public void Unsubscribe(float t, object subscriber){
			timePublisher.Unsubscribe(t, subscriber);
		}
		
		public void Subscribe<E>(float t, ISubscriber<float, E> subscriber, E eventID){
			timePublisher.Subscribe(t, subscriber, eventID);
		}
				
		public void Unsubscribe(object subscriber){
			timePublisher.Unsubscribe(subscriber);
		}
		
		public void ClearSubscrubers(){
			timePublisher.ClearSubscrubers();
		}

		protected override void Awake () {
			base.Awake();
			IsActive = false;
			// The serialized playMode skips the setter, so it is pushed through here to set the
			// timer's Loop flag.
			Mode = playMode;
			
			if(playOnAwake){
				Play();
			}
		}

		private void UpdateValue(float t){
			switch(playMode){
			case PlayMode.PingPong:
				// Goes up and back within one cycle: 0.25 and 0.75 both map to 0.5, and 0.5 maps
				// to 1.
				if(t > 0.5f){
					t = 1 -  (t - 0.5f) * 2f;
				}else{
					t *= 2;
				}
				break;
			default:
				// Loop mode also reaches this branch, but its wrapped timer stays below 1, so only
				// Once stops here.
				if(t >= 1){
					IsActive = false;
				}
				break;
			}
			
			EvaluateFunction(t);
		}

		protected abstract void EvaluateFunction(float t);
	}

	public abstract class InterpolatorSingleFunction : Interpolator {
		[SerializeField]
		private FunctionMono functionPrefab;

		protected abstract void Interpolate(float f);
		
		public Function function = new FunctionLinear();

		protected override void Awake (){
			base.Awake ();
			
			// The component's curve replaces the default linear curve only when it actually
			// returns one.
			if(functionPrefab != null){
				Function function = functionPrefab.GetFunction();
				if(function != null){
					this.function = function;
				}
			}
		}

		protected override void EvaluateFunction (float t){
			if(invertDirection){
				Interpolate(function.EvaluateInverse(t));
			}else{
				Interpolate(function.Evaluate(t));
			}
		}
	}
}
