using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Ads {
    public class AdsController : AbstractSingletonBehaviour<AdsController, AdsController> {
        #region Binds
        #region Fields

        private int adsAvailableWatchCount = 0;
        private bool isContraintsLoaded = false;
        private long adsWatchCountRestoreTimer = long.MinValue;
        #endregion

        #region Properties

        public bool IsAvailable => true;


        public bool IsInitialized { get; private set; }

        private bool CanWatchAds
        {
            get
            {
                if (SingletonBehaviour<Game.Settings.PlayerSettings>.Instance != null) {
                    if (!isContraintsLoaded)
                        LoadConstrains();

                    if (adsAvailableWatchCount <= 0 &&
                        (SystemUptime.UptimeMilliseconds - adsWatchCountRestoreTimer) >
                        SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.AdsWatchCountResetTime) {
                        adsAvailableWatchCount = UnityEngine.Random.Range(
                            SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.AdsWatchCountMin,
                            SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.AdsWatchCountMax);
                        adsWatchCountRestoreTimer = long.MinValue;
                        SaveContrains();
                    }
                }
                return adsAvailableWatchCount > 0;
            }
        }
        #endregion
        #endregion

        public void Initialize() {
            if (IsInitialized) {
                return;
            }

            IsInitialized = true;

            TryInitUnityAds();
            LoadConstrains();
        }

        #region Ads
        public void ShowRewardedVideo(Action<bool> showCallback) {
            if (showCallback == null) {
                Log("Callback is null. Cannot show rewarded video ad.");
                return;
            }

            Log("Try show rewarded video ad");

            bool canShowRewardedVideo = Advertisement.isSupported;
            bool isInitialized = Advertisement.isInitialized;
            bool isReady = Advertisement.IsReady();
            if (canShowRewardedVideo && isInitialized && isReady && CanWatchAds) {
                var showOptions = new ShowOptions() {
                    gamerSid = HAPClient.ClientCredentialsStorage.PlayerId,
                    resultCallback = showResult => {
                        bool needReward = true;
                        switch (showResult) {
                            case ShowResult.Finished:
                            needReward = true;
                            break;
                            case ShowResult.Skipped:
                            case ShowResult.Failed:
                            needReward = false;
                            break;
                            default:
                            break;
                        }
                        Log("Show result = {0} returned result to callback = {1}", showResult, needReward);
                        try {
                            showCallback(needReward);
                        } catch (Exception) {
                        }
                        if (needReward) {
                            ConsumeWatchAdsCounter();
                        }
                    }
                };
                Advertisement.Show("rewardedVideo", showOptions);
            }
            else {
                Log("Cannot show rewarded video. IsSupported = {0} IsInitialized = {1} IsReady = {2} CanWatchAds = {3}",
                    canShowRewardedVideo,
                    isInitialized,
                    isReady,
                    CanWatchAds);
                showCallback(false);
                TryInitUnityAds();
            }
        }
        #endregion

        #region No ads
        public UI.SimpleWindow ShowNoAdsWindow(NoAdsWindowConfig windowConfig) {
            if (HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsLastConnectionSuccess) {
                var window = Instantiate(UI.WindowPrefabs.Instance.noAdsDialogPrefab);
                window.OverrideWindowSortingOrder(100);
                window.Show(windowConfig);
                return window;
            }
            else {
                var window = Instantiate(UI.WindowPrefabs.Instance.textDialogPrefab);
                window.OverrideWindowSortingOrder(100);
                window.LocalizeAndShow("title_no_ads", "text_no_ads", null);
                return window;
            }
        }
        #endregion

        #region Internals
        internal void Log(string formattedMessage, params object[] args) {
            const string tag = "<color=yellow>[AdsManager]</color>";

            Debug.LogF(tag + formattedMessage, args);
        }
        #endregion

        private void ConsumeWatchAdsCounter() {
            adsAvailableWatchCount--;
            if (adsAvailableWatchCount <= 0) {
                adsWatchCountRestoreTimer = SystemUptime.UptimeMilliseconds;
            }
            Debug.Log("Ads watch count remain: " + adsAvailableWatchCount);
            SaveContrains();
        }

        public void LoadConstrains() {
            if (SingletonBehaviour<Game.Settings.PlayerSettings>.Instance != null) {
                adsWatchCountRestoreTimer = PlayerPrefs.GetLong("adsCnstrntTm", long.MinValue);
                adsAvailableWatchCount =
                    PlayerPrefs.GetInt("adsCnstrntCnt", UnityEngine.Random.Range(
                        SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.AdsWatchCountMin,
                        SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.AdsWatchCountMax));

                Debug.Log("Ads constrains loaded: " + adsAvailableWatchCount);
                isContraintsLoaded = true;
            }
        }

        private void SaveContrains()
        {
            PlayerPrefs.SetLong("adsCnstrntTm", adsWatchCountRestoreTimer);
            PlayerPrefs.SetInt("adsCnstrntCnt", adsAvailableWatchCount);
        }

#region Ads Initialization
        private void TryInitUnityAds() {
            if (Advertisement.isSupported) {
                string gameId = string.Empty;
                bool testMode = false;
                var logLevel = Advertisement.DebugLevel.None;
                gameId = "YOUR_UNITY_ADS_GAME_ID";

                Log("Initialize Unity Ads with version {0}", Advertisement.version);
                Advertisement.debugLevel = logLevel;
                Advertisement.Initialize(gameId, testMode);
            }
            else {
                Log("Unity Ads not supported.");
            }
        }
#endregion

        public class NoAdsWindowConfig {
            public string AlternativeDescriptionLocKey {
                get;set;
            }

            public string AlternativeButtonLocKey {
                get;set;
            }
            public AlternativeTypes AlternativeType {
                get;set;
            }
            public AlternativeIcons AlternativeIcon {
                get;set;
            }
            public string AlternativePriceValue {
                get;set;
            }
            public Action OnAlternativeClick {
                get; set;
            }
            public enum AlternativeIcons {
                Gold,
                Lifes,
                Attempts,
            }
            public enum AlternativeTypes {
                InApp,
                Gold
            }
        }
    }
}
