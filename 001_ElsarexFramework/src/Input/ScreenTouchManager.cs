/*
 * Turns mouse or touch input into ScreenTouchData snapshots of up to three touch slots, with
 * positions normalized to 0–1 screen space, and publishes them to subscribers. The static
 * constructor registers a listener with MonoProxyUpdate and picks an operator by platform. On each
 * proxy event the listener keeps asking the operator for data and sends each snapshot. In both
 * operators GetInputData marks the data as sent, so the next availability check returns false and
 * ends that loop.
 */
namespace Elsarex.Framework.Input
{
    public class ScreenTouchManager : IMonoProxyListener
    {
        private static PublisherMass<ScreenTouchData> publisherRaw = new PublisherMass<ScreenTouchData>();
        private static IScreenTouchOperator screenOperator;

        /// <summary>
        /// C# runs this once, on the first use of any static member. Subscribing is therefore what
        /// first hooks the manager into the proxy and chooses the operator.
        /// </summary>
        static ScreenTouchManager()
        {
            MonoProxyUpdate.Build(new ScreenTouchManager());
            // Desktop, editor and web player platforms use the mouse operator; all others read
            // touches.
            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.OSXEditor:
                case UnityEngine.RuntimePlatform.OSXPlayer:
                case UnityEngine.RuntimePlatform.WindowsPlayer:
                case UnityEngine.RuntimePlatform.OSXWebPlayer:
                case UnityEngine.RuntimePlatform.WindowsWebPlayer:
                case UnityEngine.RuntimePlatform.WindowsEditor:
                case UnityEngine.RuntimePlatform.LinuxPlayer:
                    screenOperator = new ScreenTouchOperatorMouse();
                    break;

                default:
                    screenOperator = new ScreenTouchOperatorFinger();
                    break;
            }
        }

        /// <summary>
        /// Private, so only the static constructor creates the single listener instance.
        /// </summary>
        private ScreenTouchManager()
        {
        }

        public static void Subscribe<E>(ISubscriber<ScreenTouchData, E> subscriber, E eventID)
        {
            publisherRaw.Add<E>(subscriber, eventID);
        }

        public static void Subscribe(ISubscriberDataOnly<ScreenTouchData> subscriber)
        {
            publisherRaw.Add(subscriber);
        }

        public static void UnSubscribe(object subscriber)
        {
            publisherRaw.Remove(subscriber);
        }

        public static void Clear()
        {
            publisherRaw.Clear();
        }

        /// <summary>
        /// Replaces the operator; the next proxy event reads from it.
        /// </summary>
        public static void SetScreenOperator(IScreenTouchOperator inputScreenOperator)
        {
            screenOperator = inputScreenOperator;
        }

        /// <summary>
        /// Loops until InputDataAvalible returns false and publishes every snapshot in order;
        /// monoEvent is not inspected.
        /// </summary>
        void IMonoProxyListener.ProxyEvent(MonoEvent monoEvent)
        {
            while (screenOperator.InputDataAvalible())
            {
                publisherRaw.Send(screenOperator.GetInputData());
            }
        }
    }

    /// <summary>
    /// Emulates up to three touches with the mouse: buttons 0, 1 and 2 map to slots 0–2. The scroll
    /// wheel produces a Began, Moved, Ended pinch on slots 0 and 1. state sequences the calls so
    /// each snapshot is followed by GetInputData, and the final one by a false answer.
    /// </summary>
    public class ScreenTouchOperatorMouse : IScreenTouchOperator
    {
        private enum State
        {
            InputRead,
            InputScrollEmulation,
            InputScrollEmulationEnd,
            InputSent
        }

        private State state;

        /// <summary>
        /// Last reported touch per slot; each update replaces the slot's entry.
        /// </summary>
        private ScreenTouch[] prevScreenTouch;

        private class TouchTimeWatch
        {
            public double timeStart;
            public double timePrevUpdate;

            public void Reset()
            {
                timeStart = 0;
                timePrevUpdate = 0;
            }
        }

        /// <summary>
        /// Per-slot start time and last update time, both in timer seconds.
        /// </summary>
        private TouchTimeWatch[] touchTimeWatch;
        /// <summary>
        /// Seconds accumulated from Time.deltaTime. timerFrame makes it advance at most once per
        /// frame, however often input is polled.
        /// </summary>
        private double timer;
        private int timerFrame = -1;

        /// <summary>
        /// Seconds within which a new press at the same position counts as another tap.
        /// </summary>
        protected float doubleClickTimeOut = 0.5f;
        /// <summary>
        /// Spacing, in normalized screen units, between emulated fingers; slot i is shifted by i
        /// times the current distance on both axes.
        /// </summary>
        protected float normalFingerDistance = 0.05f;
        protected float mouseWheelMultipler = 0.1f;
        private float currentFingerDistance = 0.05f;

        public ScreenTouchOperatorMouse()
        {
            prevScreenTouch = new ScreenTouch[3];
            touchTimeWatch = new TouchTimeWatch[prevScreenTouch.Length];
            for (int i = 0, iMax = touchTimeWatch.Length; i < iMax; i++)
            {
                touchTimeWatch[i] = new TouchTimeWatch();
            }
            state = State.InputRead;
            currentFingerDistance = normalFingerDistance;
        }

        bool IScreenTouchOperator.InputDataAvalible()
        {
            float mouseWheelAxis = UnityEngine.Input.GetAxis("Mouse ScrollWheel");
            UnityEngine.Vector2 mousePos = UnityEngine.Input.mousePosition;
            mousePos.x /= UnityEngine.Screen.width;
            mousePos.y /= UnityEngine.Screen.height;

            // Repeated calls in the same frame add zero, so the snapshots of one scroll share one
            // time.
            float deltaTimer = (UnityEngine.Time.frameCount != timerFrame) ? UnityEngine.Time.deltaTime : 0f;
            timerFrame = UnityEngine.Time.frameCount;
            timer += deltaTimer;

            switch (state)
            {
                // Follows a GetInputData in the read state: reporting nothing ends the proxy loop,
                // and fresh input is read on the next call.
                case State.InputSent:
                    {
                        state = State.InputRead;
                        return false;
                    }

                // Second scroll snapshot, in the same proxy event. The raw wheel axis widens or
                // narrows the fake fingers and both report Moved. Distance 0.06 and axis 0.1 give
                // 0.16, so with the mouse at (0.5,0.5) slot 1 moves to (0.66,0.66).
                case State.InputScrollEmulation:
                    {
                        state = State.InputScrollEmulationEnd;
                        currentFingerDistance += mouseWheelAxis;
                        timer += deltaTimer;
                        UpdateTouchArray(0, ScreenTouchPhase.Moved, mousePos, timer);
                        UpdateTouchArray(1, ScreenTouchPhase.Moved, mousePos, timer);
                        return true;
                    }

                // Third scroll snapshot: both fake fingers end and the distance returns to normal.
                // Returning to InputRead lets the next GetInputData mark the data as sent, so the
                // call after that returns false.
                case State.InputScrollEmulationEnd:
                    {
                        state = State.InputRead;
                        timer += deltaTimer;
                        UpdateTouchArray(0, ScreenTouchPhase.Ended, mousePos, timer);
                        UpdateTouchArray(1, ScreenTouchPhase.Ended, mousePos, timer);
                        currentFingerDistance = normalFingerDistance;
                        return true;
                    }

                default:
                    {
                        bool isTouching = false;
                        ScreenTouchPhase phase = ScreenTouchPhase.None;
                        // Scans buttons from 2 down to 0. Once any button reports a phase,
                        // isTouching stays true, and every remaining slot in the scan is updated
                        // as well.
                        for (int i = 2; i > -1; i--)
                        {
                            if (UnityEngine.Input.GetMouseButtonDown(i))
                            {
                                phase = ScreenTouchPhase.Began;
                            }
                            else if (UnityEngine.Input.GetMouseButton(i))
                            {
                                phase = ScreenTouchPhase.Stationary;
                            }
                            else if (UnityEngine.Input.GetMouseButtonUp(i))
                            {
                                phase = ScreenTouchPhase.Ended;
                            }

                            if (!isTouching)
                            {
                                isTouching = (phase != ScreenTouchPhase.None);
                            }

                            if (isTouching)
                            {
                                UpdateTouchArray(i, phase, mousePos, timer);
                            }
                            else
                            {
                                // An idle button whose slot last reported Ended or Canceled is
                                // reset to None, so the finished touch is not reported as ended
                                // again.
                                ScreenTouch touch = prevScreenTouch[i];
                                switch (touch.Phase)
                                {
                                    case ScreenTouchPhase.Ended:
                                    case ScreenTouchPhase.Canceled:
                                        prevScreenTouch[i] = new ScreenTouch(touch, ScreenTouchPhase.None);
                                        break;
                                }
                            }
                        }

                        // The wheel changes the finger distance even during a button press, scaled
                        // by mouseWheelMultipler.
                        currentFingerDistance += mouseWheelAxis * mouseWheelMultipler;
                        if (!isTouching)
                        {
                            if (mouseWheelAxis != 0)
                            {
                                // Scrolling with the pointer outside the 0–1 screen range starts
                                // nothing.
                                if (mousePos.x < 0 || mousePos.x > 1 || mousePos.y < 0 || mousePos.y > 1)
                                {
                                    return false;
                                }
                                // Starts the scroll pinch: both fake fingers begin at the pointer,
                                // with slot 1 offset by the distance. The Moved and Ended
                                // snapshots come on the next two calls.
                                UpdateTouchArray(0, ScreenTouchPhase.Began, mousePos, timer);
                                UpdateTouchArray(1, ScreenTouchPhase.Began, mousePos, timer);
                                state = State.InputScrollEmulation;
                                return true;
                            }
                            // No button and no wheel: the finger distance returns to normal.
                            currentFingerDistance = normalFingerDistance;
                        }
                        return isTouching;
                    }
            }
        }

        /// <summary>
        /// A slot that is idle (None, Ended or Canceled) only accepts Began; other phases are
        /// dropped, and a Canceled slot is cleared to None on the way. Otherwise a new ScreenTouch
        /// is built from the shifted position, its delta from the previous position, the start
        /// position, elapsed times and tap count.
        /// </summary>
        private void UpdateTouchArray(int i, ScreenTouchPhase touchPhase, UnityEngine.Vector2 posMouse, double time)
        {
            ScreenTouch currentTouch = prevScreenTouch[i];

            switch (currentTouch.Phase)
            {
                case ScreenTouchPhase.None:
                case ScreenTouchPhase.Ended:
                case ScreenTouchPhase.Canceled:
                    if (touchPhase != ScreenTouchPhase.Began)
                    {
                        if (currentTouch.Phase == ScreenTouchPhase.Canceled)
                        {
                            prevScreenTouch[i] = new ScreenTouch(currentTouch, ScreenTouchPhase.None);
                        }
                        return;
                    }
                    break;
            }

            TouchTimeWatch watch = touchTimeWatch[i];

            double timeSincePrevUpdate = time - watch.timePrevUpdate;
            double timeSinceTouchStart = time - watch.timeStart;

            int tapCount = currentTouch.TapCount;

            // Emulated finger i sits i times the finger distance up and to the right of the
            // pointer, so slot 0 is at the pointer itself.
            posMouse.x += i * currentFingerDistance;
            posMouse.y += i * currentFingerDistance;

            UnityEngine.Vector2 deltaPosition = posMouse - currentTouch.Position;
            UnityEngine.Vector2 positionStart = currentTouch.PositionStart;

            switch (touchPhase)
            {
                case ScreenTouchPhase.Began:
                    deltaPosition = UnityEngine.Vector2.zero;
                    // A press continues the tap count only when three things hold: this slot's
                    // last update was at most doubleClickTimeOut ago, the previous touch lasted no
                    // more than twice the timeout, and the position is exactly the same. With a
                    // 0.5 s timeout, a release at 1.1 s and a new press at 1.3 s on the same spot
                    // give tapCount 2; a press at 1.7 s restarts at 1.
                    if ((watch.timePrevUpdate + doubleClickTimeOut < time)
                        || (currentTouch.TimeElapsed > (doubleClickTimeOut * 2))
                        || (posMouse != currentTouch.Position))
                    {
                        tapCount = 1;
                    }
                    else
                    {
                        tapCount++;
                    }
                    watch.timeStart = time;
                    watch.timePrevUpdate = time;
                    timeSinceTouchStart = 0;
                    timeSincePrevUpdate = 0;
                    positionStart = posMouse;
                    break;

                case ScreenTouchPhase.Stationary:
                case ScreenTouchPhase.Moved:
                    // A held button reports Moved when the pointer moved, and Ended once it leaves
                    // the 0–1 screen range.
                    if (currentTouch.Position != posMouse)
                    {
                        touchPhase = ScreenTouchPhase.Moved;
                    }
                    if (posMouse.x < 0 || posMouse.x > 1 || posMouse.y < 0 || posMouse.y > 1)
                    {
                        touchPhase = ScreenTouchPhase.Ended;
                    }
                    break;

                case ScreenTouchPhase.Ended:
                    switch (currentTouch.Phase)
                    {
                        case ScreenTouchPhase.None:
                        case ScreenTouchPhase.Canceled:
                            touchPhase = ScreenTouchPhase.None;
                            break;
                    }
                    break;
            }
            watch.timePrevUpdate = time;

            ScreenTouch touch = new ScreenTouch(i,
                        touchPhase,
                        positionStart,
                        posMouse,
                        deltaPosition,
                        (float)timeSinceTouchStart,
                        (float)timeSincePrevUpdate,
                        tapCount);

            prevScreenTouch[i] = touch;
        }

        /// <summary>
        /// Returns a new array of the slots, so later updates replace entries without changing what
        /// subscribers already got. It marks the data as sent only in the read state; during the
        /// scroll steps state is left alone so the pinch can continue.
        /// </summary>
        ScreenTouchData IScreenTouchOperator.GetInputData()
        {
            if (state == State.InputRead)
            {
                state = State.InputSent;
            }
            return new ScreenTouchData((ScreenTouch[])prevScreenTouch.Clone());
        }
    }

    /// <summary>
    /// Maps Unity touches to the three slots by fingerId, normalizing positions and deltas by
    /// screen size. Each proxy event reads once and hands out a snapshot. The next check clears
    /// slots that ended or were canceled and returns false.
    /// </summary>
    public class ScreenTouchOperatorFinger : IScreenTouchOperator
    {
        private enum State
        {
            Read,
            Sent
        }

        private State state;

        private ScreenTouch[] prevScreenTouch;

        private class TouchTimeWatch
        {
            public double timeStart;
            public double timePrevUpdate;

            public void Reset()
            {
                timeStart = 0;
                timePrevUpdate = 0;
            }
        }

        private TouchTimeWatch[] screenTimeWatch;
        /// <summary>
        /// Seconds of continuous touching. It advances once per read that sees touches and resets
        /// to 0 when none are present.
        /// </summary>
        private double timeCounter;

        public ScreenTouchOperatorFinger()
        {
            prevScreenTouch = new ScreenTouch[3];
            screenTimeWatch = new TouchTimeWatch[prevScreenTouch.Length];
            for (int i = 0, iMax = screenTimeWatch.Length; i < iMax; i++)
            {
                screenTimeWatch[i] = new TouchTimeWatch();
            }
            state = State.Read;
        }

        bool IScreenTouchOperator.InputDataAvalible()
        {
            // After a snapshot has been taken, ended and canceled slots are reset to default so
            // they are not reported again, and false ends the proxy loop.
            if (state == State.Sent)
            {
                for (int i = 0, iMax = prevScreenTouch.Length; i < iMax; i++)
                {
                    switch (prevScreenTouch[i].Phase)
                    {
                        case ScreenTouchPhase.Ended:
                        case ScreenTouchPhase.Canceled:
                            prevScreenTouch[i] = new ScreenTouch();
                            break;
                    }
                }
                state = State.Read;

                return false;
            }

            UnityEngine.Touch[] touchArray = UnityEngine.Input.touches;
            if (touchArray.Length > 0)
            {
                for (int i = 0, iMax = touchArray.Length; i < iMax; i++)
                {
                    UnityEngine.Touch touch = touchArray[i];
                    int index = touch.fingerId;
                    // A fingerId of 3 or more has no slot and is skipped.
                    if (index >= prevScreenTouch.Length)
                    {
                        continue;
                    }

                    ScreenTouch prevTouch = prevScreenTouch[index];

                    TouchTimeWatch currentWatch = screenTimeWatch[index];
                    // Slots of fingers absent from this frame keep their previous entry unchanged.
                    double timeSinceStart = timeCounter - currentWatch.timeStart;
                    currentWatch.timePrevUpdate = timeCounter;

                    ScreenTouchPhase phase = ScreenTouchPhase.None;
                    UnityEngine.Vector2 positionStart = prevTouch.PositionStart;
                    UnityEngine.Vector2 position = touch.position;
                    position.x /= UnityEngine.Screen.width;
                    position.y /= UnityEngine.Screen.height;
                    UnityEngine.Vector2 deltaPos = touch.deltaPosition;
                    deltaPos.x /= UnityEngine.Screen.width;
                    deltaPos.y /= UnityEngine.Screen.height;

                    switch (touch.phase)
                    {
                        // A new finger restarts its elapsed time, start position and delta.
                        case UnityEngine.TouchPhase.Began:
                            timeSinceStart = 0;
                            currentWatch.timeStart = timeCounter;
                            positionStart = position;
                            deltaPos = new UnityEngine.Vector2(0, 0);
                            phase = ScreenTouchPhase.Began;
                            break;

                        case UnityEngine.TouchPhase.Canceled:
                            phase = ScreenTouchPhase.Canceled;
                            break;

                        case UnityEngine.TouchPhase.Ended:
                            phase = ScreenTouchPhase.Ended;
                            break;

                        case UnityEngine.TouchPhase.Moved:
                            phase = ScreenTouchPhase.Moved;
                            break;

                        case UnityEngine.TouchPhase.Stationary:
                            phase = ScreenTouchPhase.Stationary;
                            break;
                    }

                    // The time since the previous update and the tap count come straight from
                    // Unity's Touch rather than from the watch.
                    ScreenTouch screenTouch = new ScreenTouch(touch.fingerId,
                        phase,
                        positionStart,
                        position,
                        deltaPos,
                        (float)timeSinceStart,
                        touch.deltaTime,
                        touch.tapCount);

                    prevScreenTouch[index] = screenTouch;
                }
                timeCounter += UnityEngine.Time.deltaTime;
                return true;
            }

            timeCounter = 0;
            return false;
        }

        ScreenTouchData IScreenTouchOperator.GetInputData()
        {
            state = State.Sent;
            return new ScreenTouchData((ScreenTouch[])prevScreenTouch.Clone());
        }
    }
}
