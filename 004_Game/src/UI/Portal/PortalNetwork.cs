using System;
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Game.Settings;
using Local;
using UI.DialogWindows;

namespace UI.Portal
{
    /// <summary>
    /// Activates the portal for the portal screen, as DailyBonusNetwork does for the daily bonus: the
    /// free activation when the "portal" timer has run out (then the timer starts again), else a paid one.
    /// </summary>
    public class PortalNetwork
    {
        public const string TIMER_ID = "portal";
        private const string FREE_ATTEMPTS_USED_KEY = "portalFreeAttemptsUsed";

        public event Action ActivationStart = () => { };
        public event Action ActivationFailed = () => { };
        public event Action<List<PortalObjectInfo>> ActivationSucceded = (a) => { };
        private bool isPrevRequestNotFinished;
        private bool isFreeActivation;

        /// <summary>
        /// Free when no "portal" timer runs, as the hub's portal button shows it.
        /// </summary>
        public static bool IsFreeActivation
        {
            get
            {
                var portalTimer = ServerTimers.Get(TIMER_ID);
                return portalTimer == null || portalTimer.Left <= 0;
            }
        }

        public bool ActivatePortal(BankCurrencyType currency = BankCurrencyType.Coin)
        {
            if (StateManager.IsSwitching)
            {
                UnityEngine.Debug.LogWarning("PortalNetwork.ActivatePortal() blocked by StateManager switching");
                return false;
            }

            if (LoadingScreen.IsShowed)
            {
                UnityEngine.Debug.LogWarning("PortalNetwork.ActivatePortal() blocked by LoadingScreen");
                return false;
            }

            if (isPrevRequestNotFinished)
            {
                return false;
            }
            isPrevRequestNotFinished = true;
            isFreeActivation = currency == BankCurrencyType.Coin && IsFreeActivation;
            ConnectionLostInfoWindow.CloseActiveNoConnectionWindow();
            ActivationStart();
            PlayerProgress.Instance.TryUsingPortal(OnReceiveSucceeded, OnReceiveFailed, isFreeActivation, currency);
            return true;
        }

        void OnReceiveFailed(Local.Portal.ResultType status)
        {
            isPrevRequestNotFinished = false;
            ActivationFailed();
            if (status == Local.Portal.ResultType.InternalError && !StateManager.IsSwitching)
            {
                ConnectionLostInfoWindow noConnection = UnityEngine.Object.Instantiate(WindowPrefabs.Instance.noConnectionWindowPrefab);
                noConnection.ShowNoConnection();
            }
            UnityEngine.Debug.LogWarning("Portal activation failed: " + status);
        }

        void OnReceiveSucceeded(int[] heroes, int[] items)
        {
            if (isFreeActivation)
            {
                StartFreeActivationTimer();
            }
            var rewards = new List<PortalObjectInfo>();
            foreach (var hero in heroes.Select(i => MultitonBehaviour<object, HeroSettings>.GetInstance(PlayerProgress.Instance.GetCurrentRarityHeroId(i))))
            {
                rewards.Add(new PortalObjectInfo(hero, null, "heroes/" + hero.StartImageName));
            }
            foreach (var item in items.Select(i => MultitonBehaviour<object, ItemSettings>.GetInstance(i)))
            {
                rewards.Add(new PortalObjectInfo(null, item, "items/" + item.ImageFileName));
            }
            isPrevRequestNotFinished = false;
            ActivationSucceded(rewards);
        }

        /// <summary>
        /// PortalSettings.FreeAttempts free activations come StandardAttemptDelay apart; after the last
        /// one the wait is LastAttemptDelay and the count starts over.
        /// </summary>
        private static void StartFreeActivationTimer()
        {
            var settings = PortalSettings.Instance;
            int used = PlayerPrefs.GetInt(FREE_ATTEMPTS_USED_KEY, 0) + 1;
            bool isLast = used >= settings.FreeAttempts;
            PlayerPrefs.SetInt(FREE_ATTEMPTS_USED_KEY, isLast ? 0 : used);
            ServerTimers.Create(TIMER_ID, isLast ? settings.LastAttemptDelay : settings.StandardAttemptDelay);
        }
    }
}
