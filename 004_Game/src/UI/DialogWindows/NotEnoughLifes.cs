/*
 * Specializes NotEnoughItem for lives, reading the count from PlayerProgress and the max, gold
 * cost, refill interval and product id from PlayerSettings. The counter counts as full when no
 * lives timer is running. A successful rewarded ad adds one life, saves progress and reports to
 * analytics.
 */
using System;
using Ads;
using Game.Common;
using Game.Settings;
using Local;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    public sealed class NotEnoughLifes : NotEnoughItem
    {
        protected override int CurrentCount
        {
            get { return PlayerProgress.Instance.Lifes; } 
        }

        protected override int GoldPrice
        {
            get { return SingletonBehaviour<PlayerSettings>.Instance.LifeCost; }
        }

        protected override bool IsTimerEndsAndCounterFull
        {
            get { return PlayerProgress.Instance.LifesTimerStarted == null; }
        }

        protected override int MaxCount
        {
            get { return SingletonBehaviour<PlayerSettings>.Instance.MaxLifes; }
        }

        protected override string ProductSku
        {
            get { return SingletonBehaviour<PlayerSettings>.Instance.RestoreLifesProductId; }
        }

        protected override string SoundCounterFull
        {
            get { return "heart_up"; }
        }

        protected override string TimerValue
        {
            get
            {
                // Finds when the next life arrives by adding LifesTimer × 1, 2, 3 … to the start
                // time until the result lies in the future. Example: 300 s timer started 700 s
                // ago: 300 and 600 are past, 900 leaves 200 s, shown 03:20. The cast needs a
                // running timer; the base class reads this only when IsTimerEndsAndCounterFull is
                // false.
                double lifesTimerLimitCoefficient = 1;

                while (true)
                {
                    DateTime lastLifeGetTime = ((DateTime)PlayerProgress.Instance.LifesTimerStarted).Add(TimeSpan.FromSeconds(
                        SingletonBehaviour<PlayerSettings>.Instance.LifesTimer * lifesTimerLimitCoefficient));
                    long ticks = (lastLifeGetTime - GameCore.CurrentTimeUtc).Ticks;

                    // Only minutes and seconds of the remaining time are shown, so anything past a
                    // whole hour is dropped.
                    if (ticks > 0)
                        return new DateTime(ticks).ToString("mm:ss");

                    lifesTimerLimitCoefficient++;
                }
            }
        }

        protected override string NoAdsDescriptionLocKey
        {
            get { return "no_ads_descr_lifes"; }
        }

        protected override string NoAdsConfirmButtonLocKey
        {
            get { return "no_ads_btn_lifes"; }
        }

        protected override AdsController.NoAdsWindowConfig.AlternativeIcons NoAdsIcon
        {
            get { return AdsController.NoAdsWindowConfig.AlternativeIcons.Lifes; }
        }

        protected override void WatchAdsStarted()
        {
            base.WatchAdsStarted();
            GameAnalyticsTracker.WatchRewardAd(GameAnalyticsTracker.WatchAdReward.FreeLife, 
                GameAnalyticsTracker.WatchAdStatus.Start);
        }

        protected override void WatchAdsResult(bool isSuccess)
        {
            base.WatchAdsResult(isSuccess);

            if (isSuccess)
            {
                // Adds one life and saves right away, before the analytics event.
                PlayerProgress.Instance.Lifes++;
                PlayerProgress.Instance.Save();
                GameAnalyticsTracker.WatchRewardAd(GameAnalyticsTracker.WatchAdReward.FreeLife, 
                    GameAnalyticsTracker.WatchAdStatus.Success);
            }
        }
    }
}
