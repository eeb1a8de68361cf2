using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ads;
using Game.Settings;
using GooglePlayGames;
using InApps;
using LocalNotifications;
using Protocol.Progress;
using Socials;
using UI;
using UI.DialogWindows;
using UnityEngine;
using Xunit;

namespace Tests.Plugins
{
    /// <summary>
    /// Job 18 and the bank's billing: the game's own controllers run to the answers of the SDK stand-ins
    /// (stubs/Plugins): not signed in, no ad, billing not supported, notifications kept in a list.
    /// </summary>
    [Collection("Engine")]
    public class SdkStandInJobsTests
    {
        const string HeroPackSku = "com.elsarex.hp.hero_pack";

        sealed class GrantRecorder : IStoreBuyableActivity
        {
            public readonly List<string> Granted = new List<string>();
            public void OnBuyStoreProductSuccess(string productSku) { Granted.Add(productSku); }
            public void OnBuyStoreProductFail(string productSku) { }
        }

        [Fact]
        public void SignInEndsNotSignedIn()
        {
            var social = SocialController.Instance; // Awake activates Play Games and signs in
            social.Athenticate();

            Assert.IsType<PlayGamesPlatform>(Social.Active);
            Assert.False(social.Authenticating);
            Assert.False(social.Authenticated);
        }

        [Fact]
        public void RewardedVideoReportsNoAd()
        {
            bool? rewarded = null;
            AdsController.Instance.Initialize();
            AdsController.Instance.ShowRewardedVideo(result => rewarded = result);

            Assert.False(rewarded);
        }

        [Fact]
        public void BuyingAHeroPackFailsAndGrantsNothing()
        {
            // The no-connection window is an engine prefab that is not shipped; WindowPrefabs gets one as Unity would load it.
            var prefab = new GameObject("ConnectionLostInfoWindow");
            prefab.SetActive(false);
            var cache = (Dictionary<string, UnityEngine.Object>)typeof(WindowPrefabs)
                .GetField("cache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WindowPrefabs.Instance);
            cache["loaderNoConnection"] = prefab.AddComponent<ConnectionLostInfoWindow>();

            var shop = new GrantRecorder();
            Store.RegisterBuyableActivity(shop);
            Store.Init();
            bool completed = false, failed = false;
            Store.Buy(HeroPackSku, () => completed = true, () => failed = true);
            Store.UnregisterBuyableActivity(shop);

            Assert.False(Store.IsProductListInitialized);
            Assert.True(failed);
            Assert.False(completed);
            Assert.Empty(shop.Granted);
        }

        [Fact]
        public void TreasuryChestSchedulesALocalNotification()
        {
            if (TreasureChestSettings.Count == 0) new GameObject("LoaderCaller").AddComponent<LoaderCaller>();
            var chestSettings = TreasureChestSettings.AllInstances.First();
            var notifications = LocalNotificationsController.Instance;
            var treasury = new GameObject("TreasuryController").AddComponent<TreasuryController>();
            long inAnHour = GameCore.ConvertDateTimeToServerTime(DateTime.UtcNow.AddHours(1));
            treasury.NewTreasuryStatusReceived(new Treasury(new[] { new Treasury.Chest(chestSettings.Id, 0, inAnHour) }, null));

            // Unity sends OnApplicationPause(true) when the app goes to the background.
            typeof(LocalNotificationsController).GetMethod("OnApplicationPause", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(notifications, new object[] { true });

            Assert.Contains(LocalNotificationAndroid.Scheduled, n => n.DelayMs >= 3_590_000);
        }
    }
}
