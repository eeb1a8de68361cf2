/*
 * Keeps a server-based clock, checks the Android package signature, and builds the core scene when
 * this object wakes. Server time is stored as a snapshot paired with an uptime reading, so each
 * read adds the uptime elapsed since the snapshot. Awake makes sure the Preloader exists and
 * parents it here, spawns the prefabs from Resources "core" in priority order, grants rewards for
 * completed areas and saves once, syncs progress when a player id exists, and registers the
 * callback that supplies local notifications.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Localization;
using Game.Common;
using Game.Settings;
using Local;
using HAPClient;
using HAPClient.Progress;
using LocalNotifications;

public class GameCore : MonoBehaviour
{
        /// <summary>
        /// Last server time in milliseconds since 1970; 0 means no server time has been set yet.
        /// </summary>
        private static long serverTimeMillis = 0;
        /// <summary>
        /// Uptime reading taken when serverTimeMillis was set, used to measure how much time has
        /// passed since then.
        /// </summary>
        private static long lastServerTimeCheckedMilliseconds = 0;
        private static readonly DateTime unixTimeEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Extrapolates from the snapshot: set to 1,000,000 at uptime 5,000, a read at uptime 8,000
        /// returns 1,003,000. Returns 0 until a positive value has been set.
        /// </summary>
        public static long ServerTimeMillisFrom1970 
        { 
            get 
            {
                return serverTimeMillis > 0 ? serverTimeMillis + (SystemUptime.UptimeMilliseconds - lastServerTimeCheckedMilliseconds) : 0;
            }
            set 
            {
                serverTimeMillis = value;
                // Pairs the new value with the current uptime so the getter counts only time
                // passed after this call.
                lastServerTimeCheckedMilliseconds = SystemUptime.UptimeMilliseconds;
            }
        }

        public static DateTime CurrentTimeUtc 
        { 
            get 
            {
                var msFrom1970 = ServerTimeMillisFrom1970;
                // Falls back to the device's UTC clock while no server time is known.
                return msFrom1970 > 0 ? ConvertServerTimeToDateTime(msFrom1970) : DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Treats ms as milliseconds after the Unix epoch, so 86,400,000 gives 1970-01-02 00:00
        /// UTC.
        /// </summary>
        public static DateTime ConvertServerTimeToDateTime(long ms)
        {
            return unixTimeEpoch.AddMilliseconds(ms);
        }

        public static long ConvertDateTimeToServerTime(DateTime dateTime)
        {
            // DateTime.Subtract ignores Kind, so a local DateTime is measured as if it were UTC;
            // the cast to long drops any fractional millisecond.
            return (long)dateTime.Subtract(unixTimeEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// Walks UnityPlayer, then the current activity, then the package manager and the package
        /// info with signatures. Any null along the way leaves the result false. Preloader calls
        /// this inside a try/catch because the Java calls can throw.
        /// </summary>
        public static bool IsGamePackageValid
        {
            get
            {
                bool isValid = false;

                AndroidJavaClass androidUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                if (androidUnityPlayer != null)
                {
                    AndroidJavaObject currentActivity = androidUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                    if (currentActivity != null)
                    {
                        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
                        if (packageManager != null)
                        {
                            string packageName = currentActivity.Call<string>("getPackageName");
                            if (packageName != null)
                            {
                                AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 64); // PackageManager.GET_SIGNATURES = 64
                                if (packageInfo != null)
                                {
                                    AndroidJavaObject[] signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
                                    if (signatures != null)
                                    {
                                        const int originalApkSignatureHashCode = 1210810210;

                                        isValid = false;

                                        // Does not stop at the first match; a match on any
                                        // signature sets the result to true.
                                        foreach (var s in signatures)
                                        {
                                            int hashCode = s.Call<int>("hashCode");

                                            if (hashCode == originalApkSignatureHashCode)
                                                isValid = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return isValid;
            }
        }

        protected void Awake()
        {
            // Get Prealoader instance and instantate it (after it instance is available via singleton) becose Preloader must be instantiated from GameCore instance
            if (Preloader.Instance == null)
            {
                var preloaderGameObject = new GameObject("Preloader");
                preloaderGameObject.AddComponent<Preloader>();
            }
            Preloader.Instance.selfTransform.SetParent(transform);

            // Core prefabs are created after the Preloader is attached, so they become children of
            // this object next to it.
            InstantiateGameCorePrefabs();
            
            Sounds.StartButtonsClickTracker();
            // Check and give reward for complete area chapters in old versions
            for (int i=0; i<AreaSystem.Instance.Count; i++)
            {
                Area area = AreaSystem.Instance.GetByIndex(i);
                // Only valid, non-tutorial, completed areas are checked, and a reward is taken
                // only if it has heroes, items, gold or glory.
                if (area.IsValid && !area.IsTutorial && area.IsCompletedArea)
                {
                    Local.Reward reward = area.GetTotalReward(true);
                    if (reward.HeroesConverted.Length > 0 || reward.Items.Length > 0 || reward.Gold > 0 || reward.Glory > 0)
                    {
                        PlayerProgress.Instance.TakeReward(reward);
                    }
                }
            }
            // One save after the loop covers every reward taken above.
            PlayerProgress.Instance.Save();

            // Sync progress with cloud
            if (ClientCredentialsStorage.HasPlayerId)
            {
                // Progress sync runs first, then the event progress request, then the cloud sync.
                ClientProgress progressClient = ClientProgress.Instance;
                progressClient.SyncProgress();
                progressClient.RequestProgressOfAllEvents(); // erase old events progress for Event Notificator and request event progress from server
                progressClient.SyncProgressWithCloud();
            }

            // The handler builds a new list each time notifications are scheduled. The list holds
            // at most the portal notification, and is empty when the portal delay is not positive.
            LocalNotificationsController.Instance.OnSheduleNotifications += () =>
            {
                var userNotifications = new LinkedList<LocalNotifications.NotificationInfo>();
                if (PortalScreen.GetDelayForUserNotificationInSeconds > 0)
                {
                    string title = Localizer.Instance.Localize("portal_ads_push_title");
                    string message = Localizer.Instance.Localize("portal_ads_push_msg");
                    userNotifications.AddLast(new LocalNotifications.NotificationInfo(title, message, PortalScreen.GetDelayForUserNotificationInSeconds));
                    // Count - 1 is the index of the entry just added, so the first one logs as #0.
                    Debug.Log("Added push notification #" + (userNotifications.Count - 1) + ": " + title + "/" + message + "/" + PortalScreen.GetDelayForUserNotificationInSeconds);
                }
                return userNotifications;
            };
        }

        /// <summary>
        /// Loads every prefab under Resources/core, sorts them by priority, and instantiates them
        /// as children with worldPositionStays false so they keep the prefab's local transform.
        /// Each prefab name is recorded in Preloader.CorePrefabs. Array.Sort is unstable, so
        /// prefabs with the same priority have no fixed order.
        /// </summary>
        private void InstantiateGameCorePrefabs()
        {
            var corePrefabs = Resources.LoadAll<GameObject>("core");
            Array.Sort(corePrefabs, (GameObject x, GameObject y) => { return GetPriorityOfPrefab(x).CompareTo(GetPriorityOfPrefab(y)); });
            foreach (var prefab in corePrefabs)
            {
                var go = Instantiate(prefab);
                go.transform.SetParent(transform, false);
                Preloader.CorePrefabs.Add(prefab.name);
            }
        }

        /// <summary>
        /// The first matching component sets the rank: LoaderCaller 0, ManagerCaller 1, AreaLoader
        /// 3, anything else 4. A prefab with both LoaderCaller and AreaLoader ranks 0.
        /// </summary>
        private int GetPriorityOfPrefab(GameObject prefab)
        {
            if (prefab.GetComponent<LoaderCaller>() != null) return 0;
            if (prefab.GetComponent<ManagerCaller>() != null) return 1;
            if (prefab.GetComponent<AreaLoader>() != null) return 3;
            return 4;
        }
}
