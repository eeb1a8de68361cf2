/*
 * Specializes NotEnoughItem for event attempts. The count and countdown come from a count and a
 * next-attempt time passed in through RefreshEventValues, while the max count and product id come
 * from PlayerSettings. On wake it subscribes to ClientProgress connection callbacks and starts a
 * repeating server check. A connected report enables the purchase buttons and an
 * initial-connection failure disables them. Ad and purchase outcomes are sent to analytics, and a
 * successful ad adds an attempt through PlayerProgress.
 */
using System.Collections;
using Ads;
using Game.Common;
using Game.Settings;
using HAPClient;
using HAPClient.Progress;
using Local;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    public sealed class NotEnoughEventAttempt : NotEnoughItem
    {
        /// <summary>
        /// Shown when the countdown has run out; IsTimerEndsAndCounterFull compares TimerValue with
        /// this string, so the two must stay identical.
        /// </summary>
        const string TIMER_ENDS = "--:--";

        int attemptsCount = 0;

        System.DateTime attemptGetTime = new System.DateTime();

        protected override void DoAwake()
        {
            base.DoAwake();
            ClientProgress.Instance.Subscribe(BalancerListener);
            ClientProgress.Instance.SubscribeToInitialConnectionFailed(ConnectionListener);
            // The period is in seconds; 5 means a check right away and then roughly every five
            // seconds.
            CheckConnectionPeriodically(5);
        }

        void CheckConnectionPeriodically(int period)
        {
            ClientProgress.Instance.CheckServerConnection(null);
            StartCoroutine(CheckConnectionPeriodicallyCoroutine(period));
        }

        /// <summary>
        /// Counts down with frame deltaTime, then checks again and starts a fresh copy of itself,
        /// so the chain runs until this object is destroyed or deactivated.
        /// </summary>
        IEnumerator CheckConnectionPeriodicallyCoroutine(int period)
        {
            float timer = period;

            while (timer > 0)
            {
                yield return null;
                timer -= Time.deltaTime;
            }

            ClientProgress.Instance.CheckServerConnection(null);
            StartCoroutine(CheckConnectionPeriodicallyCoroutine(period));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes both callbacks added in DoAwake so ClientProgress stops calling into this
            // window.
            ClientProgress.Instance.Unsubscribe(BalancerListener);
            ClientProgress.Instance.UnsubscribeFromInitialConnectionFailed(ConnectionListener);
        }

        void ChangeButtonState(bool connected)
        {
            buyButton.interactable = connected;
            DisableUI.SetEnabled(buyButton.gameObject, connected);
            buyIAPButton.interactable = connected;
            DisableUI.SetEnabled(buyIAPButton.gameObject, connected);
        }

        /// <summary>
        /// Only a connected report turns the buttons on; a disconnected report is ignored here, and
        /// turning them off comes only from ConnectionListener.
        /// </summary>
        void BalancerListener(bool connected)
        {
            if (connected)
                ChangeButtonState(connected);
        }

        void ConnectionListener()
        {
            ChangeButtonState(false);
        }

        public void RefreshEventValues(int attemptsCount, System.DateTime attemptGetTime)
        {
            this.attemptsCount = attemptsCount;
            this.attemptGetTime = attemptGetTime;
            // Redraws at once instead of waiting for the next frame.
            Update();
        }

        protected override int CurrentCount
        {
            get 
            {
                // While the next attempt time is still in the future the count is 0. Once it has
                // passed, a stored count of 0 or less is shown as 1. Example: attemptsCount 0 with
                // attemptGetTime already past gives 1.
                if ((attemptGetTime - GameCore.CurrentTimeUtc).TotalSeconds > 0)
                    return 0;

                return attemptsCount > 0 ? attemptsCount : 1; 
            }
        }

        /// <summary>
        /// The base class uses this only to fill lifeCostText's format string, if that text exists.
        /// </summary>
        protected override int GoldPrice
        {
            get { return 100500; }
        }

        /// <summary>
        /// "Full" here means the countdown has reached TIMER_ENDS, not that a count has reached
        /// MaxCount.
        /// </summary>
        protected override bool IsTimerEndsAndCounterFull
        {
            get { return TimerValue == TIMER_ENDS; }
        }

        protected override int MaxCount
        {
            get { return SingletonBehaviour<PlayerSettings>.Instance.EventAttemptsByInApp; }
        }

        protected override string ProductSku
        {
            get { return SingletonBehaviour<PlayerSettings>.Instance.EventAttempsProductId; }
        }

        protected override string SoundCounterFull
        {
            get { return "recieve_items_stretched"; }
        }

        protected override string TimerValue
        {
            get
            {
                // The remaining ticks become a DateTime formatted mm:ss, so whole hours are
                // dropped; for example, 1 h 2 min 5 s remaining shows 02:05.
                long ticks = (attemptGetTime - GameCore.CurrentTimeUtc).Ticks;

                if (ticks > 0)
                    return new System.DateTime(ticks).ToString("mm:ss");

                return TIMER_ENDS;
            }
        }

        protected override string NoAdsDescriptionLocKey
        {
            get { return "no_ads_descr_attempts"; }
        }

        protected override string NoAdsConfirmButtonLocKey
        {
            get { return "no_ads_btn_attempts"; }
        }

        protected override AdsController.NoAdsWindowConfig.AlternativeIcons NoAdsIcon
        {
            get { return AdsController.NoAdsWindowConfig.AlternativeIcons.Attempts; }
        }

        protected override void WatchAdsStarted()
        {
            base.WatchAdsStarted();
            GameAnalyticsTracker.WatchRewardAd(GameAnalyticsTracker.WatchAdReward.FreeEventAttempt, 
                GameAnalyticsTracker.WatchAdStatus.Start);
        }

        /// <summary>
        /// The base call runs first; on success one attempt is added with the Ads status, followed
        /// by two analytics events.
        /// </summary>
        protected override void WatchAdsResult(bool isSuccess)
        {
            base.WatchAdsResult(isSuccess);

            if (isSuccess)
            {
                PlayerProgress.Instance.AddEventAttempt(PlayerProgress.EventAttemptStatus.Ads);
                GameAnalyticsTracker.WatchRewardAd(GameAnalyticsTracker.WatchAdReward.FreeEventAttempt, 
                    GameAnalyticsTracker.WatchAdStatus.Success);
                GameAnalyticsTracker.RestoreAttemptEvent(GameAnalyticsTracker.RestorePVEAttemptType.Ad);
            }
        }

        /// <summary>
        /// The base method is empty; only successful purchases are reported.
        /// </summary>
        protected override void InAppPurchaseResult(bool isSuccess)
        {
            if(isSuccess)
                GameAnalyticsTracker.RestoreAttemptEvent(GameAnalyticsTracker.RestorePVEAttemptType.Money);
        }
    }
}
