/*
 * Routes touch input to ScreenTouchReceiver components under each finger while the router is
 * activated. For each touch, receivers locked to that finger are asked first, then receivers found
 * by raycasting through the registered Views, or through the main camera if there are none. Each
 * receiver's feedback decides whether later receivers and touches are reached. Per-finger sets of
 * last frame's hits produce Enter, Stay and Out, and locked receivers get End when their touch
 * finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using Elsarex.Framework.Input;

namespace Elsarex.Framework {
	public static class ScreenTouchRaycaster {

		public struct RaycastData {

			public int FingerId {get; private set;}
			public RaycastEvent RaycastEvent {get; private set;}

			public RaycastData(int fingerId, RaycastEvent raycastEvent) : this() {
				FingerId = fingerId;
				RaycastEvent = raycastEvent;
			}
		}

		public enum RaycastEvent{
			Enter, Out, Stay, End, Lock, LockOut
		}

		private static ScreenTouchSubscriber subscriber = new ScreenTouchSubscriber();
		private static int deactivateCounter = 0;

		/// <summary>
		/// A counter of 1 means subscribed, and a negative counter counts surplus Deactivate calls.
		/// From 1, two Deactivates leave -1, so the first Activate only returns it to 0 and the
		/// second subscribes.
		/// </summary>
		public static void Activate(){
			if(deactivateCounter == 0){
				ScreenTouchManager.Subscribe(subscriber);
				deactivateCounter = 1;
			}else if(deactivateCounter < 0){
				deactivateCounter++;
			}
		}

		public static void Deactivate(){
			if(deactivateCounter == 1){

				ScreenTouchManager.UnSubscribe(subscriber);
				deactivateCounter = 0;
			}else{
				deactivateCounter--;
			}
		}

		private class ScreenTouchSubscriber : ISubscriberDataOnly<ScreenTouchData> {
			static Dictionary<int, Queue<ScreenTouchReceiver>> lockDic = new Dictionary<int, Queue<ScreenTouchReceiver>>();
			static HashSet<ScreenTouchReceiver> lockBuffer = new HashSet<ScreenTouchReceiver>();

			static SortedList<int, HashSet<ScreenTouchReceiver>> prevHitList = new SortedList<int, HashSet<ScreenTouchReceiver>>();

			static List<ScreenTouchReceiver> bufferList = new List<ScreenTouchReceiver>();

			#region ISubscriberDataOnly implementation

			void ISubscriberDataOnly<ScreenTouchData>.Event (ScreenTouchData eventData){
				ScreenTouchReceiver.FeedbackData feedback = new ScreenTouchReceiver.FeedbackData(ScreenTouchReceiver.Feedback.Continue, false);
				for(int i = 0, iend = eventData.TouchCount; i < iend; i++){
					ScreenTouch touch = eventData[i];
					int fingerId = touch.FingerId;

					lockBuffer.Clear();

					Queue<ScreenTouchReceiver> lockUnit;
					if(lockDic.TryGetValue(fingerId, out lockUnit)){
						// The count is fixed before the loop, so receivers re-enqueued here are
						// not revisited in this touch. While feedback is Continue, each receiver
						// gets Lock and stays queued only if it asks to lock again; after a Break
						// or BreakAll, the rest get LockOut and leave the queue.
						for(int j = 0, jend = lockUnit.Count; j < jend; j++){
							ScreenTouchReceiver receiver = lockUnit.Dequeue();
							switch(feedback.Feedback){
							case ScreenTouchReceiver.Feedback.Continue:
								feedback = receiver.ScreenTouchRaycastEvent(new RaycastData(fingerId, RaycastEvent.Lock), ref eventData);
								if(feedback.Lock){
									lockUnit.Enqueue(receiver);
								}
								break;
							case ScreenTouchReceiver.Feedback.Break:
							case ScreenTouchReceiver.Feedback.BreakAll:
								receiver.ScreenTouchRaycastEvent(new RaycastData(fingerId, RaycastEvent.LockOut), ref eventData);
								break;
							}

							// Marks the receiver as handled so that the raycast below skips it.
							lockBuffer.Add(receiver);
						}
					}

					HashSet<ScreenTouchReceiver> prevHit;
					if(!prevHitList.TryGetValue(touch.FingerId, out prevHit)){
						prevHit = new HashSet<ScreenTouchReceiver>();
						prevHitList.Add(touch.FingerId, prevHit);
					}

					if(feedback.Feedback == ScreenTouchReceiver.Feedback.Continue){
						RaycastHit[] hitArray = View.RaycastViewsAll(touch.Position);
						// Null only when no View is registered; touch.Position is then read as a
						// viewport point.
						if(hitArray == null) {
							Ray ray = Camera.main.ViewportPointToRay(touch.Position);
							hitArray = Physics.RaycastAll(ray);
						}

						for(int j = 0, jend = hitArray.Length; j < jend; j++){
							ScreenTouchReceiver receiver = hitArray[j].collider.GetComponent<ScreenTouchReceiver>();
							if(receiver == null || lockBuffer.Contains(receiver)){
								continue;
							}

							if(feedback.Feedback != ScreenTouchReceiver.Feedback.Continue){
								break;
							}

							RaycastEvent raycastEvent = RaycastEvent.Enter;
							// A receiver hit last frame gets Stay, or Out or End when the touch
							// was cancelled or ended. Removing it leaves prevHit holding only the
							// receivers no longer under the finger.
							if(prevHit.Contains(receiver)){
								raycastEvent = RaycastEvent.Stay;
								switch(touch.Phase){
								case ScreenTouchPhase.Canceled:
									raycastEvent = RaycastEvent.Out;
									break;
								case ScreenTouchPhase.Ended:
									raycastEvent = RaycastEvent.End;
									break;
								}
								prevHit.Remove(receiver);
							}

							feedback = receiver.ScreenTouchRaycastEvent(new RaycastData(fingerId, raycastEvent), ref eventData);

							// Locking receivers move to the finger's lock queue and are no longer
							// tracked for Enter and Stay.
							if(feedback.Lock){
								Queue<ScreenTouchReceiver> lockedQueue;
								if(!lockDic.TryGetValue(fingerId, out lockedQueue)){
									lockedQueue = new Queue<ScreenTouchReceiver>();
									lockDic.Add(fingerId, lockedQueue);
								}
								lockedQueue.Enqueue(receiver);
							}else{
								bufferList.Add(receiver);
							}
						}
					}

					foreach(ScreenTouchReceiver receiver in prevHit){
						receiver.ScreenTouchRaycastEvent(new RaycastData(fingerId, RaycastEvent.Out), ref eventData);
					}

					prevHit.Clear();

					// Active touches carry this frame's non-locking hits into the next frame. A
					// finished touch empties its lock queue with End and sends Out to each
					// buffered receiver, after whatever event that receiver got in the hit loop.
					switch(touch.Phase){
					case ScreenTouchPhase.Began:
					case ScreenTouchPhase.Stationary:
					case ScreenTouchPhase.Moved:
						for(int j = 0, jend = bufferList.Count;  j < jend; j++){
							prevHit.Add(bufferList[j]);
						}
						break;
					default:
						if(lockDic.TryGetValue(fingerId, out lockUnit)){
							while(lockUnit.Count > 0){
								ScreenTouchReceiver receiver = lockUnit.Dequeue();
								receiver.ScreenTouchRaycastEvent(new RaycastData(fingerId, RaycastEvent.End), ref eventData);
							}
						}

						for(int j = 0, jend = bufferList.Count; j < jend; j++){
							bufferList[j].ScreenTouchRaycastEvent(new RaycastData(fingerId, RaycastEvent.Out), ref eventData);
						}
						break;
					}
					bufferList.Clear();

					// BreakAll carries into the remaining touches: their raycasts are skipped and
					// their locked receivers get LockOut.
					if(feedback.Feedback != ScreenTouchReceiver.Feedback.BreakAll){
						feedback = new ScreenTouchReceiver.FeedbackData(ScreenTouchReceiver.Feedback.Continue, false);
					}
				}
			}
			
			#endregion
		}
	}
}
