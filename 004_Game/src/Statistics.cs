/*
 * Tracks play sessions as start and end times in milliseconds from Network.CurrentTimeMillis,
 * keeps them in PlayerPrefs and sends them to the server on request. Initialize restores the
 * stored collection, commits the session saved by the last run and opens a new one. It must run
 * before pause or destroy events, which use the collection. Pausing saves the session end and the
 * collection. Resuming reloads the saved times, and only commits and restarts the session if the
 * pause exceeded SESSION_PAUSE_LIMIT_MS; otherwise the session simply continues.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System;
using Net.Envelopes;
using Net.Envelopes.Server;
using Net.Envelopes.Client;
using Elsarex.Framework;
using System.Collections.Generic;

public class Statistics : MonoBehaviour
{
    public const string PREFS_STATISTICS_STORAGE = "statsStorage1";

    private const string PREFS_LAST_SESSION_START = "statLastSessionStart";
    private const string PREFS_LAST_SESSION_END = "statLastSessionEnd";

    // OUR LIMIT WHEN WE TREAT GAME CLIENT SESSIONS AS SEPARATE SESSIONS, in milliseconds.
    public const long SESSION_PAUSE_LIMIT_MS = 600000L;

    public class Session
    {
        private long startTime = -1L;
        private long endTime = -1L;

        public Session() 
        { 
            startTime = -1L;
            endTime = -1L;
        }

        public Session(long startTime, long endTime)
        {
            this.startTime = startTime;
            this.endTime = endTime;
        }

        public long StartTime { get { return startTime; } }
        public long EndTime { get { return endTime; } }
    }

    public class StatisticsCollection
    {
        private Session[] sessionsCollection;

        public StatisticsCollection()
        {
            sessionsCollection = new Session[0];
        }

        /// <summary>
        /// Drops sessions whose start and end both match an earlier one, sends the rest in one
        /// message and empties the collection. Nothing is sent when the collection is empty. The
        /// duplicate scan compares each session with every one kept before it.
        /// </summary>
        public void SendToServer()
        {
            if (sessionsCollection.Length > 0)
            {
                List<Session> sendingCollection = new List<Session>(sessionsCollection.Length);
                for(int i = 0, n = sessionsCollection.Length; i < n; ++i)
                {
                    Session s = sessionsCollection[i];
                    bool hasIdenticalSession = false;
                    foreach(var ss in sendingCollection)
                    {
                        if(ss.StartTime == s.StartTime && ss.EndTime == s.EndTime)
                        {
                            hasIdenticalSession = true;
                            break;
                        }
                    }
                    if(!hasIdenticalSession)
                    {
                        sendingCollection.Add(s);
                    }
                }

                new SStatisticsSession(sendingCollection).Send();
                sessionsCollection = new Session[0];
            }
        }

        public void CommitSession(long startTime, long endTime)
        {
            // Rejects unset (-1) or non-positive starts and sessions that do not end after they
            // start, so a first run with nothing stored commits nothing.
            if (startTime > 0 && endTime > startTime)
            {
                // The array grows by one and is copied on every commit.
                Array.Resize(ref sessionsCollection, sessionsCollection.Length + 1);
                sessionsCollection.SetValue(new Session(startTime, endTime), sessionsCollection.Length - 1);
            }
        }

        public void StoreToLocalStorage()
        {
            string serialized = Local.Manager.Serialize(this);
            PlayerPrefs.SetString(PREFS_STATISTICS_STORAGE, serialized);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Empty storage yields a fresh collection. Unparsable or null data is logged and also
        /// replaced by an empty collection, so callers always get an object back.
        /// </summary>
        public static StatisticsCollection RestoreFromLocalStorage()
        {
            StatisticsCollection col = null;

            string serializedCol = PlayerPrefs.GetString(PREFS_STATISTICS_STORAGE, string.Empty);
            if (!string.IsNullOrEmpty(serializedCol))
            {
                try
                {
                    col = Local.Manager.Deserialize<StatisticsCollection>(serializedCol, null);
                    if (col == null) { throw new NullReferenceException("Parsed statistics collection is NULL"); }
                }
                catch (Exception e)
                {
                    Debug.LogErrorF("Can't parse statistics collection: {0} {1}", e.Message, e.StackTrace);
                    col = new StatisticsCollection();
                }
            }

            if (col == null)
            {
                col = new StatisticsCollection();
            }
            else
            {
                Debug.Log("Statistics restored from local storage");
            }

            return col;
        }
    }

    #region Singleton

    static private Statistics instance;
    static public Statistics Instance
    {
        get
        {
            // Created on first access and kept across scene loads by Awake.
            if (instance == null)
            {
                GameObject go = new GameObject("StatisticsAgent");
                instance = go.AddComponent<Statistics>();
            }
            return instance;
        }
    }

    #endregion

    private StatisticsCollection statisticsCollection;

    private long currentSessionStartTime = -1L, currentSessionEndTime = -1L;

    public void Initialize()
    {
        this.statisticsCollection = StatisticsCollection.RestoreFromLocalStorage();

        RestoreLastSessionTimeFromStorage();
        // Commits what the previous run saved at its last pause or destroy. This happens before
        // the new start time overwrites the fields.
        statisticsCollection.CommitSession(currentSessionStartTime, currentSessionEndTime);
        currentSessionStartTime = CurrentTimeUTC();
    }

    public void SendStorageToServer()
    {
        statisticsCollection.SendToServer();
    }

    #region Session Time Storing

    private void RestoreLastSessionTimeFromStorage()
    {
        // A missing or unparsable value becomes -1, which CommitSession rejects.
        string startTimeStr = PlayerPrefs.GetString(PREFS_LAST_SESSION_START, null);
        string endTimeStr = PlayerPrefs.GetString(PREFS_LAST_SESSION_END, null);
        if (startTimeStr == null || !long.TryParse(startTimeStr, out currentSessionStartTime))
        { currentSessionStartTime = -1L; }
        if (endTimeStr == null || !long.TryParse(endTimeStr, out currentSessionEndTime))
        { currentSessionEndTime = -1L; }
    }

    private void StoreCurrentSessionTimeToStorage()
    {
        currentSessionEndTime = CurrentTimeUTC();
        PlayerPrefs.SetString(PREFS_LAST_SESSION_START, currentSessionStartTime.ToString());
        PlayerPrefs.SetString(PREFS_LAST_SESSION_END, currentSessionEndTime.ToString());
    }

    private long CurrentTimeUTC()
    {
        return Network.CurrentTimeMillis;
    }

    #endregion

    void Awake()
    {
        Object.DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        // The end time is written to PlayerPrefs before StoreToLocalStorage, whose
        // PlayerPrefs.Save flushes it together with the collection.
        StoreCurrentSessionTimeToStorage();
        statisticsCollection.StoreToLocalStorage();
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            StoreCurrentSessionTimeToStorage();
            statisticsCollection.StoreToLocalStorage();
        }
        else
        {
            RestoreLastSessionTimeFromStorage();
            long curTime = CurrentTimeUTC();
            // Suppose the saved end is 1,000,000. Resuming at 1,700,000 gives a 700,000 ms gap, so
            // the old session is committed and a new one starts. Resuming at 1,300,000 keeps the
            // old start time, and the session continues.
            if (curTime - currentSessionEndTime > SESSION_PAUSE_LIMIT_MS)
            {
                statisticsCollection.CommitSession(currentSessionStartTime, currentSessionEndTime);
                statisticsCollection.StoreToLocalStorage();
                currentSessionStartTime = CurrentTimeUTC();
            }
        }
    }
}
