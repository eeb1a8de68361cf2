/*
 * Static background-music controller that crossfades between two Sequence players. Play swaps them
 * and fades the old one out, and the fade-out callback fades the new one in. The enabled flag is
 * saved in PlayerPrefs and loaded by the static constructor; while it is off, the reported volume
 * is 0.
 */
using UnityEngine;
using Sequence = Elsarex.Framework.SoundPlayer.Sequence;

namespace Elsarex.Framework {
	public static class MusicPlayer {
		private const string ENABLED_KEY = "musicEnabled";
		private static bool musicEnable = true;
		private static float musicVolume = 1;
		public static float Volume { 
			get {
				if(Enable){
					return musicVolume;
				}else{
					return 0;
				}
			} 
			set {
				musicVolume = value;
				musicPlayer.Volume = Volume;
			} 
		}
		
		private static Sequence musicPlayer = new Sequence(null);
		private static Sequence prevMusicPlayer = new Sequence(null);
		
		private static float fadeInDuration = 1;

		private static int index = 0;
		private static Sequence.PlayMode playMode = Sequence.PlayMode.Loop;
		private static bool onWaitingCallback = false;

		#region Init	
		static MusicPlayer(){
			Enable = SavedEnable;
		}		

		#endregion
		
		public static bool Enable {
			get{
				return musicEnable;
			}
			set {
				musicEnable = value;
				
				musicPlayer.Volume = musicEnable? Volume : 0;
				
				if(prevMusicPlayer.IsPlaying){
					prevMusicPlayer.Stop();
				}
				
				SavedEnable = value;
			}
		}
		#region Save
		private static bool SavedEnable {
			get {
				// A missing key counts as enabled.
				return PlayerPrefs.GetInt(ENABLED_KEY, 1) == 1;
			}
			set {
				PlayerPrefs.SetInt(ENABLED_KEY, value? 1 : 0);
				PlayerPrefs.Save();
			}
		}
		#endregion


		public static void Play(AudioClip[] audioClipArray, float fadeDuration, int startIndex, Sequence.PlayMode playMode = Sequence.PlayMode.Loop){
			// Reuses the previous player for the new clips and demotes the current one, so the two
			// players are swapped rather than reallocated.
			Sequence nextMusicPlayer = prevMusicPlayer;
			prevMusicPlayer = musicPlayer;
			nextMusicPlayer.AudioClipArray = audioClipArray;
			musicPlayer = nextMusicPlayer;
			
			index = startIndex;
			fadeInDuration = fadeDuration;
			MusicPlayer.playMode = playMode;
			
			if(prevMusicPlayer.IsPlaying){
				onWaitingCallback = true;
				prevMusicPlayer.StopFadeOut(fadeDuration, CallbackFadeOut);
			}else{
				// A pending fade-out callback reads index, fadeInDuration and playMode when it
				// runs, so it starts these new settings instead.
				if (!onWaitingCallback){
					CallbackFadeOut();
				}
			}
		}

		public static void Stop(float fadeOutDuration){
			onWaitingCallback = true;
			prevMusicPlayer = musicPlayer;
			musicPlayer = new Sequence(null);
			
			prevMusicPlayer.StopFadeOut(fadeOutDuration, CallbackFadeOut);
		}
		
		/// <summary>
		/// Starts the current player at the stored index. It also runs after Stop, against the
		/// empty Sequence created there.
		/// </summary>
		private static void CallbackFadeOut(){
			musicPlayer.PlayFadeIn(index, fadeInDuration, Volume, playMode);
			musicPlayer.IgnoreListenerVolume = true;
			musicPlayer.IgnoreListenerPause = true;
			onWaitingCallback = false;
		}
	}
}
