/*
 * At Start, finds every AnimatorsCooperation behaviour on Animator whose Tag equals CooperationTag
 * and points it at Another, so their events write to that second animator.
 */
using UnityEngine;

public sealed class AnimatorsCooperationHelper : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Animator another;
    [SerializeField]
    private string cooperationTag = string.Empty;

    public Animator Animator { get { return animator; } set { animator = value; } }
    public Animator Another { get { return another; } set { another = value; } }
    public string CooperationTag { get { return cooperationTag; } set { cooperationTag = value; } }

    private void Start()
    {
        // This check runs only in Start, so setting the properties later does not relink anything;
        // an empty tag matches behaviours left with the default empty Tag.
        if (animator != null && another != null && cooperationTag != null)
        {
            AnimatorsCooperation[] behaviors = animator.GetBehaviours<AnimatorsCooperation>();
            foreach (AnimatorsCooperation behavior in behaviors)
            {
                if (behavior.Tag == cooperationTag)
                {
                    behavior.AnotherAnimator = another;
                }
            }
        }
    }
}
