/*
 * Plays a three-part sound. The start clip plays first. As it ends, the looping clip fades in
 * while the start clip fades out. When End is called, the loop fades out and stops while the end
 * clip, if wanted, fades in. Clips are loaded from Resources under sound/, and all the timing uses
 * unscaled time on Coroutiner, so the sound runs while the game's time scale is zero.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Elsarex.Framework;

public class SoundLoop
{
    AudioClip clipStart;
    AudioClip clipLoop;
    AudioClip clipEnd;

    bool stopLoop;

    public SoundLoop(string start, string loop, string end, float fade)
    {
        SoundNameStart = start;
        SoundNameLoop = loop;
        SoundNameEnd = end;
        Fade = fade;
        PlayEndSound = true;

        clipStart = Resources.Load<AudioClip>("sound/" + SoundNameStart);
        clipLoop = Resources.Load<AudioClip>("sound/" + SoundNameLoop);
        clipEnd = Resources.Load<AudioClip>("sound/" + SoundNameEnd);
    }

    public string SoundNameStart { get; private set; }
    public string SoundNameLoop { get; private set; }
    public string SoundNameEnd { get; private set; }
    public float Fade { get; private set; }
    public bool PlayEndSound { get; private set; }

    public void Start()
    {
        // All three clips are required, even when the end sound will not be played.
        if (clipStart == null || clipLoop == null || clipEnd == null)
        {
            return;
        }

        Coroutiner.StartCoroutine(PlayLoopCoroutine());
    }

    /// <summary>
    /// Only sets flags. The running coroutine notices on its next frame. A call made before Start
    /// is lost, because the coroutine resets stopLoop.
    /// </summary>
    public void End(bool playEndSound)
    {
        PlayEndSound = playEndSound;

        stopLoop = true;
    }

    Elsarex.Framework.SoundPlayer.Vocal PlayClip(AudioClip clip, bool loop = false)
    {
        var sound = new Elsarex.Framework.SoundPlayer.Vocal(StateManager.Current, Elsarex.Framework.SoundPlayer.TimeScaleControlType.None);
        sound.Play(clip, 1.0f, loop);
        return sound;
    }

    IEnumerator PlayLoopCoroutine()
    {
        var delay = 0f;
        stopLoop = false;

        var startSound = PlayClip(clipStart, false);

        // The loop starts Fade seconds before the start clip ends. For example, a 2 s clip with
        // Fade 0.5 starts the loop after 1.5 s, and the two overlap for 0.5 s. If Fade is at least
        // the clip length, the loop starts at once.
        delay = clipStart.length - Fade;
        while (delay > 0f)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

        Coroutiner.StartCoroutine(FadeSound(startSound, 1f, 0f, Fade));

        var loopSound = PlayClip(clipLoop, true);
        Coroutiner.StartCoroutine(FadeSound(loopSound, 0f, 1f, Fade));

        while (!stopLoop)
        {
            yield return null;
        }
        // The loop is stopped only after its fade-out completes.
        Coroutiner.StartCoroutine(FadeSound(loopSound, 1f, 0f, Fade, () =>
        {
            loopSound.Stop();
        }));

        if (PlayEndSound)
        {
            var endSound = PlayClip(clipEnd, false);
            Coroutiner.StartCoroutine(FadeSound(endSound, 0f, 1f, Fade));
        }
    }

    /// <summary>
    /// Linear volume ramp over time seconds. For example, going from 1 to 0 over 0.5 s, the volume
    /// at 0.2 s is 1 - 0.4 = 0.6. The ramp ends early if the sound stops playing, but the volume is
    /// still set to end and atEndAction still runs.
    /// </summary>
    IEnumerator FadeSound(Elsarex.Framework.SoundPlayer.Vocal sound, float start, float end, float time, Action atEndAction = null)
    {
        sound.Volume = start;

        var currentTime = 0f;
        while (sound.IsPlaying)
        {
            currentTime += Time.unscaledDeltaTime;

            var t = currentTime / time;
            if (t >= 1f)
            {
                break;
            }
            sound.Volume = start + (end - start) * t;

            yield return null;
        }

        sound.Volume = end;

        if (atEndAction != null)
        {
            atEndAction();
        }
    }
}
