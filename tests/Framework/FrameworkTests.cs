using System.Collections;
using System.Collections.Generic;
using Elsarex.Framework;
using Elsarex.Framework.Input;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    [Collection("Engine")]
    public class FrameworkTests
    {
        class Recorder : ISubscriber<int, string>
        {
            public readonly List<string> Got = new List<string>();
            public PublisherMass<int> Publisher;
            public Recorder Unsubscribe;

            public void Event(int eventData, string eventId)
            {
                Got.Add(eventId + eventData);
                if (eventData == 1 && Publisher != null)
                {
                    Publisher.Send(2);
                    if (Unsubscribe != null)
                        Publisher.Remove(Unsubscribe);
                }
            }
        }

        [Fact]
        public void PublisherQueuesEventsSentDuringSendAndSkipsRemovedSubscribers()
        {
            var publisher = new PublisherMass<int>();
            var first = new Recorder { Publisher = publisher };
            var second = new Recorder();
            first.Unsubscribe = second;
            publisher.Add(first, "a");
            publisher.Add(second, "b");

            publisher.Send(1);

            Assert.Equal(new[] { "a1", "a2" }, first.Got);
            Assert.Empty(second.Got);
        }

        class Probe : MonoCached
        {
            public static readonly List<string> Log = new List<string>();

            protected override void Awake()
            {
                base.Awake();
                Log.Add("Awake");
            }

            void Start()
            {
                Log.Add("Start");
                StartCoroutine(Waiting());
            }

            void Update()
            {
                if (Log.Count < 4)
                    Log.Add("Update");
            }

            IEnumerator Waiting()
            {
                yield return new WaitForSeconds(0.05f);
                Log.Add("Waited " + (selfTransform == transform));
            }
        }

        [Fact]
        public void MonoCachedRunsAwakeStartUpdateAndCoroutineUnderTheFrameLoop()
        {
            EngineLoop.Reset();
            Probe.Log.Clear();

            var probe = MonoCached.Build<Probe>();
            Assert.Equal(new[] { "Awake" }, Probe.Log);

            EngineLoop.Run(10);

            Assert.Equal(new[] { "Awake", "Start", "Update", "Update", "Waited True" }, Probe.Log);
            EngineLoop.Reset();
        }

        class Ticks : ISubscriber<float, string>
        {
            public readonly List<string> Got = new List<string>();

            public void Event(float eventData, string eventId)
            {
                Got.Add(eventId);
            }
        }

        [Fact]
        public void LoopedTimeEventsKeepEachStepsRemainderAndGoOnAfterTheSubscribersAreCleared()
        {
            var timer = new PublisherTimeEvent { Loop = true };
            var ticks = new Ticks();
            timer.Subscribe(0.5f, ticks, "half");
            timer.Subscribe(0.75f, ticks, "late");

            var seen = new List<float>();
            for (int i = 0; i < 6; i++)
                seen.Add(timer.UpdateTimer(0.375f));

            Assert.Equal(new[] { 0.375f, 0.75f, 0.125f, 0.5f, 0.875f, 0.25f }, seen);
            Assert.Equal(new[] { "half", "late", "half", "late" }, ticks.Got);
            timer.ClearSubscrubers();
            Assert.Equal(0.75f, timer.UpdateTimer(0.5f));
        }

        class Tween : InterpolatorSingleFunction
        {
            public float Last = -1f;

            protected override void Interpolate(float f)
            {
                Last = f;
            }
        }

        [Fact]
        public void InterpolatorOfZeroTimeJumpsToItsEndAndStops()
        {
            EngineLoop.Reset();
            var tween = new GameObject("tween").AddComponent<Tween>();
            tween.time = 0f;
            tween.Play();

            EngineLoop.Run(3);

            Assert.Equal(1f, tween.Last);
            Assert.False(tween.IsActive);
            EngineLoop.Reset();
        }

        // Polls the mouse as ScreenTouchManager does: until it has nothing more for this frame.
        class MouseReader : IMonoProxyListener
        {
            readonly IScreenTouchOperator mouse = new ScreenTouchOperatorMouse();
            public ScreenTouch Last;

            public void ProxyEvent(MonoEvent monoEvent)
            {
                while (mouse.InputDataAvalible())
                    Last = mouse.GetInputData()[0];
            }
        }

        [Fact]
        public void HeldMouseButtonAgesByOneFrameTimePerFrame()
        {
            EngineLoop.Reset();
            var reader = new MouseReader();
            MonoProxyUpdate.Build(reader);
            EngineLoop.Frame();

            Input.PressMouseButton(0, new Vector3(640f, 360f, 0f));
            EngineLoop.Run(31);

            Assert.Equal(ScreenTouchPhase.Stationary, reader.Last.Phase);
            Assert.Equal(30 * Time.deltaTime, reader.Last.TimeElapsed, 4);
            EngineLoop.Reset();
        }
    }
}
