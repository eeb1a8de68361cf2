/*
 * Slides a turn banner across the screen. PlayAnimation picks the start and end points from whose
 * turn it is and resets the clock. Update then moves the banner along moveCurve each frame and
 * deactivates it once animationLenSec has passed.
 */
using Game.Battle;
using Game.Common;
using UnityEngine;

public abstract class MoveTurnVisual : TurnVisualBase
{
    [SerializeField]
    protected float animationLenSec = 1;

    [SerializeField]
    protected Vector3 enemyPosition;
    [SerializeField]
    protected Vector3 yourPosition;
    [SerializeField]
    protected AnimationCurve moveCurve;

    protected float time;
    protected Vector3 toPosition;
    protected Vector3 startPosition;

    protected virtual void Update()
    {
        // Gives progress clamped to 0..1; with animationLenSec 1 and time 0.5, the curve is
        // sampled at 0.5. When progress reaches 1 the object is deactivated, but this frame still
        // places the banner at the end point.
        float func = time / animationLenSec;
        func = Mathf.Clamp(func, 0, 1);
        if (func >= 1)
        {
            this.gameObject.SetActive(false);
        }
        float curveValue = moveCurve.Evaluate(func);
        selfTransform.localPosition = Mathf.Lerp(startPosition, toPosition, curveValue); 

        time += Time.deltaTime;
    }

    protected override void PlayAnimation(Session.PlayerType playerType)
    {
        // A local turn slides from the enemy point to yours; any other player type slides the
        // reverse way.
        if (playerType == Session.PlayerType.Local)
        {
            selfTransform.localPosition = startPosition = enemyPosition;
            toPosition = yourPosition;
        }
        else
        {
            selfTransform.localPosition = startPosition = yourPosition;
            toPosition = enemyPosition;
        }
        time = 0;
        base.PlayAnimation(playerType);
    }
}
