/*
 * Base for visuals that wait delayBeforeShow seconds after activation and then call OnShow. A
 * repeated activation stops the pending wait and calls OnCancel before starting a new one.
 */
using UnityEngine;
using System.Collections;

namespace Battle.Visual
{
  public class AbilityActiveIdleVisual : AbilityActiveVisual
  {
    [SerializeField] protected float delayBeforeShow;

    public Vector3 Point { get; set; }

    [SerializeField] Vector3 testPoint = new Vector3(4, 7, 0);

    IEnumerator activeAnimation;

    /// <summary>
    /// Ignores isEnemy and always passes false on.
    /// </summary>
    public override void TestExecute(bool isEnemy)
    {
      Point = testPoint;
      base.TestExecute(false);
    }

    protected override void OnActivate()
    {
      base.OnActivate();

      if (this.activeAnimation != null)
      {
        StopCoroutine(this.activeAnimation);
        this.activeAnimation = null;
        OnCancel();
      }

      StartCoroutine(this.activeAnimation = this.ShowWithDelay(delayBeforeShow));
    }

    protected virtual void OnCancel ()
    {
    }

    protected virtual void OnShow ()
    {
    }

    IEnumerator ShowWithDelay (float delay)
    {
      // Counts down by frame time. With a delay of zero or less, OnShow runs inside the
      // StartCoroutine call itself.
      while (delay > 0)
      {
        delay -= Time.deltaTime;
        yield return null;
      }
      OnShow();
      this.activeAnimation = null;
    }
  }
}
