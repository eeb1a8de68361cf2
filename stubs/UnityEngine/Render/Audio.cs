// Stand-in for Unity's audio (UnityEngine): AudioClip, AudioSource, AudioListener. No sound is
// made; a source holds its settings and plays from Play until Stop, or until a clip of known
// length has run out when not looping.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private float startTime;
        private float pausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }

        private float Elapsed { get { return paused ? pausedAt : Time.unscaledTime - startTime; } }

        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (!loop && clip != null && clip.length > 0f && Elapsed >= clip.length) playing = false;
                return playing;
            }
        }

        public float time
        {
            get
            {
                if (!playing) return 0f;
                float t = Elapsed;
                return clip != null && clip.length > 0f ? (loop ? t % clip.length : Math.Min(t, clip.length)) : t;
            }
            set { startTime = Time.unscaledTime - value; pausedAt = value; }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            startTime = Time.unscaledTime;
        }


        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (!playing || paused) return;
            pausedAt = Time.unscaledTime - startTime;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            startTime = Time.unscaledTime - pausedAt;
            paused = false;
        }

        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
