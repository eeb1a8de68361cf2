/*
 * On leaving the state, destroys the assigned GameObject; if none is set, it destroys the
 * animator's own GameObject one frame later.
 */
using System.Collections;
using UnityEngine;

public sealed class DestroyAtEnd : StateMachineBehaviour
{
    [SerializeField]
    GameObject gameObject;
    public GameObject GameObject { get { return gameObject; } set { gameObject = value; } }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
        else
        {
            // A StateMachineBehaviour has no StartCoroutine of its own, so the delayed destroy
            // runs through Coroutiner.
            Coroutiner.StartCoroutine(DestroyAtNextFrame(animator));
        }
    }

    private static IEnumerator DestroyAtNextFrame(Animator animator)
    {
        yield return null;
        if (animator != null)
        {
            Destroy(animator.gameObject);
        }
    }
}
