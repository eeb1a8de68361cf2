/*
 * Raises OnStateEnd once when the state's normalized time first reaches 0.999, and re-arms only
 * after the reported time falls back below that mark, as on a fresh entry into the state.
 */
using System;
using UnityEngine;

public class AnimatorStateEndListener : StateMachineBehaviour
{
    [SerializeField] private int id;
    
    public int Id { get { return id; } }
    
    private bool sent;
    public event Action OnStateEnd;
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(stateInfo.normalizedTime >= 0.999f)
        {
            if(!sent)
            {
                if(OnStateEnd != null)
                {
                    OnStateEnd();
                }
                
                sent = true;
            }
        }
        else
        {
            sent = false;
        }
    }
}
