/*
 * Republishes the animator's enter and exit callbacks for this state as plain C# events that
 * scripts holding the behaviour can subscribe to; Id is an inspector-set number they can read.
 */
using System;
using UnityEngine;

public class AnimatorStateEventsListener : StateMachineBehaviour
{
    [SerializeField] private int id;
    
    public int Id { get { return id; } }
    
    public event Action OnStateEnterEvent;
    public event Action OnStateExitEvent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

		if(OnStateEnterEvent != null)
			OnStateEnterEvent();
    }

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit(animator, stateInfo, layerIndex);

		if(OnStateExitEvent != null)
			OnStateExitEvent();
	}
}
