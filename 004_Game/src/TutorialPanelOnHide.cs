/*
 * Once this animator state finishes its first play-through (normalizedTime at least 1), calls
 * Hided on the nearest TutorialPanel found walking up from the animator, once per behaviour.
 */
using UnityEngine;

public class TutorialPanelOnHide : StateMachineBehaviour {
	private bool hidden = false;

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if(!hidden && stateInfo.normalizedTime >= 1f) {
			hidden = true;

			Transform current = animator.transform;
			while(current != null) {
				TutorialPanel panel = current.GetComponent<TutorialPanel>();
				if(panel != null) {
					panel.Hided();
					return;
				}
				current = current.parent;
			}
		}
	}
}
