/*
 * Drives a tutorial angel's animator. The component stays disabled for the length of the fly-in
 * animation, then Update records once that the idle state has been reached; Hide disables it and
 * fires the out trigger.
 */
using System;
using UnityEngine;

public class TutorialAngel : MonoBehaviour
{
  [Serializable]
  struct AnimInfo
  {
    public string name;
    public float length;
  }

  [SerializeField]
  private Animator animator;

  [SerializeField]
  private AnimInfo animFly;
  [SerializeField]
  private AnimInfo animIdle;
  [SerializeField]
  private AnimInfo animOut;

  [SerializeField]
  private GameObject angelObject;

  private bool showed;

  public void Hide()
  {
    enabled = false;
    animator.SetTrigger("out");
  }

  public GameObject AngelObject
  {
    get
    {
      return angelObject;
    }
  }

  /// <summary>
  /// True when there is no animator, or when the out state has played through at least once
  /// (normalized time of 1 or more).
  /// </summary>
  public bool IsOut
  {
    get
    {
      if (animator == null)
        return true;

      var state = animator.GetCurrentAnimatorStateInfo(0);

      return state.IsName(animOut.name) && state.normalizedTime >= 1.0f;
    }
  }

  void Awake()
  {
    enabled = false;
    Coroutiner.InvokeAfterDelay(animFly.length,() =>
    {
      // Guards against the object being destroyed before the delay ends.
      if (this != null)
        enabled = true;
    });
  }

  void Update()
  {
    if (StateManager.IsSwitching)
      return;

    var state = animator.GetCurrentAnimatorStateInfo(0);
    if (state.IsName(animIdle.name) && !showed)
    {
      showed = true;
    }
  }
}
