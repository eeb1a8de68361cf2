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
using Tests.Battle;
using Tests.Progress;
using UI;
using UI.Bank;
using UI.DialogWindows;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Plugins
{
    /// <summary>
    /// Sign-in, ads, notifications and the bank's billing: the game's own controllers run to the answers of the SDK stand-ins
    /// (stubs/Plugins): not signed in, no ad, billing left unpaid, notifications kept in a list.
    /// </summary>
    [Collection("Engine")]
    public class SdkStandInTests
    {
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
        public void GemLotsAreSoldAndTheStoreLeavesEveryPurchaseUnpaid()
        {
            var player = ProgressTests.NewPlayer();
            player.Diamond = 25;
            ProgressTests.HandOverWindow<WaitingForConnectionWindow>("loaderWaitingForConnectionWindow");
            ProgressTests.HandOverWindow<UniversalConfirmDialog>("loaderUniversalConfirm");
            ProgressTests.HandOverWindow<ConfirmBuyCurrencyDialog>("loaderBuyCurrencyConfirm");
            ProgressTests.HandOverWindow<ConfirmBuyPackDialog>("loaderBuyPackConfirm");
            ProgressTests.HandOverWindow<UniversalRewardWindow>("loaderUniversalReward");
            ProgressTests.HandOverWindow<RewardCoinPack>("loaderRewardCoinPack");
            ProgressTests.HandOverWindow<HeroInfoWindow>("loaderHeroInfo");
            // The hero window's prefab holds a frame per rarity and a slot per item.
            var heroWindow = WindowPrefabs.Instance.heroInfoWindowNewPrefab;
            BattleVisualTests.Set(BattleVisualTests.Get(heroWindow, "heroPortrait"), "rarityIndicators",
                Enum.GetValues(typeof(Game.Settings.Rarity)).Cast<Game.Settings.Rarity>().Select(rarity => new GameObject(rarity.ToString())).ToList());
            BattleVisualTests.Set(heroWindow, "equipmentSlots", Enumerable.Range(0, 3).Select(i => BlankBattlePrefab.Part<HeroItemSlot>(heroWindow.transform, heroWindow.transform)).ToList());
            var unpaid = new List<int>();
            OpenIABEventManager.purchaseFailedEvent += (code, error) => unpaid.Add(code);
            new GameObject("AreaLoader").AddComponent<AreaLoader>();
            Store.Init(); // as Preloader does
            EngineLoop.Run(1);

            // The collection screen opens a locked hero's window; its buy button goes to the store, which answers "user cancelled".
            var window = UnityEngine.Object.Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);
            window.BuildLocked(HeroSettings.GetInstance(2), true);
            ((Button)BattleVisualTests.Get(BattleVisualTests.Get(window, "heroImprovingSection"), "button")).onClick.Invoke();
            EngineLoop.Run(200);
            Assert.Equal(new[] { 1 }, unpaid);
            Assert.Null(player.GetPlayersHero(2));

            // StateBank builds each lot from its item prefab; the player taps its buy button, then the confirm button.
            var assets = new GameObject("Assets").transform;
            assets.gameObject.SetActive(false);
            var textItem = BlankBattlePrefab.Part<TextBankItem>(assets, assets);
            var bigItem = BlankBattlePrefab.Part<BigBankItem>(assets, assets, prefab =>
                BattleVisualTests.Set(prefab, "rewardSlotsRoot", new List<Transform> { new GameObject("slot").transform }));
            void Buy(BankItem prefab, int lot, bool confirm)
            {
                var item = UnityEngine.Object.Instantiate(prefab);
                item.Build(BankItemSettings.GetInstance(lot), null);
                ((Button)BattleVisualTests.Get(item, "buyButton")).onClick.Invoke();
                if (confirm)
                    ((Button)BattleVisualTests.Get(BaseWindow.TopWindow(), "confirmButton")).onClick.Invoke();
                EngineLoop.Run(200);
            }

            Buy(textItem, 1, true); // 500 gold for 10 gems
            Assert.Equal(new[] { 1000, 15 }, new[] { player.Gold, player.Diamond });
            Buy(bigItem, 4, true); // the berserk for 15 gems
            Assert.NotNull(player.GetPlayersHero(2));
            Assert.Equal(0, player.Diamond);
            Buy(textItem, 2, false); // 50 gems for money: unpaid again
            Assert.Equal(new[] { 1, 1 }, unpaid);
            Assert.Equal(new[] { 1000, 0 }, new[] { player.Gold, player.Diamond });
        }

        [Fact]
        public void ACoinPackDeclinedForLackOfGemsAnswersTheWaitingAction()
        {
            var player = ProgressTests.NewPlayer();
            player.Gold = 0;
            player.Diamond = 0;
            ProgressTests.HandOverWindow<BuyCoinPackDialog>("loaderNotEnoughCoinsWithBuy");
            ProgressTests.HandOverWindow<BuyDiamondPackDialog>("loaderNotEnoughDiamondsWithBuy");
            Store.Init(); // as Preloader does
            EngineLoop.Run(1);

            // An action that costs gold the player lacks: the coin pack is offered; the player buys it, has too few gems
            // for it, and cancels the gem offer.
            bool? answer = null;
            BuyCoinPackDialog.ShowForExpansiveAction(100, isOk => answer = isOk);
            ((Button)BattleVisualTests.Get(BaseWindow.TopWindow(), "confirmButton")).onClick.Invoke();
            EngineLoop.Run(60);
            var gemOffer = Assert.IsType<BuyDiamondPackDialog>(BaseWindow.TopWindow());
            ((Button)BattleVisualTests.Get(gemOffer, "cancelButton")).onClick.Invoke();
            EngineLoop.Run(60);

            Assert.False(answer);
            Assert.Equal(new[] { 0, 0 }, new[] { player.Gold, player.Diamond });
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
