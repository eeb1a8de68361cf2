/*
 * Repeats the base flight sequence with one difference: each position's z is left as interpolated.
 * The Bézier control points share the endpoints' z, so depth moves from StartPoint.z to EndPoint.z
 * as t advances.
 */
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveP2PVisual1 : AbilityActiveP2PVisual
    {
        protected override IEnumerator FlyCoroutine()
        {
            Prepare();

            while (Wait())
            {
                yield return null;
            }

            float delay = delayBeforeFly;

            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            FlyStart();

            float flyTimeCurrent = 0;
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

                if (flySpeedCurve != null)
                {
                    t = flySpeedCurve.Evaluate(t);
                }

                Vector3 position;
                if (bezier)
                {
                    position = BezierTool.CalculateBezier(StartPoint, StartPoint + bezierDirectionStart, EndPoint + bezierDirectionEnd, EndPoint, t);
                }
                else
                {
                    position = Mathf.Lerp(StartPoint, EndPoint, t);
                }

                // Unlike the base, Fly receives the interpolated z instead of a fixed depth.
                Fly(position);

                if (needBreak)
                {
                    break;
                }

                yield return null;
            }
            

            FlyEnd();

            activeFly = null;
        }
    }
}
