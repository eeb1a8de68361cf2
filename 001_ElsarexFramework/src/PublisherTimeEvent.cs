/*
 * Timer that adds up elapsed time to TimeInterval, clamping or wrapping it by Loop, and fires the
 * subscribers registered at time keys as the timer crosses them. Each key has one publisher, whose
 * fired flag marks it as sent in the current cycle. nextEventIndex and nextEventTime point at the
 * next unsent key and are recomputed whenever isModified is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elsarex.Framework {
	public class PublisherTimeEvent {
		class TimeEventPublisher<T> : PublisherMass<T> {
			public bool fired;
			public override void Send (T eventData){
				
				fired = true;
				base.Send(eventData);
			}
		}
		
		public float TimeInterval {get; set;}
		public bool Loop {get; set;}

		private LpSortedList<float, TimeEventPublisher<float>> eventOp = new LpSortedList<float, TimeEventPublisher<float>>();
		
		private bool isModified = true;
		private int nextEventIndex;
		private float nextEventTime;
		private List<int> eventIndexList = new List<int>(0);

		private float timeElapsed = 0;
		/// <summary>
		/// Starting at MaxValue makes the first CheckEvent see a backwards move, which resets the
		/// timer.
		/// </summary>
		private float prevT = float.MaxValue;
		
		public PublisherTimeEvent()
			:this(1){}

		public PublisherTimeEvent(float timeInterval){
			TimeInterval = timeInterval;
		}

		public float UpdateTimer(){
			return UpdateTimer(Time.deltaTime);
		}

		public float UpdateTimerUnScaled(){
			return UpdateTimer(Time.unscaledDeltaTime);
		}

		public float UpdateTimer(float timeDelta){

			timeElapsed += timeDelta;
			
			if(timeElapsed >= TimeInterval){
				if(Loop){
					timeElapsed %= TimeInterval;
					float elapsed = timeElapsed;
					// Fires the rest of the cycle before the wrap. With interval 1, elapsed 0.9
					// plus 0.2 wraps to 0.1: events up to 1 fire here, then the check below sees
					// 0.1 < 1, resets and fires the events up to 0.1.
					CheckEvent(TimeInterval);
					timeElapsed = elapsed;
				}else{
					timeElapsed = TimeInterval;
				}
			}

			float currentTime = timeElapsed;
			CheckEvent(timeElapsed);
			return currentTime;
		}

		public void CheckEvent(float t){
			
			float modT = t % TimeInterval;
			// An exact nonzero multiple counts as the end of the cycle, not its start: t=1 with
			// interval 1 gives 1.
			if(modT == 0 && t != 0){
				modT = TimeInterval;
			}

			if(modT < prevT){
				float elapsed = timeElapsed;
				ResetTimer();
				timeElapsed = elapsed;
			}else{
				prevT = modT;
			}


			if(isModified){
				FindNextTime(modT);
			}

			// Due indices are gathered first and sent afterwards, each with its key as the event
			// data.
			if(modT >= nextEventTime){
				eventIndexList.Clear();
				CheckEventRecursively(modT);

				List<TimeEventPublisher<float>> valueList = eventOp.Values;
				List<float> keyList = eventOp.Keys;
				
				for(int i = 0, iend = eventIndexList.Count; i < iend; i++){
					valueList[eventIndexList[i]].Send(keyList[eventIndexList[i]]);
				}
			}
		}
		

		private void CheckEventRecursively(float t){
			if(isModified){
				FindNextTime(t);
			}

			if(t >= nextEventTime){
				int current = nextEventIndex;
				
				List<float> keyList = eventOp.Keys;
				List<TimeEventPublisher<float>> valueList = eventOp.Values;

				valueList[current].fired = true;
				
				// Steps to the following key without checking its fired flag. Past the last key,
				// the time becomes MaxValue, which ends the recursion.
				nextEventIndex++;
				if(nextEventIndex >= keyList.Count){
					nextEventIndex = -1;
					nextEventTime = float.MaxValue;
				}else{
					nextEventTime = keyList[nextEventIndex];
				}

				eventIndexList.Add(current);

				CheckEventRecursively(t);
			}
		}

		private void FindNextTime(float t){

			List<TimeEventPublisher<float>> valueList = eventOp.Values;
			List<float> keyList = eventOp.Keys;

			nextEventIndex = -1;
			nextEventTime = float.MaxValue;
			for(int i = 0, iend = keyList.Count; i < iend; i++){
				// Finds the first unfired key at or after t. If there is none, the index stays -1
				// and the time stays MaxValue, so nothing is due.
				if(keyList[i] >= t && !valueList[i].fired){
					nextEventTime = keyList[i];
					nextEventIndex = i;
					break;
				}
			}

			isModified = false;
		}

		public float ForceToEnd(){
			timeElapsed = TimeInterval;
			CheckEvent(timeElapsed);
			
			return TimeInterval;
		}
		
		public void Subscribe<E>(float t, ISubscriber<float, E> subscriber, E eventID){
			TimeEventPublisher<float> timeEventPublisher;
			// One publisher per distinct time; subscribing again at the same time adds to that
			// publisher.
			if(eventOp.ContainsKey(t)){
				timeEventPublisher = eventOp[t];
			}else{
				timeEventPublisher = new TimeEventPublisher<float>();
				eventOp.Add(t, timeEventPublisher);
			}
			
			timeEventPublisher.Add(subscriber, eventID);
			isModified = true;
		}

		public void Unsubscribe(float t, object subscriber){
			if(eventOp.ContainsKey(t)){
				eventOp[t].Remove(subscriber);
				isModified = true;
			}
		}

		public void Unsubscribe(object subscriber){
			List<TimeEventPublisher<float>> valueList = eventOp.Values;
			for(int i = 0, iend = valueList.Count; i < iend; i++){
				valueList[i].Remove(subscriber);
			}
		}

		public void ClearSubscrubers(){
			eventOp.Clear();
			isModified = true;
		}

		public void ResetTimer(){
			List<TimeEventPublisher<float>> valueList = eventOp.Values;

			for(int i = 0, iend = valueList.Count; i < iend; i++){
				valueList[i].fired = false;
			}
			// Using -1 lets a key at 0 be found, and MinValue keeps the next check from reading as
			// a backwards move.
			FindNextTime(-1);
			prevT = float.MinValue;
			timeElapsed = 0;
		}
	}
}
