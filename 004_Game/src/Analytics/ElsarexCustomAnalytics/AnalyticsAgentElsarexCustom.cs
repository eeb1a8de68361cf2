/*
 * Sends player tracking messages as GET requests to a pixel URL and keeps unsent ones on the
 * device. Track stamps each Message with version, platform, user and device fields. PushMessage
 * adds a send time and, depending on the Tracking setting, either requests the pixel or only
 * buffers the message. The buffer is serialized to PlayerPrefs, loaded and resent during
 * initialization, and resent again whenever ClientProgress reports a reconnect. Only a user id
 * change creates a message here.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HAPClient;
using Analytics;
using HAPClient.Progress;
using Game.Common;
using Elsarex.Common;

namespace Analytics.ElsarexCustomAnalytics
{
	public class AnalyticsAgentElsarexCustom : AnalyticsAgentBase
	{
		[Serializable]
		public class Message
		{
			private Dictionary<string, string> parameters = new Dictionary<string, string>();
			/// <summary>
			/// Milliseconds since the Unix epoch at construction. Track copies it into the
			/// parameters, so a resent message keeps its original creation time.
			/// </summary>
			public long createdTime;

			public Message()
			{
				this.createdTime = AnalyticsAgentElsarexCustom.GetDeviceTimestamp();
			}

			public void SetValue(string name, string value)
			{
				// Removing first lets a later call replace a value instead of throwing on a
				// duplicate key. PushMessage relies on this to overwrite sendTime when a buffered
				// message is sent again.
				if (parameters.ContainsKey(name)) parameters.Remove(name);
				parameters.Add(name, value);
			}

			public string GetParametersAsQueryString()
			{
				var kvpairs = new List<string>();
				foreach (var kvp in parameters)
				{
					// Null or empty values are left out. With androidId empty and appVersion 1.0,
					// the result holds appVersion=1.0 but no androidId pair, and no parameters at
					// all gives just ?.
					if (!String.IsNullOrEmpty(kvp.Value)) kvpairs.Add(String.Format("{0}={1}", kvp.Key, Uri.EscapeDataString(kvp.Value)));
				}
				return "?" + String.Join("&", kvpairs.ToArray());
			}
		}

		/// <summary>
		/// Changing this key leaves messages stored under the old one unread.
		/// </summary>
		const string PLAYER_PREFS_BUFFER_KEY = "elsarexanalytocsofflinebuffermessages";

		/// <summary>
		/// Game version
		/// </summary>
		private string appVersion = "unknown";
		/// <summary>
		/// Platform
		/// </summary>
		private string platformName = "unknown";
		/// <summary>
		/// Current user (device) Id
		/// </summary>
		private string userId = "unknown";

		/// <summary>
		/// Current Android Id
		/// </summary>
		private string androidId = string.Empty;
		private string iosIDFA = string.Empty;

		/// <summary>
		/// Buffer for offline messages
		/// </summary>
		private List<Message> offlineBuffer = new List<Message>();

		public static long GetDeviceTimestamp()
		{
			// new DateTime(1970, 1, 1) is the epoch, so a moment one second after it gives 1000.
			return (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
		}

		public static string GetDeviceId()
		{
			return "alex: disabled id";
		}



		public override bool IsAvailable { get { return true; } }

		public override AnalyticsService Service
		{
			get { return AnalyticsService.ElsarexCustom; }
		}


		/// <summary>
		/// Track specific message with Elsarex analytics service
		/// </summary>
		/// <param name="message">message</param>
		public void Track(Message message)
		{
			message.SetValue("appVersion", this.appVersion);
			message.SetValue("platformName", this.platformName);
			message.SetValue("userId", this.userId);
			message.SetValue("androidId", this.androidId);
			message.SetValue("iosIDFA", this.iosIDFA);
			message.SetValue("deviceId", GetDeviceId());
			message.SetValue("createdTime", message.createdTime.ToString());
			PushMessage(message);
		}


		public void PushMessage(Message message, bool offline = false)
		{
			// sendTime is set on every push, so a resent message carries the resend time while
			// createdTime stays as first recorded.
			message.SetValue("sendTime", GetDeviceTimestamp().ToString());

			if (offline)
			{
				message.SetValue("offline", "true");
			}

			string parametersQuery = message.GetParametersAsQueryString();

			string serverName = "http://1px.pixel.example";

			if (SingletonBehaviour<Game.Settings.ElsarexCustomAnalytics>.Instance.Tracking == Game.Settings.ElsarexCustomAnalytics.sendingSettings.Track)
			{
				Log("Push message to server");
				// The error callback buffers the message only when ClientProgress reports no
				// connection. A request that fails while connected is not kept.
				Coroutiner.StartCoroutine(GetPixel(serverName + parametersQuery
					, null
					, () =>
					{
						if (!ClientProgress.Instance.IsConnected)
						{
							offlineBuffer.Add(message);
							SaveBuffer();
						}
					}
				));
			}
			else if (SingletonBehaviour<Game.Settings.ElsarexCustomAnalytics>.Instance.Tracking == Game.Settings.ElsarexCustomAnalytics.sendingSettings.TrackOffline)
			{
				Log("Push message only to local buffer");
				// In TrackOffline mode nothing is sent: messages accumulate and are saved on each
				// push. A Tracking value other than these two drops the message.
				offlineBuffer.Add(message);
				SaveBuffer();
			}
		}

		protected override void OnDestroyInternal()
		{
			// Uses the same condition as InitializeInternal, so this unsubscribe pairs with the
			// subscription made there.
			if(SingletonBehaviour<Game.Settings.ElsarexCustomAnalytics>.Instance.Tracking == Game.Settings.ElsarexCustomAnalytics.sendingSettings.Track)
				ClientProgress.Instance.Unsubscribe(OnConnectionChanged);
		}
		/// <summary>
		/// Initializate analytics agent
		/// </summary>
		/// <param name="appVersion">game version</param>
		/// <param name="platformName">platform</param>
		protected override void InitializeInternal(string appVersion, string platformName)
		{
			this.appVersion = appVersion;
			this.platformName = platformName;
			this.androidId = Application.platform == RuntimePlatform.Android ? GetAndroiId () : string.Empty;
			this.iosIDFA = GetIosIDFA ();

			// The buffer is loaded before ProcessBuffer, so messages saved in an earlier run are
			// resent at startup. They keep the identity fields they were first stamped with.
			this.LoadBuffer();
			ProcessBuffer();

			if (SingletonBehaviour<Game.Settings.ElsarexCustomAnalytics>.Instance.Tracking == Game.Settings.ElsarexCustomAnalytics.sendingSettings.Track)
				ClientProgress.Instance.Subscribe(OnConnectionChanged);

		}
		/// <summary>
		/// Track game event
		/// </summary>
		/// <param name="eventInfo">game event</param>
		protected override void TrackEventInternal(AnalyticsEventInfo eventInfo)
		{
		}

		/// <summary>
		/// Track user id
		/// </summary>
		/// <param name="userId">user id</param>
		protected override void TrackUserIdInternal(string userId)
		{
			this.userId = userId;
			this.Track(new Message());
		}

		/// <summary>
		/// Save buffer to player prefs
		/// </summary>
		private void SaveBuffer()
		{
			string serializedBuffer = CommonSerializer.SerializeObject(this.offlineBuffer);
			if (serializedBuffer != null)
			{
				PlayerPrefs.SetString(PLAYER_PREFS_BUFFER_KEY, serializedBuffer);
				PlayerPrefs.Save();
			}
			else
			{
				Error("Can't serialize offline buffer");
			}
		}

		/// <summary>
		/// Load buffer from player prefs
		/// </summary>
		private void LoadBuffer()
		{
			List<Message> loadedBuffer = new List<Message>();
			string serializedBuffer = PlayerPrefs.GetString(PLAYER_PREFS_BUFFER_KEY, string.Empty);
			if(serializedBuffer != string.Empty)
			{
				try
				{
					loadedBuffer = (List<Message>)CommonSerializer.DeserializeObject(serializedBuffer);
				}
				catch
				{
					Error("Can't deserialize offline buffer");
				}
			}
			this.offlineBuffer = loadedBuffer;
		}

		/// <summary>
		/// Send all messages from offline buffer
		/// </summary>
		private void ProcessBuffer()
		{
			if (offlineBuffer.Count>0 && SingletonBehaviour<Game.Settings.ElsarexCustomAnalytics>.Instance.Tracking == Game.Settings.ElsarexCustomAnalytics.sendingSettings.Track)
			{
				while(this.offlineBuffer.Count > 0)
				{
					var message = this.offlineBuffer.First();
					// PushMessage adds to the buffer only later, from the request's error callback
					// after the coroutine yields, so this loop empties the list and ends.
					this.offlineBuffer.Remove(message);
					this.PushMessage(message, offline:true);
				}
				// Saving the now empty list clears the stored copy. Messages that fail later are
				// added back and saved by PushMessage's error callback.
				this.SaveBuffer();
			}
		}
		/// <summary>
		/// Raised when connection changed
		/// </summary>
		/// <param name="isConnected">current connection state</param>
		private void OnConnectionChanged(bool isConnected)
		{
			Log("Connection changed: {0}, offlineBuffer: {1}", isConnected, offlineBuffer.Count);
			if (isConnected)
			{
				this.ProcessBuffer();
			}
		}

		/// <summary>
		/// Get pixel for specific url
		/// </summary>
		/// <param name="url">pixel url</param>
		/// <returns>status</returns>
		private IEnumerator GetPixel(string url, Action onSuccess = null, Action onError = null)
		{
			WWW www = new WWW(url);
			yield return www;
			// yield return www suspends the coroutine until the request finishes. An empty error
			// counts as success whatever the response text.
			if (String.IsNullOrEmpty(www.error))
			{
				Log("Successfully send message: {0}, received: {1}", url, www.text);
				if (onSuccess != null) onSuccess();
			}
			else
			{
				Error("Error while getting pixel: " + www.error);
				if (onError != null) onError();
			}
		}


		private string GetAndroiId()
		{
			
			string androidId = string.Empty;
			// Reads the android_id secure setting through JNI: UnityPlayer.currentActivity gives
			// the activity, whose content resolver is passed to Settings.Secure.getString.
			AndroidJavaClass unityJavaPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityJavaPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
			AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
			androidId = secure.CallStatic<string>("getString", contentResolver, "android_id");
			

			return androidId;
		}

		private string GetIosIDFA()
		{
			// The result is always empty, so GetParametersAsQueryString drops iosIDFA from every
			// query string.
			String idfa = string.Empty;

			return idfa;
		}
	}
}
