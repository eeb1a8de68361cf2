/*
 * Moves the animator's transform while in a state. On enter it records the start position and
 * hashes the X, Y and Z parameter names. Each update maps normalized time through the play mode
 * into a 0–1 value and reads each named float parameter as that axis's target. It then blends from
 * the start toward that target along the axis's curve, in world or local space. Axes without a
 * parameter name stay at their start coordinate.
 */
using UnityEngine;

public class MoveAnimator : StateMachineBehaviour
{
    /// <summary>
    /// For a normalized time of 2.5: Once gives 1, Loop gives 0.5, PingPong gives 0 (time is
    /// clamped to 2 first, so it goes out once, returns and stops at the start), and PingPongLoop
    /// gives 0.5.
    /// </summary>
    public enum PlayMode
    {
        Once,
        Loop,
        PingPong,
        PingPongLoop
    }

    [SerializeField]
    private PlayMode playMode;
    [SerializeField]
    private bool worldSpace;

    /// <summary>
    /// Set by the Parameter properties when a name changes and cleared on enter; the hashes are
    /// recomputed on every enter regardless.
    /// </summary>
    private bool needUpdateHashX;
    private bool needUpdateHashY;
    private bool needUpdateHashZ;

    [SerializeField]
    private string xParameter = string.Empty;
    [SerializeField]
    private string yParameter = string.Empty;
    [SerializeField]
    private string zParameter = string.Empty;
    [SerializeField]
    private AnimationCurve xCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    [SerializeField]
    private AnimationCurve yCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    [SerializeField]
    private AnimationCurve zCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    private Vector3 startLocalPosition = Vector3.zero;
    private Vector3 startWorldPosition = Vector3.zero;

    /// <summary>
    /// These are -1 until the first enter; a name changed while in the state takes effect only at
    /// the next enter, because update reads the stored hash.
    /// </summary>
    private int hashX = -1;
    private int hashY = -1;
    private int hashZ = -1;

    public PlayMode Mode { get { return playMode; } set { playMode = value; } }
    public bool WorldSpace { get { return worldSpace; } set { worldSpace = value; } }
    public string ParameterX { get { return xParameter; } set { if (xParameter != value) { xParameter = value; needUpdateHashX = true; } } }
    public string ParameterY { get { return yParameter; } set { if (yParameter != value) { yParameter = value; needUpdateHashY = true; } } }
    public string ParameterZ { get { return zParameter; } set { if (zParameter != value) { zParameter = value; needUpdateHashZ = true; } } }
    /// <summary>
    /// Null is replaced with a fresh linear 0-to-1 curve, so Evaluate is never called on a null
    /// curve through these setters.
    /// </summary>
    public AnimationCurve CurveX { get { return xCurve; } set { xCurve = value ?? new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)); } }
    public AnimationCurve CurveY { get { return yCurve; } set { yCurve = value ?? new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)); } }
    public AnimationCurve CurveZ { get { return zCurve; } set { zCurve = value ?? new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)); } }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        // The start is taken on each entry, so every entry moves from wherever the object is at
        // that moment.
        Transform tr = animator.transform;
        startLocalPosition = tr.localPosition;
        startWorldPosition = tr.position;

        if (!string.IsNullOrEmpty(xParameter))
            hashX = Animator.StringToHash(xParameter);

        if (!string.IsNullOrEmpty(yParameter))
            hashY = Animator.StringToHash(yParameter);

        if (!string.IsNullOrEmpty(zParameter))
            hashZ = Animator.StringToHash(zParameter);

        needUpdateHashX = false;
        needUpdateHashY = false;
        needUpdateHashZ = false;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float t = stateInfo.normalizedTime;

        switch (playMode)
        {
            case PlayMode.Loop:
                t = Mathf.Repeat(t, 1f);
                break;
            case PlayMode.PingPong:
                t = UnityEngine.Mathf.PingPong(Mathf.Clamp(t, 0f, 2f), 1f);
                break;
            case PlayMode.PingPongLoop:
                t = UnityEngine.Mathf.PingPong(t, 1f);
                break;
            default:
                t = Mathf.Clamp01(t);
                break;
        }

        // The target starts as the start position, so axes without a parameter lerp from start to
        // start and do not move.
        Vector3 newPosition = WorldSpace ? startWorldPosition : startLocalPosition;

        if (!string.IsNullOrEmpty(xParameter))
            newPosition.x = animator.GetFloat(hashX);

        if (!string.IsNullOrEmpty(yParameter))
            newPosition.y = animator.GetFloat(hashY);

        if (!string.IsNullOrEmpty(zParameter))
            newPosition.z = animator.GetFloat(hashZ);

        Transform tr = animator.transform;

        // Example: a start x of 2, a parameter of 6 and a curve value of 0.25 give x = 3.
        // Mathf.Lerp clamps its factor to 0..1, so curve values outside that range stop at the
        // start or the target.
        if (worldSpace)
            tr.position = new Vector3(Mathf.Lerp(startWorldPosition.x, newPosition.x, xCurve.Evaluate(t)),
                                      Mathf.Lerp(startWorldPosition.y, newPosition.y, yCurve.Evaluate(t)),
                                      Mathf.Lerp(startWorldPosition.z, newPosition.z, zCurve.Evaluate(t)));
        else
            tr.localPosition = new Vector3(Mathf.Lerp(startLocalPosition.x, newPosition.x, xCurve.Evaluate(t)),
                                           Mathf.Lerp(startLocalPosition.y, newPosition.y, yCurve.Evaluate(t)),
                                           Mathf.Lerp(startLocalPosition.z, newPosition.z, zCurve.Evaluate(t)));
    }
}
