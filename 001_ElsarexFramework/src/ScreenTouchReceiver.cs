/*
 * Base for touch-raycast targets: Feedback tells the raycaster to go on, stop this touch or stop
 * all touches, and Lock keeps the receiver bound to the finger.
 */
using Elsarex.Framework.Input;

namespace Elsarex.Framework {
	public abstract class ScreenTouchReceiver : MonoCachedGeneric<ScreenTouchReceiver> {
		public enum Feedback {
			Break, BreakAll, Continue
		}

		public struct FeedbackData {
			public Feedback Feedback {get; private set;}
			public bool Lock {get; private set;}

			public FeedbackData(Feedback feedback, bool lockToThis) : this() {
				Feedback = feedback;
				Lock = lockToThis;
			}
		}
		
		public abstract FeedbackData ScreenTouchRaycastEvent(ScreenTouchRaycaster.RaycastData raycastData, ref ScreenTouchData touchData);
	}
}
