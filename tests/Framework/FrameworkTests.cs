using System.Collections;
using System.Collections.Generic;
using Elsarex.Framework;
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
    }
}
