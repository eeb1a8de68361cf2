/*
 * Drives a layered targeting marker through four phases held in state. In Show, the animationsShow
 * group plays once while animations loop. Select keeps the loops and the move animation running.
 * Target eases the move animation toward a chosen point and then plays animationsTarget. Hide runs
 * animations toward their target time at double speed until animationsHide finishes, and then the
 * object destroys itself. Each Animation groups Element tracks that turn a time into a curve
 * weight and write position, scale, rotation or alpha onto its transforms or images.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AbilityActiveTargetVisual : MonoBehaviour
{
    [SerializeField]
    Animation[] animations;

    [SerializeField]
    Animation[] animationsTarget;

    [SerializeField]
    Animation[] animationsShow;

    [SerializeField]
    Animation[] animationsHide;

    [SerializeField]
    Animation moveAnimation;

    [SerializeField]
    Transform arrows;

    /// <summary>
    /// Serialized, so the starting phase comes from the inspector; left at its default it is Show,
    /// the first enum member.
    /// </summary>
    [SerializeField]
    State state;

    /// <summary>
    /// Takes points in this object's local space. SetCurrentFrame applies the new range at once
    /// instead of waiting for the next Update. Each Position element also gets a random start
    /// phase, as described at Element.SetRange.
    /// </summary>
    public void SetRange(Vector3 moveFrom, Vector3 moveTo)
    {
        moveAnimation.SetRange(moveFrom, moveTo);
        moveAnimation.SetCurrentFrame();
    }

    /// <summary>
    /// Converts world-space points into the local space of this component's transform before
    /// delegating, so callers can pass scene positions.
    /// </summary>
    public void SetRangeWorld(Vector3 moveFrom, Vector3 moveTo)
    {
        SetRange(
            transform.InverseTransformPoint(moveFrom),
            transform.InverseTransformPoint(moveTo)
        );
    }

    /// <summary>
    /// Points the move animation from its first transform's current local position to target. It
    /// then starts every animation clamping toward its own targetTime at normal speed. The move
    /// animation is started last, after its time was reset to zero, so StartTarget finds time at or
    /// before targetTime and does not rewind it.
    /// </summary>
    public void SetTarget(Vector3 target)
    {
        moveAnimation.SetTarget(target);

        // The arrows are optional; when present they jump straight to the target in the same local
        // space.
        if (arrows != null)
        {
            arrows.localPosition = target;
        }

        state = State.Target;
        int animationsLength = animations.Length;
        for (int i = 0; i < animationsLength; ++i)
        {
            animations[i].StartTarget();
        }
        moveAnimation.StartTarget();
    }

    /// <summary>
    /// Switches to the exit phase. Passing 2.0 doubles each element's targetSpeed, so the looping
    /// animations settle on their target time twice as fast. The move animation is not restarted
    /// here and keeps whatever mode it was in.
    /// </summary>
    public void Hide()
    {
        state = State.Hide;
        int animationsLength = animations.Length;
        for (int i = 0; i < animationsLength; ++i)
        {
            animations[i].StartTarget(2.0f);
        }
    }

    public void SetTargetWorld(Vector3 target)
    {
        SetTarget(transform.InverseTransformPoint(target));
    }

    /// <summary>
    /// Puts every track of animations, animationsShow, animationsTarget and moveAnimation at time
    /// zero and applies its from value; elements flagged ignoreTarget are left untouched.
    /// animationsTarget is Reset first so any clamp mode from an earlier target is cleared.
    /// animationsHide is not posed here.
    /// </summary>
    void SetFirstFrame()
    {
        var animationsLength = animations.Length;
        for (int i = 0; i < animationsLength; ++i)
        {
            animations[i].SetFirstFrame();
        }

        var animationsShowLength = animationsShow.Length;
        for (var i = 0; i < animationsShowLength; ++i)
        {
            animationsShow[i].SetFirstFrame();
        }

        var animationsTargetLength = animationsTarget.Length;
        for (var i = 0; i < animationsTargetLength; ++i)
        {
            animationsTarget[i].Reset();
            animationsTarget[i].SetFirstFrame();
        }

        moveAnimation.SetFirstFrame();
    }

    /// <summary>
    /// Posing in Awake applies the start values before the first Update runs.
    /// </summary>
    void Awake()
    {
        SetFirstFrame();
    }

    /// <summary>
    /// Only the current phase is advanced each frame. Show moves itself on to Select and UpdateHide
    /// ends by destroying the object, while Target and Hide are entered only through SetTarget and
    /// Hide.
    /// </summary>
    void Update()
    {
        switch (state)
        {
            case State.Show:
                UpdateShow();
                break;

            case State.Select:
                UpdateSelect();
                break;

            case State.Target:
                UpdateTarget();
                break;

            case State.Hide:
                UpdateHide();
                break;
        }
    }

    /// <summary>
    /// Loops animations while the show group plays once, clamped at its full length. The isFullDone
    /// guard only skips re-reading flags once one is known unfinished; every show animation is
    /// still advanced. With an empty animationsShow, isFullDone stays true and Select begins on the
    /// first frame.
    /// </summary>
    void UpdateShow()
    {
        int animationsLength = animations.Length;
        for (int i = 0; i < animationsLength; ++i)
        {
            animations[i].UpdateAnimations();
        }

        var animationsShowLength = animationsShow.Length;
        var isFullDone = true;
        for (var i = 0; i < animationsShowLength; ++i)
        {
            animationsShow[i].UpdateAnimationsWithClamp();
            if (isFullDone && !animationsShow[i].IsFullDone)
            {
                isFullDone = false;
            }
        }

        // On the switch to Select, animations restart from time zero so the select loop begins at
        // its first frame; ignoreTarget elements keep their time.
        if (isFullDone)
        {
            state = State.Select;
            for (int i = 0; i < animationsLength; ++i)
            {
                animations[i].SetFirstFrame();
            }
        }
    }

    /// <summary>
    /// Destruction waits only on animationsHide. Once every hide element has reached its full
    /// length, the object is destroyed in that frame and the remaining updates are skipped. An
    /// empty animationsHide therefore destroys the object on the first Hide frame.
    /// </summary>
    void UpdateHide()
    {
        var animationsHideLength = animationsHide.Length;
        var isFullDone = true;
        for (var i = 0; i < animationsHideLength; ++i)
        {
            animationsHide[i].UpdateAnimationsWithClamp();
            if (!animationsHide[i].IsFullDone)
            {
                isFullDone = false;
            }
        }

        if (isFullDone)
        {
            Destroy(gameObject);

            return;
        }

        // Animations that have reached their target time are no longer advanced, so they hold
        // their last pose while the hide group finishes.
        int animationsLength = animations.Length;
        for (int i = 0; i < animationsLength; ++i)
        {
            if (!animations[i].IsDone)
            {
                animations[i].UpdateAnimations();
            }
        }

        moveAnimation.UpdateAnimations();
    }

    /// <summary>
    /// The move animation advances here too. It loops between the SetRange endpoints when SetRange
    /// was called, because that puts Position elements back into repeat mode.
    /// </summary>
    void UpdateSelect()
    {
        int animationsLength = animations.Length;
        for (int i = 0; i < animationsLength; ++i)
        {
            animations[i].UpdateAnimations();
        }

        moveAnimation.UpdateAnimations();
    }

    /// <summary>
    /// Animations and the move animation advance in the clamp mode set by StartTarget, stopping at
    /// targetTime. animationsTarget only play once every move element reports IsDone; an Animation
    /// with no elements counts as done straight away.
    /// </summary>
    void UpdateTarget()
    {
        int animationsLength = animations.Length;
        for (int i = 0; i < animationsLength; ++i)
        {
            animations[i].UpdateAnimations();
        }

        moveAnimation.UpdateAnimations();
        if (moveAnimation.IsDone)
        {
            var animationsTargetLength = animationsTarget.Length;
            for (var i = 0; i < animationsTargetLength; ++i)
            {
                animationsTarget[i].UpdateAnimationsWithClamp();
            }
        }
    }

    /// <summary>
    /// A group of Element tracks applied to the same transforms and images. Each operation fans out
    /// to each element. Frame updates apply each element to each non-null transform and then to
    /// each non-null image, and a null array is skipped.
    /// </summary>
    [System.Serializable]
    class Animation
    {
        enum State
        {
            Play,
            Pause,
            Freeze,
        }

        [SerializeField]
        Transform[] transform;

        [SerializeField]
        Image[] image;

        [SerializeField]
        Element[] elements;

        State state = State.Pause;

        /// <summary>
        /// True when every element has reached its targetTime or ignores targets; an empty elements
        /// array yields true.
        /// </summary>
        public bool IsDone
        {
            get
            {
                int length = elements.Length;
                for (int i = 0; i < length; ++i)
                {
                    if (!elements[i].IsDone)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Repeat mode wraps before reaching animationLength, so this becomes true through
        /// UpdateAnimationsWithClamp or a targetTime at or past animationLength.
        /// </summary>
        public bool IsFullDone
        {
            get
            {
                var length = elements.Length;
                for (var i = 0; i < length; i++)
                {
                    if (!elements[i].IsFullDone)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Element types decide which argument they use. Transform types do nothing with a null
        /// transform and Alpha does nothing with a null image, so passing each target separately
        /// lets every element reach the kind it animates.
        /// </summary>
        public void SetFirstFrame()
        {
            int length = elements.Length;
            for (int i = 0; i < length; ++i)
            {
                if (transform != null)
                {
                    var lengthT = transform.Length;
                    for (var j = 0; j < lengthT; j++)
                    {
                        var transformEntity = transform[j];
                        if (transformEntity != null)
                        {
                            elements[i].SetFirstFrame(transformEntity, null);
                        }
                    }
                }

                if (image != null)
                {
                    var lengthI = image.Length;
                    for (var j = 0; j < lengthI; j++)
                    {
                        var imageEntity = image[j];
                        if (imageEntity != null)
                        {
                            elements[i].SetFirstFrame(null, imageEntity);
                        }
                    }
                }
            }
        }

        public void SetCurrentFrame()
        {
            int length = elements.Length;
            for (int i = 0; i < length; ++i)
            {
                if (transform != null)
                {
                    var lengthT = transform.Length;
                    for (var j = 0; j < lengthT; j++)
                    {
                        var transformEntity = transform[j];
                        if (transformEntity != null)
                        {
                            elements[i].Update(transformEntity, null);
                        }
                    }
                }

                if (image != null)
                {
                    var lengthI = image.Length;
                    for (var j = 0; j < lengthI; j++)
                    {
                        var imageEntity = image[j];
                        if (imageEntity != null)
                        {
                            elements[i].Update(null, imageEntity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same fan-out as SetCurrentFrame but routed through Element.UpdateWithClamp; both
        /// evaluate the curve at time divided by animationLength.
        /// </summary>
        public void SetCurrentFrameWithClamp()
        {
            int length = elements.Length;
            for (int i = 0; i < length; ++i)
            {
                if (transform != null)
                {
                    var lengthT = transform.Length;
                    for (var j = 0; j < lengthT; j++)
                    {
                        var transformEntity = transform[j];
                        if (transformEntity != null)
                        {
                            elements[i].UpdateWithClamp(transformEntity, null);
                        }
                    }
                }

                if (image != null)
                {
                    var lengthI = image.Length;
                    for (var j = 0; j < lengthI; j++)
                    {
                        var imageEntity = image[j];
                        if (imageEntity != null)
                        {
                            elements[i].UpdateWithClamp(null, imageEntity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances every element's time first and only then writes poses, so the whole group
        /// renders from this frame's times.
        /// </summary>
        public void UpdateAnimations()
        {
            int length = elements.Length;
            for (int i = 0; i < length; ++i)
            {
                elements[i].UpdateTime();
            }

            SetCurrentFrame();
        }

        public void UpdateAnimationsWithClamp()
        {
            var length = elements.Length;
            for (var i = 0; i < length; ++i)
            {
                elements[i].UpdateTimeWithClamp();
            }

            SetCurrentFrameWithClamp();
        }

        /// <summary>
        /// speed multiplies each element's own targetSpeed; Hide passes 2.0.
        /// </summary>
        public void StartTarget(float speed = 1.0f)
        {
            int length = elements.Length;
            for (int i = 0; i < length; ++i)
            {
                elements[i].StartTarget(speed);
            }
        }

        public void Reset()
        {
            int length = elements.Length;
            for (int i = 0; i < length; ++i)
            {
                elements[i].Reset();
            }
        }

        public void SetRange(Vector3 moveFrom, Vector3 moveTo)
        {
            int length = elements.Length;
            for (int i = 0; i < length; ++i)
            {
                elements[i].SetRange(moveFrom, moveTo);
            }
        }

        /// <summary>
        /// Each element takes its start from transform[0], so this group needs a non-empty
        /// transform array with a valid first entry.
        /// </summary>
        public void SetTarget(Vector3 target)
        {
            int length = elements.Length;
            for (int i = 0; i < length; ++i)
            {
                elements[i].SetTarget(target, transform[0]);
            }
        }

        public void SetPosition(Vector3 position)
        {
            if (transform != null)
            {
                var length = transform.Length;
                for (var i = 0; i < length; i++)
                {
                    transform[i].localPosition = position;
                }
            }
        }

        /// <summary>
        /// One animated property driven by time. In repeat mode, time wraps within animationLength;
        /// after StartTarget or SetTarget it runs at currentTargetSpeed and stops at targetTime.
        /// Alpha reuses fromRotation and toRotation as its start and end opacity.
        /// </summary>
        [System.Serializable]
        class Element
        {
            enum Type
            {
                Position,
                Scale,
                Rotation,
                Alpha,
            }

            [SerializeField]
            Type type;

            [SerializeField]
            AnimationCurve curve;

            [SerializeField]
            float animationLength = 1.0f;

            [SerializeField]
            Vector3 from = Vector3.zero;

            [SerializeField]
            Vector3 to = Vector3.zero;
            
            [SerializeField]
            float fromRotation;

            [SerializeField]
            float toRotation;

            [SerializeField]
            float targetTime;

            [SerializeField]
            bool ignoreTarget;

            [SerializeField]
            float targetSpeed = 1.0f;

            /// <summary>
            /// time is in seconds along the track, and lastWeight keeps the last normalized time
            /// handed to the curve.
            /// </summary>
            private float time;
            private float targetWeight;
            private float lastWeight;
            private bool clampForever;
            private float currentTargetSpeed = 1.0f;

            public bool IsDone
            {
                get
                {
                    return time >= targetTime || ignoreTarget;
                }
            }

            public bool IsFullDone
            {
                get
                {
                    return time >= animationLength;
                }
            }

            /// <summary>
            /// Skipped for ignoreTarget elements. The pose uses zero directly as the weight rather
            /// than a curve value, so it lands exactly on the from value.
            /// </summary>
            public void SetFirstFrame(Transform transform, Image image)
            {
                if (!ignoreTarget)
                {
                    time = 0.0f;
                    Animate(transform, image, time);
                }
            }

            /// <summary>
            /// Repeat example with animationLength 1: time 0.9 plus a 0.2 second frame wraps to
            /// 0.1. Clamp example with targetTime 0.5 and currentTargetSpeed 2: time 0.4 plus a 0.1
            /// second frame would be 0.6 and is held at 0.5.
            /// </summary>
            public void UpdateTime()
            {
                if (clampForever)
                {
                    time = Mathf.Min(time + Time.deltaTime * currentTargetSpeed, targetTime);
                }
                else
                {
                    time = Mathf.Repeat(time + Time.deltaTime, animationLength);
                }
            }

            /// <summary>
            /// Ignores currentTargetSpeed and clamp mode, advancing at plain frame time until time
            /// equals animationLength.
            /// </summary>
            public void UpdateTimeWithClamp()
            {
                time = Mathf.Min(time + Time.deltaTime, animationLength);
            }

            public void Update(Transform transform, Image image)
            {
                // A zero or negative length would divide by zero below, so the pose is left
                // unchanged.
                if (animationLength <= 0)
                {
                    return;
                }

                var weight = curve.Evaluate(lastWeight = (time / animationLength));
                Animate(transform, image, weight);
            }

            public void UpdateWithClamp(Transform transform, Image image)
            {
                if (animationLength <= 0)
                {
                    return;
                }

                var weight = curve.Evaluate(lastWeight = (time / animationLength));
                Animate(transform, image, weight);
            }

            /// <summary>
            /// When time has already passed targetTime, one animationLength is subtracted so time
            /// runs forward into targetTime instead of stopping behind it. Example: with length 1,
            /// targetTime 0.3 and time 0.7, time becomes -0.3 and then counts up to 0.3. Clamp mode
            /// then stays on until Reset or SetRange clears it.
            /// </summary>
            public void StartTarget(float speed)
            {
                if (animationLength <= 0)
                {
                    return;
                }

                if (!ignoreTarget)
                {
                    if (targetTime < time)
                    {
                        time -= animationLength;
                    }
                    clampForever = true;
                    currentTargetSpeed = targetSpeed * speed;
                }
            }

            /// <summary>
            /// Only Position elements take the range. The start phase is randomly zero or half the
            /// length, and clamp mode is cleared so the element loops.
            /// </summary>
            public void SetRange(Vector3 moveFrom, Vector3 moveTo)
            {
                if (type == Type.Position)
                {
                    from = moveFrom;
                    to = moveTo;
                    time = UnityEngine.Random.value > 0.5f ? animationLength * 0.5f : 0.0f;
                    clampForever = false;
                }
            }

            public void Reset()
            {
                clampForever = false;
                time = 0.0f;
            }

            /// <summary>
            /// Starts a fresh clamped run at time zero, from the given transform's current local
            /// position to target. The speed is left as the last StartTarget set it.
            /// </summary>
            public void SetTarget(Vector3 target, Transform transform)
            {
                if (type == Type.Position)
                {
                    from = transform.localPosition;
                    to = target;
                    targetWeight = (target.x - from.x) / (to.x - from.x);
                    clampForever = true;
                    time = 0.0f;
                }
            }

            /// <summary>
            /// Rotation builds a 2D rotation from the interpolated degrees. Alpha changes only the
            /// colour's alpha channel, reading image.color, editing the copy and writing it back.
            /// </summary>
            private void Animate(Transform transform, Image image, float weight)
            {
                switch (type)
                {
                    case Type.Position:
                        if (transform != null)
                        {
                            transform.localPosition = Mathf.Lerp(from, to, weight);
                        }
                        break;

                    case Type.Scale:
                        if (transform != null)
                        {
                            transform.localScale = Mathf.Lerp(from, to, weight);
                        }
                        break;

                    case Type.Rotation:
                        if (transform != null)
                        {
                            transform.localRotation = Quaternion2DHelper.RotationWithDegrees(Mathf.Lerp(fromRotation, toRotation, weight));
                        }
                        break;

                    case Type.Alpha:
                        if (image != null)
                        {
                            var color = image.color;
                            color.a = Mathf.Lerp(fromRotation, toRotation, weight);
                            image.color = color;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Show is the first member and so the default for the serialized state field.
    /// </summary>
    enum State
    {
        Show,
        Select,
        Target,
        Hide,
    }
}
