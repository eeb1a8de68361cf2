/*
 * When the animator leaves this behaviour's state, writes the inspector-set value into the named
 * bool parameter, and does nothing if the name is empty.
 */
using UnityEngine;

public class AnimatorSetBoolOnEnd : StateMachineBehaviour
{
    [SerializeField] private bool value;
    [SerializeField] private string boolName = string.Empty;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!string.IsNullOrEmpty(boolName))
            animator.SetBool(boolName, value);
    }
}
