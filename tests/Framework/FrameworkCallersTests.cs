using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Elsarex.Framework;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    /// <summary>
    /// Part 001 as the game's own classes use it, under the stand-in's frame loop.
    /// </summary>
    [Collection("Engine")]
    public class FrameworkCallersTests
    {
        class PoolListener : ISubscriber<PoolManager.InstantiateResult, VisualEffectAbstract.EffectType>
        {
            public readonly List<string> Got = new List<string>();

            public void Event(PoolManager.InstantiateResult eventData, VisualEffectAbstract.EffectType eventId)
            {
                Got.Add(eventId + " " + eventData.error);
            }
        }

        // The game's coin effect; the subclass only shows which effects the game counts as active.
        class Coin : VisualEffectCoin
        {
            public static List<VisualEffectAbstract> Active { get { return activeEffectsList; } }
        }

        [Fact]
        public void CoinEffectFliesToItsEndAndReturnsItselfToThePool()
        {
            EngineLoop.Reset();
            var listener = new PoolListener();
            VisualEffectCoin.Initialize(listener);
            EngineLoop.Frame();
            Assert.Equal(new[] { "Coin False" }, listener.Got);

            // A coin as its prefab holds it: the mesh sprite beside the effect.
            var go = new GameObject("coin", typeof(MeshFilter), typeof(MeshRenderer));
            go.AddComponent<CompoundSpriteAdvanced>();
            var coin = go.AddComponent<Coin>();
            var ends = new List<string>();
            coin.PlayTransition(Vector3.zero, new Vector3(4f, 2f, 0f), (result, position, data) => ends.Add(result + " " + position + " " + data), "reward");

            EngineLoop.Run(30);
            Assert.Empty(ends);
            Assert.True(go.activeSelf);

            EngineLoop.Run(40);
            Assert.Equal(new[] { "Done " + new Vector3(4f, 2f, 0f) + " reward" }, ends);
            Assert.True(coin.IsAcquired);
            Assert.False(go.activeSelf);
            Assert.Equal("Elsarex.Framework.PoolManager", coin.transform.parent.name);
            Assert.DoesNotContain(coin, Coin.Active);
            EngineLoop.Reset();
        }

        // The game sets its sound players up once per process and keeps their storage across scenes, which
        // EngineLoop.Reset destroys; a new start here runs their static set-up again, as a new process would.
        static void NewStart()
        {
            var types = new[] { typeof(SoundPlayer), typeof(MusicPlayer), typeof(Sounds) };
            foreach (var type in types)
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            EngineLoop.Reset();
            foreach (var type in types)
            {
                var setUp = new DynamicMethod("SetUp" + type.Name, null, Type.EmptyTypes, type.Module, true);
                var il = setUp.GetILGenerator();
                il.Emit(OpCodes.Call, type.TypeInitializer);
                il.Emit(OpCodes.Ret);
                setUp.Invoke(null, null);
            }
        }

        static AudioSource[] PlayingSources()
        {
            return GameObject.Find(typeof(SoundPlayer).ToString()).GetComponents<AudioSource>().Where(source => source.isPlaying).ToArray();
        }

        [Fact]
        public void SoundAndMusicSwitchesMuteTheirPlayersAndAreKeptForTheNextStart()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            NewStart();

            Sounds.PlayMusic(Sounds.MUSIC_MAIN);
            EngineLoop.Run(90);
            var music = Assert.Single(PlayingSources());
            Assert.Equal(Sounds.MUSIC_GLOBAL_VOLUME, music.volume, 3);

            // The sound switch mutes the listener; the music ignores it.
            Sounds.SoundEnabled = false;
            Assert.Equal(0f, AudioListener.volume);
            Assert.True(music.ignoreListenerVolume && music.isPlaying);

            // The music switch fades the music out and stops it.
            Sounds.MusicEnabled = false;
            EngineLoop.Run(60);
            Assert.Empty(PlayingSources());
            Assert.False(Sounds.MusicEnabled);

            // The next start reads both switches back from the saved PlayerPrefs and plays no music.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder + "-other");
            PlayerPrefs.HasKey("musicEnabled");
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            NewStart();
            Assert.False(Sounds.SoundEnabled);
            Assert.False(Sounds.MusicEnabled);
            Sounds.PlayMusic(Sounds.MUSIC_MAIN);
            EngineLoop.Run(10);
            Assert.Empty(PlayingSources());

            // Turned on again, the music of the current state plays.
            Sounds.MusicEnabled = true;
            Sounds.SoundEnabled = true;
            EngineLoop.Run(10);
            Assert.Single(PlayingSources());
            Assert.Equal(1f, AudioListener.volume);
            Assert.Equal(1, PlayerPrefs.GetInt("musicEnabled"));
            EngineLoop.Reset();
        }

        class Owner : MonoBehaviour
        {
        }

        [Fact]
        public void QueuePlaysItsLastClipOutAndAFadeOutCallsBackOnce()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
            NewStart();
            var clip = new AudioClip();

            var queue = new SoundPlayer.Queue(new GameObject("owner").AddComponent<Owner>(), SoundPlayer.TimeScaleControlType.None);
            queue.PlayLast(clip);
            EngineLoop.Run(5);
            Assert.True(queue.IsPlaying);

            var calls = 0;
            var sequence = new SoundPlayer.Sequence(new[] { clip });
            sequence.PlayFadeIn(0, 0f, 1f, SoundPlayer.Sequence.PlayMode.Loop);
            EngineLoop.Run(2);
            sequence.StopFadeOut(0.1f, () => calls++);
            EngineLoop.Run(10);
            Assert.Equal(1, calls);
            sequence.PlayFadeIn(0, 0f, 1f, SoundPlayer.Sequence.PlayMode.Loop);
            EngineLoop.Run(2);
            sequence.Stop();
            Assert.Equal(1, calls);
            EngineLoop.Reset();
        }
    }
}
