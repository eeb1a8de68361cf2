/*
 * Persists countdown timers in PlayerPrefs and measures their remaining time against the server
 * clock, in milliseconds. Create starts a Timer and saves it under the prefix plus its id, and Get
 * reads it back. Fix cuts the duration by the server time passed since the last start, restarts
 * the timer and saves it. Expire overwrites the entry with an empty string. Each Timer records the
 * server time, the device-minus-server difference and the system uptime at start, so Left can
 * detect clock changes or a missing server time.
 */
using System;
using UnityEngine;
using Elsarex.Common;
using Game;

//all timers are in milliseconds


public class ServerTimers:AbstractSingleton<ServerTimers, ServerTimers>{

	 static string prefsPrefix = "usertimer";

	[System.Serializable]
	public class Timer{

		private string id=string.Empty;//timer id;
		private long duration = 0;//offline duration in millisecs(is changeable at runtime)
		private long deviceTimeDelta = 0;//the time difference between utc and server;
		private long serverTimeAtStart = 0;
		private long upTimeAtStart = 0;

		public string Id{get{return id;}}
		public long Duration {
			get {
				return duration;
			}
			set {
				duration = value;
			}
		}
		public long DeviceTimeDelta{get{return deviceTimeDelta;}}
		public long ServerTimeAtStart{get{return serverTimeAtStart;}}
		public long UpTimeAtStart {get{ return upTimeAtStart;}}

		/// <summary>
		/// Returns -1 when no server time was recorded at start, or when the device clock minus the
		/// stored delta differs by more than accurancy ms from the start server time plus elapsed
		/// uptime. Otherwise it returns the duration minus elapsed uptime, floored at 0. For
		/// example, a duration of 60000 with 15000 ms of uptime since Start gives 45000.
		/// </summary>
		public long Left{
			get{

				long deltaUp = SystemUptime.UptimeMilliseconds - upTimeAtStart;
				long deviceTime = GetDeviceTimeMilliseconds() - deviceTimeDelta;

				long curServerTime = serverTimeAtStart + deltaUp;

				if(Math.Abs(deviceTime - curServerTime) > ServerTimers.accurancy || serverTimeAtStart == 0 ){
					//there was some connection loss or time was changed on the device
					return -1;
				}
				long sec = duration - deltaUp;
				return sec < 0 ? 0 : sec;
			}
		}

		public Timer(string id, long duration){
			this.id = id;
			this.duration = duration;
		}


		/// <summary>
		/// A zero ServerTimeAtStart means no server time was known at start, so the duration is
		/// kept whole before restarting.
		/// </summary>
		public void Fix(){
			if((ServerTimeAtStart)!=0)
				Duration -= ServerTimers.ServerTime - ServerTimeAtStart;
			Start();
		}

		public void Start(){
			deviceTimeDelta = GetDeviceTimeMilliseconds() - ServerTimers.ServerTime;
			serverTimeAtStart = ServerTimers.ServerTime;
			upTimeAtStart = SystemUptime.UptimeMilliseconds;
		}

		public override string ToString(){
			return string.Format("Timer id: {0}, duration: {1}, serverTimeAtStart: {2}, deviceTimeDelta: {3}", id, duration, serverTimeAtStart, deviceTimeDelta);
		}


	}

	static long accurancy = 100;//100 millisecs

	public static long ServerTime{
		get{return GameCore.ServerTimeMillisFrom1970;}
	}

	public static bool ThereWasNoConnection {get{
		return ServerTime == 0;
	}}


	public static Timer Get(string id){
		Timer t = null;
		// An empty string, as written by Expire, is treated like a missing key. Get therefore
		// returns null in both cases, and also when deserialization throws.
		string jsonData = PlayerPrefs.GetString( prefsPrefix + id, string.Empty);
		if (jsonData.Length > 0){
			try{
				t = CommonSerializer.DeserializeObject(jsonData) as Timer;
				UnityEngine.Debug.Log("Timer deserialized: "+t.ToString());
			}
			catch{
				UnityEngine.Debug.LogError("Can't deserialize timer: "+id);
			}
		}
		return t;
	}

	public static Timer Create(string id, long duration){
		Timer t = new Timer(id, duration);
		t.Start();
		try{
			PlayerPrefs.SetString(GetTimerPlayerPrefsId(id), CommonSerializer.SerializeObject(t));
			PlayerPrefs.Save();
			UnityEngine.Debug.Log("Timer created: "+t.ToString());
		}
		catch{
			UnityEngine.Debug.LogError("Can't serialize timer: "+id);
		}
		return t;
	}

	public static void Fix(Timer t){
		//if can't get time from srv prev time must be left
		if((t.ServerTimeAtStart)!=0){
			t.Duration -= ServerTime - t.ServerTimeAtStart;
		}
		t.Start();
		PlayerPrefs.SetString(GetTimerPlayerPrefsId(t.Id), CommonSerializer.SerializeObject(t));
		PlayerPrefs.Save();
		UnityEngine.Debug.Log("Timer fixed: "+t.ToString());
	}

	public static void Expire(Timer t){
		UnityEngine.Debug.Log("Timer expired: "+t.ToString());
		PlayerPrefs.SetString(GetTimerPlayerPrefsId(t.Id), string.Empty);
		PlayerPrefs.Save();
	}

	public static long GetDeviceTimeMilliseconds(){
		return (long) DateTime.UtcNow.Subtract (new DateTime(1970,1,1)).TotalMilliseconds;
	}

	private static string GetTimerPlayerPrefsId(string id){
		return prefsPrefix+id;
	}


}
