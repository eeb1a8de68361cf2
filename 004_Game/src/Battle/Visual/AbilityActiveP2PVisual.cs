/*
 * Moves an effect from StartPoint to EndPoint over time and lets subclasses hook each phase in
 * order: Prepare, an optional Wait gate checked once per frame, a delayBeforeFly pause, FlyStart,
 * Fly with each new position, and then FlyEnd, which deactivates by default. Activating again
 * while a flight is running stops that flight and calls OnEffectCancel before the new one starts.
 * StopAnimation does the same cancel without restarting.
 */
using UnityEngine;

using System.Collections;

namespace Battle.Visual
{
  public class AbilityActiveP2PVisual : AbilityActiveVisual
  {
    [SerializeField] bool bezier = true;
    [SerializeField] protected float startDirectionLength = 5f;
    [SerializeField] protected float endDirectionLength = 5f;
    [SerializeField] AnimationCurve flySpeedCurve;
    [SerializeField] protected float delayBeforeFly = 0.5f;
    [SerializeField] protected float flyTime = 1f;
    protected Vector3 bezierDirectionStart = Vector3.zero;
    protected Vector3 bezierDirectionEnd = Vector3.zero;

    public Vector3 StartPoint { get; set; }
    public Vector3 EndPoint { get; set; }

    [SerializeField] Vector3 testStartPoint = new Vector3(4, 7, 0);
    [SerializeField] Vector3 testEndPoint = new Vector3(-4, -7, 0);

    IEnumerator activeFly;

    public override void TestExecute(bool isEnemy)
    {
      StartPoint = testStartPoint;
      EndPoint = testEndPoint;
      base.TestExecute(isEnemy);
    }

    protected virtual bool Wait()
    {
      return false;
    }

    protected virtual void Prepare()
    {
    }

    protected virtual void FlyStart()
    {
    }

    protected virtual void Fly(Vector3 position)
    {
    }

    protected virtual void FlyEnd()
    {
      OnDeactivate();
    }

    protected virtual void OnEffectCancel ()
    {
      OnDeactivate();
    }

    protected override void OnActivate()
    {
      base.OnActivate();

      // Both points get depthOffset added here on every activation.
      StartPoint = new Vector3(StartPoint.x, StartPoint.y, StartPoint.z + depthOffset);
      EndPoint = new Vector3(EndPoint.x, EndPoint.y, EndPoint.z + depthOffset);
      if (activeFly != null)
      {
        StopCoroutine (this.activeFly);
        this.activeFly = null;
        OnEffectCancel();
      }

      var start = StartPoint;
      // The Bezier handles point vertically away from the ends. Example: start (4,7) and end
      // (-4,-7) give control points (4,2) and (-4,-2), so the path leaves the start downward and
      // reaches the end still moving down.
      if (start.y > EndPoint.y)
      {
        bezierDirectionStart = new Vector3(0, -startDirectionLength, 0);
        bezierDirectionEnd = new Vector3(0, endDirectionLength, 0);
      }
      else
      {
        bezierDirectionStart = new Vector3(0, startDirectionLength, 0);
        bezierDirectionEnd = new Vector3(0, -endDirectionLength, 0);
      }

      StartCoroutine(this.activeFly = FlyCoroutine());
    }

    protected void StopAnimation ()
    {
      if (this.activeFly != null)
      {
        StopCoroutine (this.activeFly);
        this.activeFly = null;
        OnEffectCancel();
      }
    }

    IEnumerator FlyCoroutine()
    {
      Prepare();
      while (Wait())
      {
        yield return null;
      }

      // Delay before fly.
      float delay = this.delayBeforeFly;
      while (delay > 0)
      {
        delay -= Time.deltaTime;
        yield return null;
      }
      FlyStart();

      // Fly.
      float flyTimeCurrent = 0;
      // On the frame where the elapsed time reaches flyTime, it is clamped, so the last Fly call
      // gets t of exactly 1 before FlyEnd. flySpeedCurve remaps that linear t to reshape the speed
      // along the path.
      while (flyTimeCurrent <= flyTime)
      {
        flyTimeCurrent += Time.deltaTime;
        bool needBreak = false;
        if (flyTimeCurrent >= flyTime)
        {
          needBreak = true;
          flyTimeCurrent = flyTime;
        }
        float t = flyTimeCurrent / flyTime;
        if (this.flySpeedCurve != null)
        {
          t = this.flySpeedCurve.Evaluate(t);
        }

        var position = Vector3.zero;
        if (this.bezier)
        {
          position = BezierTool.CalculateBezier(
            StartPoint,
            StartPoint + bezierDirectionStart,
            EndPoint + bezierDirectionEnd,
            EndPoint,
            t);
        }
        else
        {
          position = Mathf.Lerp(StartPoint, EndPoint, t);
        }
        // The interpolated z is replaced by StartPoint.z plus depthOffset on every frame.
        position.z = StartPoint.z + depthOffset;
        Fly(position);
        if (needBreak)
        {
          break;
        }
        yield return null;
      }

      FlyEnd();
      this.activeFly = null;
    }

    /// <summary>
    /// Editor gizmos mark the test start point in blue and the test end point in red.
    /// </summary>
    void OnDrawGizmos()
    {
      Gizmos.color = Color.blue;
      Gizmos.DrawCube(testStartPoint, Vector3.one * 0.1f);
      Gizmos.color = Color.red;
      Gizmos.DrawCube(testEndPoint, Vector3.one * 0.1f);
    }
  }
}
