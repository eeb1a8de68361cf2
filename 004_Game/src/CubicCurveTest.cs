/*
 * Moves this object back and forth along a CubicCurve asset for testing. Awake works on a copy of
 * the curve and places the object at its start point. Each Update asks the curve's TestEvaluator
 * to move the current position along a plotted path, carrying lastPoint and t between frames by
 * reference, and reverses direction at the start or end. Gizmos draw the curve and the plot, and
 * OnGUI shows the step length and the last point.
 */
using UnityEngine;

public class CubicCurveTest : MonoBehaviour
{

    [SerializeField]
    private CubicCurve curve;
    [SerializeField, Range(0f, 2f)]
    private float speed = .5f;
    [SerializeField]
    private AnimationCurve speedCurve;
    [SerializeField, RangeInt(1, 1024)]
    private int plotSegments = 32;

    private float side = 1;
    private int lastPoint = -1;
    private float currentSpeed;
    private float t;

    private void Awake()
    {
        // вариант без инстнса не работает, т.к.
        //, вероятно "Evaluator" является ссылочным типом и таким образом этомоментально обновляется в curve (из-за ссылочности). 
        curve = Instantiate(curve);

        transform.position = curve.TestEvaluator.StartPoint;
    }

    private void Update()
    {
        CubicCurve.Evaluator.Vector2Wrapper currentPoint = new CubicCurve.Evaluator.Vector2Wrapper(transform.position);

        Vector2 oldPosition = currentPoint.value;
        CubicCurve.Evaluator.MoveState moveState = curve.TestEvaluator.MoveOnPlottedPath(
            currentPoint,
            ref lastPoint,
            ref t,
            speedCurve.Evaluate(t) * speed * side * Time.deltaTime,
            plotSegments);

        if (moveState == CubicCurve.Evaluator.MoveState.End)
        {
            print("end");
            side = -1;
        }
        if (moveState == CubicCurve.Evaluator.MoveState.Start)
        {
            print("start");
            side = 1;
        }

        // This is the distance moved in this frame, not a speed per second.
        currentSpeed = (currentPoint.value - oldPosition).magnitude;
        transform.position = currentPoint.value;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Vector3 point = curve.Evaluate(0);
        Vector3 nextPoint;

        const float DIVIDER = 100;
        for (float t = 0; t <= 1; t += (1.0f / DIVIDER))
        {
            if (t > 1) t = 1;

            nextPoint = curve.Evaluate(t);
            Gizmos.DrawLine(point, nextPoint);
            point = nextPoint;
        }

        curve.TestEvaluator.DrawGizmosPlot();
    }

    void OnGUI()
    {
        GUILayout.Label("Current speed: " + currentSpeed);
        GUILayout.Label("Last point: " + lastPoint);
    }

}
