/*
 * Base for visuals that travel from StartPoint to EndPoint. Activation adds depthOffset to both
 * points, cancels any flight still running, picks vertical Bézier tangents and starts
 * FlyCoroutine. The coroutine calls Prepare, waits while Wait returns true, waits delayBeforeFly,
 * then calls FlyStart, calls Fly once per frame with the interpolated position, and finally calls
 * FlyEnd. Subclasses hook these steps, and OnEffectCancel runs when a flight is interrupted.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityActiveP2PVisual : AbilityActiveVisual
    {
        [SerializeField]
        private Vector3 testStartPoint = new Vector3(4f, 7f, 0);

        [SerializeField]
        protected AnimationCurve flySpeedCurve;

        [SerializeField]
        private Vector3 testEndPoint = new Vector3(-4f, -7f, 0);

        [SerializeField]
        protected bool bezier = true;
        
        [SerializeField]
        protected float startDirectionLength = 5f;

        [SerializeField]
        protected float endDirectionLength = 5f;

        [SerializeField]
        protected float delayBeforeFly = 0.5f;

        [SerializeField]
        protected float flyTime = 1f;
        
        /// <summary>
        /// Both events start as empty delegates; the invoke helpers still check for null in case a
        /// caller assigns null.
        /// </summary>
        public Action OnFlyStart = () => { };
        
        public Action OnFlyEnd = () => { };

        protected Vector3 bezierDirectionStart = Vector3.zero;
        protected Vector3 bezierDirectionEnd = Vector3.zero;

        /// <summary>
        /// The running flight, or null when idle. Activation and StopAnimation use it to detect and
        /// cancel an interrupted flight.
        /// </summary>
        protected IEnumerator activeFly;

        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
        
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
            InvokeFlyStartEvent();
        }

        protected virtual void Fly(Vector3 position)
        {
        }

        protected virtual void FlyEnd()
        {
            InvokeFlyEndEvent();
        }


        /// <summary>
        /// The default cancel only deactivates; subclasses call it first and then finish their own
        /// effects.
        /// </summary>
        protected virtual void OnEffectCancel()
        {
            OnDeactivate();
        }

        protected void InvokeFlyStartEvent()
        {
            if (OnFlyStart != null)
                OnFlyStart();
        }

        protected void InvokeFlyEndEvent()
        {
            if (OnFlyEnd != null)
                OnFlyEnd();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Added on each activation, before any subclass Prepare reads the points.
            StartPoint = new Vector3(StartPoint.x, StartPoint.y, StartPoint.z + depthOffset);
            EndPoint = new Vector3(EndPoint.x, EndPoint.y, EndPoint.z + depthOffset);

            if (activeFly != null)
            {
                StopCoroutine(activeFly);
                activeFly = null;
                OnEffectCancel();
            }

            // The tangents are vertical: when the start is higher, the curve leaves downward and
            // arrives from above. With start (4, 7), end (-4, -7) and both lengths at 5, the
            // control points are (4, 2) and (-4, -2).
            if (StartPoint.y > EndPoint.y)
            {
                bezierDirectionStart = new Vector3(0, -startDirectionLength, 0);
                bezierDirectionEnd = new Vector3(0, endDirectionLength, 0);
            }
            else
            {
                bezierDirectionStart = new Vector3(0, startDirectionLength, 0);
                bezierDirectionEnd = new Vector3(0, -endDirectionLength, 0);
            }

            StartCoroutine(activeFly = FlyCoroutine());
        }

        protected void StopAnimation()
        {
            if (activeFly != null)
            {
                StopCoroutine(activeFly);
                activeFly = null;
                OnEffectCancel();
            }
        }

        protected virtual IEnumerator FlyCoroutine()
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
            // The last step clamps elapsed time to flyTime, so the final raw t is exactly 1. With
            // flyTime 1 and 0.4 s frames, t goes 0.4, 0.8, 1.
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
                    // The curve remaps progress, so speed can vary along the path.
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

                // Depth is fixed for the whole flight at StartPoint.z plus depthOffset, on top of
                // the depthOffset OnActivate already added.
                position.z = StartPoint.z + depthOffset;

                Fly(position);

                if (needBreak)
                {
                    break;
                }

                yield return null;
            }
            

            FlyEnd();

            // Clearing the field marks the visual idle, so the next activation starts without a
            // cancel.
            activeFly = null;
        }

        private void OnDrawGizmos()
        {
            // Editor gizmos: a blue cube marks the test start and a red cube marks the test end.
            Gizmos.color = Color.blue;
            Gizmos.DrawCube(testStartPoint, Vector3.one * 0.1f);
            Gizmos.color = Color.red;
            Gizmos.DrawCube(testEndPoint, Vector3.one * 0.1f);
            
        }
    }
}
