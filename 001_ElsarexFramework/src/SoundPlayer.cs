/*
 * Plays sounds from a pool of AudioSource components kept on one persistent GameObject. One-shot
 * clips go through Play with no owning player and are reclaimed lazily once they have stopped. The
 * Loop, Queue, Sequence and Vocal players each hold at most one pooled source, obtained through
 * TakeSource, which also adds the player to an active list. On each event from the update proxy,
 * the listener calls Update on every active player and drops those that return false, then
 * refreshes pitch on owner-less sources. The enabled flag is saved in PlayerPrefs and applied
 * through AudioListener.volume.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elsarex.Framework
{
    public static class SoundPlayer
    {
        /// <summary>
        /// None leaves pitch untouched, WithZeroScale sets pitch to Time.timeScale even when it is
        /// 0, and WithoutZeroScale does the same but uses pitch 1 while timeScale is 0.
        /// </summary>
        public enum TimeScaleControlType
        {
            None,
            WithZeroScale,
            WithoutZeroScale
        }

        /// <summary>
        /// Record kept for each pooled source: a null Player marks a one-shot source whose pitch
        /// the listener refreshes, while a non-null Player marks a source owned and updated by that
        /// player.
        /// </summary>
        public class PlayInfo
        {
            private SoundPlayer.TimeScaleControlType timeScaleType = SoundPlayer.TimeScaleControlType.WithoutZeroScale;
            private ISoundPlayer player;

            public SoundPlayer.TimeScaleControlType TimeScaleType
            {
                get
                {
                    return timeScaleType;
                }

                set
                {
                    timeScaleType = value;
                }
            }

            public ISoundPlayer Player
            {
                get
                {
                    return player;
                }

                set
                {
                    player = value;
                }
            }
        }


        /// <summary>
        /// Update returns false when the player has finished or lost its owner, which makes the
        /// listener drop it from the active list.
        /// </summary>
        public interface ISoundPlayer
        {
            bool Update();
            void Stop();
        }


        /// <summary>
        /// PlayerPrefs key holding the enabled flag as 1 or 0.
        /// </summary>
        private const string ENABLED_KEY = "soundsEnabled";

        /// <summary>
        /// The volume is kept apart from the listener volume so that disabling and re-enabling
        /// sound restores it rather than leaving 0.
        /// </summary>
        private static float soundVolume = 1f;
        private static bool soundEnable = true;
        private static GameObject soundSourceStorage = null;
        private static MonoProxyUpdate soundSourceMonoProxy = null;

        /// <summary>
        /// Every source ever built, each mapped to its current PlayInfo; the listener walks it to
        /// refresh one-shot pitch, and GetAudioSource scans it for finished sources.
        /// </summary>
        private static Dictionary<AudioSource, PlayInfo> soundSources = new Dictionary<AudioSource, PlayInfo>();
        /// <summary>
        /// Sources ready for reuse; GetAudioSource pops from here before building new ones.
        /// </summary>
        private static Stack<AudioSource> soundSourceFreeStack = new Stack<AudioSource>();
        /// <summary>
        /// Players ticked by the listener; TakeSource adds to it and the listener removes finished
        /// or null entries.
        /// </summary>
        private static LinkedList<ISoundPlayer> playerActiveList = new LinkedList<ISoundPlayer>();

        public static bool Enable
        {
            get
            {
                return soundEnable;
            }

            // Disabling sets the listener volume to 0 without losing soundVolume, and every
            // assignment is also written to PlayerPrefs.
            set
            {
                soundEnable = value;

                // controls global sound through the listener
                AudioListener.volume = ( soundEnable ) ? soundVolume : 0f;
                SavedEnable = value;
            }
        }

        public static float Volume
        {
            get
            {
                return soundVolume;
            }

            // While sound is disabled the new volume is only stored; the listener stays at 0 until
            // Enable is set to true.
            set
            {
                soundVolume = value;
                AudioListener.volume = ( soundEnable ) ? soundVolume : 0f;
            }
        }

        private static bool SavedEnable
        {
            get
            {
                // A missing key reads as 1, so sound starts enabled on first run.
                return PlayerPrefs.GetInt( ENABLED_KEY, 1 ) == 1;
            }
            set
            {
                PlayerPrefs.SetInt( ENABLED_KEY, ( value ) ? 1 : 0 );
                PlayerPrefs.Save();
            }
        }


        #region STATIC_CONSTR

        /// <summary>
        /// Creates the proxy whose GameObject stores all sources and is kept across scene loads. It
        /// then assigns the saved flag through Enable, which applies the listener volume and writes
        /// the flag back to PlayerPrefs.
        /// </summary>
        static SoundPlayer()
        {
            soundSourceMonoProxy = MonoProxyUpdate.Build( new MonoProxyUpdateListener() );

            soundSourceStorage = soundSourceMonoProxy.gameObject;
            soundSourceStorage.name = typeof( SoundPlayer ).ToString();
            GameObject.DontDestroyOnLoad( soundSourceStorage );

            Enable = SavedEnable;
        }

        #endregion STATIC_CONSTR


        #region Wrap_OLD

        /// <summary>
        /// Plays a given <paramref name="audioClip"/> from an available <see cref="AudioSource"/> which is taken from <see cref="SoundPlayer"/> object pool. 
        /// </summary>
        /// <param name="audioClip">An <see cref="AudioClip"/> to play.</param>
        /// <param name="volume">Sound volume.</param>
        /// <param name="timeScaleType">A type of time scale affecting to the pitch of the <see cref="AudioSource"/>.</param>
        public static void Play( AudioClip audioClip, float volume, TimeScaleControlType timeScaleType )
        {
            // A null player leaves the source out of the active list; its PlayInfo has no Player,
            // so the listener keeps its pitch in step and GetAudioSource can reclaim it after the
            // clip ends.
            AudioSource audioSource = GetAudioSource( null, timeScaleType );

            audioSource.clip = audioClip;
            audioSource.volume = volume;
            audioSource.Play();
        }

        /// <summary>
        /// Stops and detaches every pooled source and empties the free stack. Afterwards, stopped
        /// sources are only reused through the scan in GetAudioSource, or when a player's Stop
        /// pushes its source back.
        /// </summary>
        public static void Clear()
        {
            foreach (KeyValuePair<AudioSource, PlayInfo> kvp in soundSources)
            {
                kvp.Key.Stop();
                kvp.Key.clip = null;
                kvp.Value.Player = null;
            }

            soundSourceFreeStack.Clear();

            // Each player's Stop runs after the free stack is cleared, so sources returned by
            // those calls land on the fresh stack.
            foreach (var player in playerActiveList) {
                player.Stop();

            }


            playerActiveList.Clear();

        }

        #endregion Wrap_OLD


        /// <summary>
        /// Reuses a pooled source when possible and builds one only when none is free; the new
        /// PlayInfo replaces whatever record the source had, and the pitch is set immediately for
        /// the chosen time scale type.
        /// </summary>
        private static AudioSource GetAudioSource( ISoundPlayer player, TimeScaleControlType timeScaleType )
        {

            AudioSource audioSource = null;
            PlayInfo playInfo = new PlayInfo { Player = player, TimeScaleType = timeScaleType };

            // Reclaiming is lazy: only when the stack is empty are sources that have stopped and
            // have no owning player returned to it. ReturnSource adds a key only when it is
            // missing, and every key here exists, so the dictionary is not changed while it is
            // enumerated.
            if (soundSourceFreeStack.Count == 0) {
                
                foreach (var itSouce in soundSources) {
                    
                    if (!itSouce.Key.isPlaying && itSouce.Value.Player == null) {
                        
                        ReturnSource(itSouce.Key);
                    
                    }
                
                }
            
            }


            if( soundSourceFreeStack.Count > 0 )
            {
                audioSource = soundSourceFreeStack.Pop();
            }
            else
            {
                audioSource = BuildAudioSource();
            }
            
            // emulating a dictionary with missing keys ( as if they were null )
            if( soundSources.ContainsKey( audioSource ) )
            {
                soundSources[audioSource] = playInfo;
            }
            else
            {
                soundSources.Add( audioSource, playInfo );
            }

            // ReturnSource disables pooled sources, so a source is switched back on before it is
            // handed out.
            audioSource.enabled = true;
            
            switch( timeScaleType )
            {
                case TimeScaleControlType.WithoutZeroScale:
                    // With WithoutZeroScale and timeScale 0, pitch becomes 1; with timeScale 0.5
                    // it becomes 0.5.
                    audioSource.pitch = ( Time.timeScale == 0f ) ? 1f : Time.timeScale; 
                    break;
                case TimeScaleControlType.WithZeroScale:
                    audioSource.pitch = Time.timeScale; 
                    break;
            }

            return audioSource;
        }

        private static AudioSource TakeSource( ISoundPlayer player, TimeScaleControlType timeScaleType )
        {
            // The Contains check keeps a player from being listed twice, which would call its
            // Update twice per tick; it is a linear search over the active list.
            if( !playerActiveList.Contains( player ) )
            {
                playerActiveList.AddLast( player );
            }

            return GetAudioSource( player, timeScaleType );
        }

        /// <summary>
        /// Resets loop and listener flags so the next user starts from defaults, disables the
        /// source while it is pooled, and pushes it onto the free stack.
        /// </summary>
        private static void ReturnSource( AudioSource audioSource )
        {
            audioSource.Stop();
            audioSource.clip = null;
            audioSource.loop = false;
            audioSource.ignoreListenerPause = false;
            audioSource.ignoreListenerVolume = false;
            audioSource.enabled = false;

            soundSourceFreeStack.Push( audioSource );

            // emulating a dictionary with missing keys ( as if they were null )
            if( !soundSources.ContainsKey( audioSource ) )
            {
                soundSources.Add( audioSource, null );
            }
        }

        private static AudioSource BuildAudioSource()
        {
            // Each new source is another component on the shared storage object.
            return soundSourceStorage.AddComponent<AudioSource>();
        }


        private class MonoProxyUpdateListener : IMonoProxyListener
        {
            void IMonoProxyListener.ProxyEvent( MonoEvent monoEvent )
            {
                // The next node is captured before the current one can be removed, so removing it
                // does not break the walk; null entries and players whose Update returns false are
                // dropped.
                if( playerActiveList.Count > 0 )
                {
                    LinkedListNode<ISoundPlayer> next = playerActiveList.First;

                    while( next != null )
                    {
                        LinkedListNode<ISoundPlayer> current = next;
                        next = next.Next;

                        if( current.Value == null )
                        {
                            playerActiveList.Remove( current );
                            continue;
                        }

                        if( !current.Value.Update() )
                        {
                            playerActiveList.Remove( current );
                        }
                    }
                }

                // Only sources without an owning player get their pitch refreshed here; owned
                // sources are handled by UpdatePitch inside their player's Update.
                foreach( var kvp in soundSources )
                {
                    if( kvp.Value.Player == null
                        && kvp.Key.isPlaying )
                    {
                        switch( kvp.Value.TimeScaleType )
                        {
                            case TimeScaleControlType.WithoutZeroScale:
                                kvp.Key.pitch = ( Time.timeScale == 0f ) ? 1f : Time.timeScale; 
                                break;
                            case TimeScaleControlType.WithZeroScale:
                                kvp.Key.pitch = Time.timeScale; 
                                break;
                        }
                    }
                }
            }
        }


        #region PUBLIC_CLASS

        #region SoundPlayerBase

        /// <summary>
        /// Base for the players: holds at most one pooled source, null while none is held, and the
        /// properties fall back to 0 or false when there is none.
        /// </summary>
        public abstract class Player
        {
            #region VARS

            protected MonoBehaviour owner;
            protected AudioSource audioSource;
            protected bool haveOwner;

            #endregion VARS

            #region PART_SOUND_PLAYER

            public virtual float Volume
            {
                get
                {
                    if( audioSource != null )
                    {
                        return audioSource.volume;
                    }
                    else
                    {
                        return 0f;
                    }
                }

                set
                {
                    if( audioSource != null )
                    {
                        audioSource.volume = value;
                    }
                }
            }

            public bool IgnoreListenerVolume
            {
                get
                {
                    if( audioSource != null )
                    {
                        return audioSource.ignoreListenerVolume;
                    }
                    else
                    {
                        return false;
                    }
                }

                set
                {
                    if( audioSource != null )
                    {
                        audioSource.ignoreListenerVolume = value;
                    }
                }
            }

            public bool IgnoreListenerPause
            {
                get
                {
                    if( audioSource != null )
                    {
                        return audioSource.ignoreListenerPause;
                    }
                    else
                    {
                        return false;
                    }
                }

                set
                {
                    if( audioSource != null )
                    {
                        audioSource.ignoreListenerPause = value;
                    }
                }
            }


            public bool IsPlaying
            {
                get
                {
                    if( audioSource != null )
                    {
                        return audioSource.isPlaying;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            protected TimeScaleControlType timeScaleType = TimeScaleControlType.WithoutZeroScale;

            public TimeScaleControlType TimeScaleType 
            { 
                get 
                { 
                    return timeScaleType; 
                } 
            }

            public Player( MonoBehaviour owner, TimeScaleControlType timeScaleType )
            {
                this.owner = owner;
                this.timeScaleType = timeScaleType;
                // haveOwner records whether an owner was passed at construction, so Sequence can
                // tell an ownerless player from one whose owner is gone.
                haveOwner = ( owner != null );
            }

            /// <summary>
            /// Returns the held source to the pool and forgets the owner; players that check their
            /// owner will then fail that check on their next Update.
            /// </summary>
            public void Clear()
            {
                ReturnSourceToPlayer();

                owner = null;
            }


            #endregion PART_SOUND_PLAYER


            /// <summary>
            /// Setting the field to null after returning the source keeps the player from touching
            /// a source that another user may now hold.
            /// </summary>
            protected void ReturnSourceToPlayer()
            {
                if( audioSource != null )
                {
                    ReturnSource( audioSource );
                    audioSource = null;
                }
            }

            protected void UpdatePitch()
            {
                if( audioSource == null )
                {
                    return;
                }

                switch( timeScaleType )
                {
                    case TimeScaleControlType.WithoutZeroScale:
                        audioSource.pitch = ( Time.timeScale == 0f ) ? 1f : Time.timeScale; 
                        break;
                    case TimeScaleControlType.WithZeroScale:
                        audioSource.pitch = Time.timeScale; 
                        break;
                }
            }
        }

        #endregion SoundPlayerBase


        #region Loop

        /// <summary>
        /// Plays one clip on a looping source for as long as its owner component exists and is
        /// enabled.
        /// </summary>
        public class Loop : Player, ISoundPlayer
        {
            #region STATIC_CONSTR

            public Loop( MonoBehaviour owner, TimeScaleControlType timeScaleType ) :
                base( owner, timeScaleType )
            {
            }

            #endregion STATIC_CONSTR


            public void Play( AudioClip audioClip )
            {
                Play( audioClip, 1f );
            }

            public void Play( AudioClip audioClip, float volume )
            {
                // The source is taken only when none is held, so calling Play again swaps the clip
                // on the same source.
                TakeSourceFromPlayer();
                
                audioSource.loop = true;
                audioSource.clip = audioClip;
                audioSource.volume = volume;
                audioSource.Play();
            }

            public void Stop()
            {
                ReturnSourceToPlayer();
            }

            #region IMonoProxyListener

            bool ISoundPlayer.Update()
            {
                if( audioSource != null )
                {
                    UpdatePitch();

                    // Unity compares a destroyed MonoBehaviour as equal to null, so either
                    // destroying or disabling the owner stops the loop and removes it from the
                    // active list.
                    bool validOwner = ( owner != null && owner.enabled );
                    
                    if( !validOwner )
                    {
                        Stop();
                    }
                    
                    return validOwner;
                }
                else
                {
                    // A Loop without a source, for example after Stop, returns false and leaves
                    // the active list; a later Play takes a source again and registers the player
                    // again.
                    Stop();

                    return false;
                }
            }

            #endregion IMonoProxyListener


            #region PRIVATE_FUNC

            private void TakeSourceFromPlayer()
            {
                if( audioSource == null )
                {
                    audioSource = TakeSource( this, timeScaleType );
                }
            }

            #endregion PRIVATE_FUNC
        }

        #endregion Loop

        #region Queue

        /// <summary>
        /// Plays queued clips one after another on a single source, starting the next clip whenever
        /// the current one has finished.
        /// </summary>
        public class Queue : Player, ISoundPlayer
        {
            #region VARS

            private enum Place
            {
                First,
                Last
            }

            private LinkedList<AudioClip> queueList = new LinkedList<AudioClip>();

            #endregion VARS

            #region STATIC_CONSTR

            public Queue( MonoBehaviour owner, TimeScaleControlType timeScaleType ) :
                base( owner, timeScaleType )
            {
            }

            #endregion STATIC_CONSTR

            #region PUBLIC_FUNC

            public void PlayFirst( AudioClip clip )
            {
                AddToPlayQueue( clip, Place.First );
            }

            public void PlayLast( AudioClip clip )
            {
                AddToPlayQueue( clip, Place.Last );
            }

            /// <summary>
            /// Runs one update step at once rather than waiting for the next listener tick, so the
            /// first queued clip can start immediately.
            /// </summary>
            public void PlayNow()
            {
                InternalUpdate();
            }

            /// <summary>
            /// Clears pending clips as well as returning the source, so a later PlayFirst or
            /// PlayLast starts from an empty queue.
            /// </summary>
            public void Stop()
            {
                queueList.Clear();

                if( audioSource != null )
                {
                    ReturnSource( audioSource );
                }

                audioSource = null;
            }

            #endregion PUBLIC_FUNC

            #region IMonoProxyListener

            bool ISoundPlayer.Update()
            {
                return InternalUpdate();
            }
            #endregion IMonoProxyListener

            #region PRIVATE_FUNC

            private bool InternalUpdate()
            {
                // Continues while clips remain or one is still playing, and only while the owner
                // is alive and enabled; with the queue [A, B] and nothing playing, A starts and
                // the queue becomes [B].
                if ((queueList.Count > 0 || (audioSource != null && audioSource.isPlaying)) && owner != null && owner.enabled)
                {
                    if (!audioSource.isPlaying)
                    {
                        audioSource.clip = queueList.First.Value;
                        audioSource.Play();

                        queueList.RemoveFirst();
                    }

                    UpdatePitch();

                    return true;
                }
                else
                {
                    Stop();
                    
                    return false;
                }
            }

            private void AddToPlayQueue( AudioClip clip, Place place )
            {
                switch( place )
                {
                    case Place.First:
                        queueList.AddFirst( clip );
                        break;
                    case Place.Last:
                        queueList.AddLast( clip );
                        break;
                }
                
                // Adding a clip only secures a source and registers the player; playback starts on
                // the next tick or through PlayNow.
                TakeSourceFromPlayer();
            }

            private void TakeSourceFromPlayer()
            {
                if( audioSource == null )
                {
                    audioSource = TakeSource( this, timeScaleType );
                }
            }

            #endregion PRIVATE_FUNC
        }

        #endregion Queue


        #region Group

        /// <summary>
        /// Picks clips from a fixed array and plays them as one-shots through SoundPlayer.Play, so
        /// no player object or owner is tracked. The resource-folder constructor keeps the default
        /// WithoutZeroScale.
        /// </summary>
        public class Group
        {
            private AudioClip[] audioClipArray;
            private TimeScaleControlType timeScaleType = TimeScaleControlType.WithoutZeroScale;

            #region STATIC_CONSTR

            public Group( AudioClip[] audioClipArray, TimeScaleControlType timeScaleType )
            {
                this.audioClipArray = audioClipArray;
                this.timeScaleType = timeScaleType;
            }

            public Group( string resourceFolder )
            {
                audioClipArray = Resources.LoadAll<AudioClip>( resourceFolder );
            }

            #endregion STATIC_CONSTR

            #region FUNC

            public void PlayRandom()
            {
                PlayRandom( 1f );
            }

            public void PlayRandom( float volume )
            {
                // The integer Range excludes its upper bound, so an index from 0 to Length - 1 is
                // chosen; on an empty array it yields 0, and Play then does nothing because Length
                // is not greater than 0.
                Play( UnityEngine.Random.Range( 0, audioClipArray.Length ), volume );
            }

            public void Play( int index, float volume )
            {
                if( audioClipArray != null
                    && audioClipArray.Length > index )
                {
                    SoundPlayer.Play( audioClipArray[index], volume, timeScaleType );
                }
            }

            #endregion FUNC

        }
        #endregion Group

        #region Sequence

        /// <summary>
        /// Plays AudioClipArray clips in order on one source, with an optional fade-in at the start
        /// and a fade-out on stop; PlayMode controls what happens after the last clip.
        /// </summary>
        public class Sequence : Player, ISoundPlayer
        {
            /// <summary>
            /// Once stops after the last clip, Loop wraps back to the first, and ClampForever keeps
            /// repeating the last clip.
            /// </summary>
            public enum PlayMode
            {
                Once,
                Loop,
                ClampForever
            }

            private enum Mode
            {
                Normal,
                FadeIn,
                FadeOut,
                Stop
            }

            /// <summary>
            /// Update reads mode on every tick: FadeIn raises the volume, FadeOut lowers it and
            /// Stop makes Update return false.
            /// </summary>
            private Mode mode;

            private int index;
            private PlayMode playMode;
            
            private float volume = 1f;
            private float timeDeltaMulti = 1f;

            private System.Action fadeOutCallback;

            /// <summary>
            /// Setting the volume during a fade-in ends the fade, so later ticks do not overwrite
            /// the value set here.
            /// </summary>
            public override float Volume
            {
                get 
                { 
                    return base.Volume; 
                }
                set 
                {
                    base.Volume = value; 

                    if( mode == Mode.FadeIn ) 
                    { 
                        mode = Mode.Normal; 
                    } 
                }
            }

            public AudioClip[] AudioClipArray
            {
                get;
                set;
            }


            /// <summary>
            /// Without an owner, haveOwner is false and playback continues regardless of any
            /// component's state.
            /// </summary>
            public Sequence( AudioClip[] audioClipArray, TimeScaleControlType timeScaleType = TimeScaleControlType.WithoutZeroScale )
                : base( null, timeScaleType )
            {
                AudioClipArray = audioClipArray;
            }

            public Sequence( AudioClip[] audioClipArray, MonoBehaviour owner, TimeScaleControlType timeScaleType )
                : base( owner, timeScaleType )
            {
                AudioClipArray = audioClipArray;
            }

            public Sequence( string resourceFolder, MonoBehaviour owner, TimeScaleControlType timeScaleType )
                : base( owner, timeScaleType )
            {
                AudioClipArray = Resources.LoadAll<AudioClip>( resourceFolder );
            }

            public void PlayFadeIn( int startIndex, float fadeDuration, float volume, PlayMode playMode )
            {
                Play( startIndex, Mode.FadeIn, fadeDuration, volume, playMode );
            }

            public void StopFadeOut( float fadeDuration )
            {
                StopFadeOut( fadeDuration, null );
            }

            /// <summary>
            /// The fade rate is taken from the current volume so it reaches 0 in fadeDuration:
            /// volume 0.8 over 2 seconds drops 0.4 per second. Without a source the callback runs
            /// at once, and passing null keeps any callback already set.
            /// </summary>
            public void StopFadeOut( float fadeDuration, System.Action callback )
            {
                if( audioSource != null )
                {
                    mode = Mode.FadeOut;
                    
                    SetDeltaMultiplyer( fadeDuration, audioSource.volume );

                    if( callback != null )
                    {
                        fadeOutCallback = callback;
                    }
                }
                else
                {
                    if( callback != null )
                    {
                        callback.Invoke();
                    }
                }
            }

            /// <summary>
            /// The callback is cleared before it is invoked, so a callback that calls Stop or
            /// StopFadeOut again does not run a second time; mode Stop makes the next Update return
            /// false.
            /// </summary>
            public void Stop()
            {
                ReturnSourceToPlayer();
                
                mode = Mode.Stop;

                if( fadeOutCallback != null )
                {
                    System.Action callback = fadeOutCallback;
                    fadeOutCallback = null;
                    callback.Invoke();
                }
            }


            /// <summary>
            /// An existing source is kept, so restarting only resets index, mode, target volume and
            /// play mode. The fade rate uses the target volume, so a fade-in from 0 takes
            /// fadeDuration: volume 0.5 over 2 seconds rises 0.25 per second.
            /// </summary>
            private void Play( int startIndex, Mode mode, float fadeDuartion, float volume, PlayMode playMode )
            {
                if( AudioClipArray == null )
                {
                    return;
                }

                if( audioSource == null )
                {
                    audioSource = TakeSource( this, timeScaleType );
                }

                index = startIndex;
                this.mode = mode;

                SetDeltaMultiplyer( fadeDuartion, volume );

                this.volume = volume;
                this.playMode = playMode;

                if( mode == Mode.FadeIn )
                {
                    audioSource.volume = 0f;
                }
            }

            /// <summary>
            /// A fade time of 0 or less sets a very large multiplier, so the first tick's step
            /// passes the target and the fade completes at once.
            /// </summary>
            private void SetDeltaMultiplyer( float fadeTime, float volume )
            {
                if( fadeTime > 0f )
                {
                    timeDeltaMulti = 1f / fadeTime * volume;
                }
                else
                {
                    timeDeltaMulti = 1.7014117e+38f;
                }
            }


            #region IMonoProxyListener

            bool ISoundPlayer.Update()
            {
                // While the listener is paused, the player stays in the active list with nothing
                // changed.
                if( AudioListener.pause )
                {
                    return true;
                }

                switch( mode )
                {
                    case Mode.FadeIn:
                        float valueIn = audioSource.volume;
                        valueIn += ( Time.deltaTime * timeDeltaMulti );

                        if( valueIn >= volume )
                        {
                            valueIn = volume;
                            mode = Mode.Normal;
                        }

                        audioSource.volume = valueIn;
                    break;

                    case Mode.FadeOut:
                    
                        float valueOut = audioSource.volume;
                    
                        // The zero check comes before the subtraction, so the tick that takes the
                        // volume to 0 or below still returns true, and the next tick calls Stop.
                        if( valueOut <= 0f )
                        {
                            Stop();
                            return false;
                        }

                        valueOut -= ( Time.deltaTime * timeDeltaMulti );
                        audioSource.volume = valueOut;
                    break;
                    
                    case Mode.Stop: return false;
                }

                // An ownerless sequence always proceeds; one created with an owner stops once that
                // owner is destroyed or disabled.
                if( !haveOwner || ( owner != null && owner.enabled ) )
                {
                    if( !audioSource.isPlaying )
                    {
                        // Index -1 is set by Once after the last clip, so once that clip has
                        // finished the sequence stops.
                        if( index < 0 )
                        {
                            Stop();
                            return false;
                        }

                        audioSource.clip = AudioClipArray[index];
                        audioSource.Play();
                        // With three clips, after index 2 plays the index becomes 3: Once turns it
                        // into -1, Loop into 3 % 3 = 0, and ClampForever into min(3, 2) = 2, which
                        // repeats the last clip.
                        index++; 
                        
                        switch( playMode )
                        {
                            case PlayMode.Once: 
                                if( index >= AudioClipArray.Length )
                                {
                                    index = -1;
                                }
                            break;
                            case PlayMode.Loop: index %= AudioClipArray.Length; break;
                            case PlayMode.ClampForever: index = Mathf.Min( index, AudioClipArray.Length - 1 ); break;
                        }
                    }

                    UpdatePitch();
                    
                    return true;
                }
                else
                {
                    Stop();

                    return false;
                }
            }

            #endregion IMonoProxyListener
        }

        #endregion Sequence

        #region Vocal

        /// <summary>
        /// Plays a single clip on one held source; each Play stops whatever is playing and starts
        /// the new clip. The array overloads pick one clip at random, and an empty or null array
        /// plays nothing.
        /// </summary>
        public sealed class Vocal : Player, ISoundPlayer
        {
            #region STATIC_CONSTR

            public Vocal( MonoBehaviour owner, TimeScaleControlType timeScaleType ) :
                base( owner, timeScaleType )
            {
            }

            #endregion STATIC_CONSTR


            public void Play( AudioClip audioClip )
            {
                Play( audioClip, 1f, false );
            }

            public void Play( AudioClip[] audioClips )
            {
                if( audioClips != null
                    && audioClips.Length > 0 )
                {
                    Play( audioClips[UnityEngine.Random.Range( 0, audioClips.Length )] );
                }
            }

            public void Play( AudioClip audioClip, float volume )
            {
                Play( audioClip, volume, false );
            }

            public void Play( AudioClip[] audioClips, float volume )
            {
                if (audioClips != null
                    && audioClips.Length > 0)
                {
                    Play(audioClips[UnityEngine.Random.Range(0, audioClips.Length)], volume);
                }
            }

            public void Play( AudioClip audioClip, float volume, bool loop )
            {
                // A null clip is ignored before any source is taken, so it leaves the pool and the
                // active list unchanged.
                if( audioClip == null )
                {
                    return;
                }

                TakeSourceFromPlayer();

                audioSource.Stop();
                audioSource.loop = loop;
                audioSource.clip = audioClip;
                audioSource.volume = volume;
                audioSource.Play();
            }
            
            public void Play( AudioClip[] audioClips, float volume, bool loop )
            {
                if( audioClips != null
                    && audioClips.Length > 0 )
                {
                    Play( audioClips[UnityEngine.Random.Range( 0, audioClips.Length )], volume, loop );
                }
            }

            public void Stop()
            {
                ReturnSourceToPlayer();
            }

            public void Pause()
            {
                if( audioSource != null
                    && audioSource.isPlaying )
                {
                    audioSource.Pause();
                }
            }

            /// <summary>
            /// Same effect as Stop: the source goes back to the pool and the player leaves the
            /// active list on its next Update.
            /// </summary>
            public void Free()
            {
                ReturnSourceToPlayer();
            }

            #region IMonoProxyListener

            bool ISoundPlayer.Update()
            {
                // The source is returned as soon as it is no longer playing, or when the owner is
                // destroyed or disabled, so an idle Vocal holds no pooled source.
                if( audioSource != null
                    && audioSource.isPlaying )
                {
                    UpdatePitch();

                    bool validOwner = ( owner != null && owner.enabled );

                    if( !validOwner )
                    {
                        ReturnSourceToPlayer();
                    }
                    
                    return validOwner;
                }
                else
                {
                    ReturnSourceToPlayer();

                    return false;
                }
            }

            #endregion IMonoProxyListener

            #region PRIVATE_FUNC

            private void TakeSourceFromPlayer()
            {
                if( audioSource == null )
                {
                    audioSource = TakeSource( this, timeScaleType );
                }
            }

            #endregion PRIVATE_FUNC
        }

        #endregion Vocal
    }

    #endregion PUBLIC_CLASS
}
