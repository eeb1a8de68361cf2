/*
 * A static audio front end for the game: clip-name constants become Resources paths under "music/"
 * and "sound/", and static methods pass the loaded clips to MusicPlayer and SoundPlayer. Music
 * remembers the last requested track, so turning music back on resumes it. Turning music off fades
 * it and clears the player's Enable flag only after a coroutine has waited out the fade. Sounds
 * are blocked from repeating while their name sits in a shared set. A per-frame polling coroutine
 * attaches a one-shot click listener to the pressed interactable button, and that listener calls
 * SoundClick.Play.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Elsarex.Framework;

public static class Sounds
{
    /// <summary>
    /// Applied to MusicPlayer.Volume before every PlayMusic call that reaches playback.
    /// </summary>
    public const float MUSIC_GLOBAL_VOLUME = 0.7f;
    public const string MUSIC_MAIN = "main_music";
    public const string MUSIC_BATTLE = "combat_music_3";
    public const string MUSIC_BATTLE_EVENT = "combat_event_music";

    public const float SOUND_GLOBAL_VOLUME = 1f;
    public const string SOUND_BATTLE_MOVE = "combat_move";
    public const string SOUND_BATTLE_MANA_GAIN = "mana_gain";
    public const string SOUND_BATTLE_COMBINATION_3 = "combat_three";
    public const string SOUND_BATTLE_COMBINATION_BONUS = "combat_create";
    public const string SOUND_BATTLE_RUNE_LINE = "combat_activate_bonus";
    public const string SOUND_BATTLE_RUNE_BOMB = "combat_activate_blow";
    public const string SOUND_BATTLE_RUNE_SUPER = "combat_activate_super";
    public const string SOUND_BATTLE_AVANLANCHE = "combat_fill";
    public const string SOUND_BATTLE_FIELD_MIXING = "combat_mixing";
    public const string SOUND_BATTLE_WIN = "combat_win";
    public const string SOUND_BATTLE_LOSE = "combat_losing";
    public const string SOUND_BATTLE_PASS_TURN = "combat_pass";
    public const string SOUND_BATTLE_DAMAGE = "weapon_damage";
    public const string SOUND_UI_REWARD = "recieve_reward";
    public const string SOUND_UI_LEVEL_UP = "level_up";
    public const string SOUND_UI_NEW_RANK = "new_rank";
    public const string SOUND_UI_PORTAL_RECIEVE_OBJECT = "recieve_items";
    public const string SOUND_UI_COMMON_RECIEVE_OBJECT = "recieve_items_stretched";
    public const string SOUND_UI_REFORGE = "item_reforge";
    public const string SOUND_UI_HEROES_MOVE_ICON = "move_object";
    public const string SOUND_UI_WINDOW_OPEN = "window_open";
    public const string SOUND_UI_WINDOW_CLOSE = "window_close";
    public const string SOUND_UI_BUTTON_CLICK = "button";
    public const string SOUND_UI_COINS = "coin_sound";
    public const string SOUND_UI_WINSTRICK_ENDS = "winstrick_down";
    public const string SOUND_UI_HEARTS_UP = "heart_up";
    /// <summary>
    /// A slash in a name resolves into a subfolder, so this loads "sound/portal/start".
    /// </summary>
    public const string SOUND_UI_PORTAL_START = "portal/start";
    public const string SOUND_UI_PORTAL_LOOP = "portal/loop";
    public const string SOUND_UI_PORTAL_END = "portal/end";
    public const string SOUND_UI_REFORGE_START = "reforge/start";
    public const string SOUND_UI_REFORGE_LOOP = "reforge/loop";
    public const string SOUND_UI_REFORGE_END = "reforge/end";

    #region Music
    /// <summary>
    /// Updated even while music is disabled, so a request made then is still remembered and
    /// replayed when music is enabled.
    /// </summary>
    private static string lastMusic = string.Empty;

    /// <summary>
    /// Non-null only while a fade-out is pending, and the MusicEnabled getter reports false during
    /// that time.
    /// </summary>
    private static IEnumerator activeStopMusic = null;

    public static bool MusicEnabled
    {
        get
        {
            return MusicPlayer.Enable && activeStopMusic == null;
        }
        set
        {
            // Cancelling a pending fade first stops that coroutine from clearing
            // MusicPlayer.Enable after music has been turned back on.
            if (activeStopMusic != null)
            {
                Coroutiner.StopCoroutine(activeStopMusic);
                activeStopMusic = null;
            }

            if (value)
            {
                MusicPlayer.Enable = true;
                // force is required here because lastMusic equals the argument, and without it
                // PlayMusic would return at its first check.
                PlayMusic(lastMusic, true);
            }
            else
            {
                float fadeTime = 0.5f;
                MusicPlayer.Stop(fadeTime);
                // The enumerator is stored as the coroutine starts so the setter can cancel it
                // later.
                Coroutiner.StartCoroutine(activeStopMusic = DisableMusicAfterFade(fadeTime));
            }
        }
    }

    private static IEnumerator DisableMusicAfterFade (float fadeTime)
    {
        // Counts down in unscaled time, so a 0.5 s fade finishes after half a real second even
        // when the time scale is zero.
        while (fadeTime > 0f)
        {
            fadeTime -= Time.unscaledDeltaTime;
            yield return null;
        }

        MusicPlayer.Enable = false;
        activeStopMusic = null;

    }

    public static void PlayMusic(string music, bool force = false)
    {
        // A repeat call for the current track returns early, so the looping track does not
        // restart.
        if (lastMusic == music && !force)
            return;
        lastMusic = music;

        // This returns after lastMusic is recorded, so a track requested while music is off or
        // fading starts once music is enabled.
        if (!MusicEnabled)
            return;

        var clip = Resources.Load<AudioClip>("music/" + music);
        MusicPlayer.Volume = MUSIC_GLOBAL_VOLUME;
        MusicPlayer.Play(new AudioClip[] { clip }, 1f, 0, SoundPlayer.Sequence.PlayMode.Loop);
    }
    #endregion Music

    #region Sound
    public static bool SoundEnabled
    {
        get
        {
            return SoundPlayer.Enable;
        }
        set
        {
            SoundPlayer.Enable = value;
        }
    }

    /// <summary>
    /// Holds every sound name that is waiting out its delay or its anti-repeat window; PlaySound
    /// rejects a name while it is present.
    /// </summary>
    private static HashSet<string> activeSounds = new HashSet<string>();

    public static void PlaySound(string sound, float delayInSeconds = 0f, float antiMultiSoundNormalizedTime = 0.35f, MonoBehaviour owner = null)
    {
        if (!SoundPlayer.Enable)
            return;
        
        var clip = Resources.Load<AudioClip>("sound/" + sound);
        // A missing clip starts nothing. A name already in the set is dropped, not queued.
        if (!activeSounds.Contains(sound) && clip != null)
            Coroutiner.StartCoroutine(PlaySoundWithDelay(clip, sound, delayInSeconds, antiMultiSoundNormalizedTime, owner));
    }

    private static IEnumerator PlaySoundWithDelay (AudioClip clip, string soundName, float delay, float antiMultiSoundNormalizedTime, MonoBehaviour owner)
    {
        // The name is added before the delay, so a second request made during the delay is also
        // rejected.
        activeSounds.Add(soundName);
        if (delay > 0f)
            yield return Wait(delay);
        if (clip != null)
        {
            if (owner != null)
                new SoundPlayer.Vocal(owner, SoundPlayer.TimeScaleControlType.WithoutZeroScale).Play(clip);
            else
                SoundPlayer.Play(clip, 1f, SoundPlayer.TimeScaleControlType.WithoutZeroScale);
            
            // Need to keep sound in the set longer to prevent multiple simultaneous sounds.
            if (antiMultiSoundNormalizedTime > 0f)
                yield return Wait(clip.length * antiMultiSoundNormalizedTime);
        }
        // With a 2 s clip and the default 0.35, the name stays blocked for the delay plus 0.7 s.
        // With a factor of 0 or less, it is released as soon as playback starts.
        activeSounds.Remove(soundName);
    }

    // Scaled time, as the sound's pitch follows the time scale; real time while the scale is zero,
    // where the pitch stays 1 and a scaled wait would never end.
    private static object Wait(float seconds)
    {
        // The return type is object so that one expression can yield either wait type.
        return Time.timeScale > 0f ? (object)new WaitForSeconds(seconds) : new WaitForSecondsRealtime(seconds);
    }

    /// <summary>
    /// Non-null while the tracker runs, which makes StartButtonsClickTracker safe to call more than
    /// once.
    /// </summary>
    private static IEnumerator buttonsClickTracker = null;
    /// <summary>
    /// At most one button holds the listener at any time.
    /// </summary>
    private static Button lastSelectedButton = null;

    public static void StartButtonsClickTracker()
    {
        if (buttonsClickTracker != null)
            return;
        Coroutiner.StartCoroutine(buttonsClickTracker = TrackButtonsClick());
    }

    public static void StopButtonsClickTracker()
    {
        if (buttonsClickTracker == null)
            return;
        Coroutiner.StopCoroutine(buttonsClickTracker);
        buttonsClickTracker = null;
        UnsubscribeFromButtonClick();
    }

    private static void SubscribeToButtonClick(Button button)
    {
        // Unsubscribing first moves the listener to the new button instead of leaving listeners on
        // several buttons.
        UnsubscribeFromButtonClick();
        if (button != null)
        {
            lastSelectedButton = button;
            lastSelectedButton.onClick.AddListener(ButtonClickListener);
        }
    }

    private static void UnsubscribeFromButtonClick()
    {
        if (lastSelectedButton != null)
        {
            lastSelectedButton.onClick.RemoveListener(ButtonClickListener);
            lastSelectedButton = null;
        }
    }

    private static void ButtonClickListener()
    {
        SoundClick.Play();
        // The listener is removed after its first click, so each tracked press yields at most one
        // call.
        UnsubscribeFromButtonClick();
    }
    
    private static IEnumerator TrackButtonsClick()
    {
        while (true)
        {
            // Stays -1 for a mouse press, which IsPointerOverGameObject takes as the mouse
            // pointer. When a touch exists, the first touch's fingerId is used instead.
            int touchId = -1;
            bool isTouched = Input.GetMouseButtonDown(0);

            isTouched = isTouched || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began);
            if (isTouched && Input.touchCount > 0) touchId = Input.GetTouch(0).fingerId;

            if (isTouched)
            {
                EventSystem es = EventSystem.current;
                if (es != null)
                {
                    GameObject clickedObject = es.currentSelectedGameObject;
                    // The selected object counts only if the pointer is also over UI.
                    // Non-interactable buttons are skipped below.
                    if (clickedObject != null && es.IsPointerOverGameObject(touchId))
                    {
                        Button button = clickedObject.GetComponent<Button>();
                        if (button != null && button.interactable)
                            SubscribeToButtonClick(button);
                    }
                }
            }

            // Polls once per frame with no exit condition; only StopButtonsClickTracker ends it.
            yield return null;
        }
    }
    #endregion Sound
}
