/*
 * Ends a battle icon effect from its animator state: once the state's normalized time reaches 15,
 * the animator's object is destroyed, and any child particle systems are first handed over to the
 * battle screen.
 */
using UnityEngine;

public class AnimatorStateBattleIconEffectEnd : StateMachineBehaviour
{
	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (stateInfo.normalizedTime >= 15.0f)
		{
			var animatorGameObject = animator.gameObject;

			var stateBattle = StateManager.Current as StateBattle;
			if (stateBattle != null && stateBattle.BattleScreen != null)
			{
				var systems = animatorGameObject.GetComponentsInChildren<ParticleSystem>();
				foreach (var system in systems)
				{
					system.gameObject.AddComponent<ParticleSystemAutoDestroy>();
					// World position is kept, so the particles finish where they were.
					system.transform.SetParent(stateBattle.BattleScreen.transform, true);
				}
			}

			Destroy(animatorGameObject);
		}
	}
}
