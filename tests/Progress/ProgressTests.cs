using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DailyBonus;
using Game.Settings;
using HAPClient.Progress;
using InApps;
using Local;
using Newtonsoft.Json;
using Protocol.Progress;
using UI;
using UI.DailyBonus;
using UI.DialogWindows;
using UI.Portal;
using UnityEngine;
using Xunit;

namespace Tests.Progress
{
    /// <summary>
    /// Heroes, items, the portal, the daily bonus, the winstreak and the bank through the calls their screens make, on
    /// the shipped settings and the empty profile. Where a screen talks to the server, the server's answer (as the
    /// stand-in server sends it) goes to the client's receiving end, as its handler passes it on.
    /// </summary>
    [Collection("Engine")]
    public class ProgressTests
    {
        private sealed class HubState : StateAbstract
        {
            public override void OnActivate() { }
            public override void OnDeactivate() { }
        }

        internal static PlayerProgress NewPlayer()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
            EngineLoop.Reset();
            // A state switch that an earlier test left running ended with its coroutine; a new start has none.
            typeof(StateManager).GetProperty("IsSwitching").SetValue(null, false);
            new GameObject("LoaderCaller").AddComponent<LoaderCaller>();
            new GameObject("ManagerCaller").AddComponent<ManagerCaller>();
            GameCore.ServerTimeMillisFrom1970 = GameCore.ConvertDateTimeToServerTime(DateTime.UtcNow);
            // The store service, as Preloader registers it, and a screen under the windows (state prefabs are not shipped).
            Match3.Game.Interface.Register<Match3.Game.Interfaces.IStore>(new GameInterface.StoreWrapper());
            typeof(StateManager).GetField("currentStateGO", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new GameObject("hub").AddComponent<HubState>());
            return PlayerProgress.Instance;
        }

        // Window prefabs are engine assets that are not shipped; WindowPrefabs gets one as Unity would load it,
        // its art left blank (see BlankBattlePrefab).
        internal static void HandOverWindow<T>(string loader) where T : Component
        {
            var assets = new GameObject("Assets").transform;
            assets.gameObject.SetActive(false);
            var cache = (Dictionary<string, UnityEngine.Object>)typeof(WindowPrefabs)
                .GetField("cache", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WindowPrefabs.Instance);
            cache[loader] = Tests.Battle.BlankBattlePrefab.Part<T>(assets, assets);
        }

        private static T ServerSends<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        internal static long ServerTime(TimeSpan fromNow)
        {
            return GameCore.ConvertDateTimeToServerTime(DateTime.UtcNow + fromNow);
        }

        private static Local.Reward Heroes(params int[] ids)
        {
            return new Local.Reward(0, 0, 0, 0, new ItemSettings[0], ids.Select(id => HeroSettings.GetInstance(id)).ToArray(), new TreasureChestSettings[0]);
        }

        [Fact]
        public void AHeroIsBoughtPutInTheSquadLevelledUpAndEvolved()
        {
            var player = NewPlayer();
            HandOverWindow<WaitingForConnectionWindow>("loaderWaitingForConnectionWindow");

            // The bank's hero lot for gems (BankItem -> BuyCoins -> Store.SoftBuy).
            bool bought = false;
            player.BuyCoins("com.elsarex.hero_berserk", 15, 0, sku => bought = true, sku => Assert.Fail("refused"));
            EngineLoop.Run(150);
            Assert.True(bought);
            Assert.Equal(5, player.Diamond);
            var berserk = player.GetPlayersHero(2);

            // The collection screen drops the berserk on the knight's slot.
            var knight = player.Squad.Heroes[0];
            player.Squad.SetHero(berserk, 0);
            Assert.Same(berserk, player.Squad.Heroes[0]);
            Assert.Contains(knight, player.AllHeroes);

            // HeroInfoWindow's level-up for gems, once the player's grade lets the hero grow.
            player.Glory = 200;
            player.Diamond = 100;
            player.Diamond -= berserk.NextLevelUpPrice;
            berserk.Expirience += berserk.TargetExp;
            Assert.Equal(2, berserk.CurrentLevel);
            Assert.Equal(50, player.Diamond);

            // A second knight is a soul; EvolutionWindow takes the gold, HeroInfoWindow evolves the knight.
            player.TakeReward(Heroes(1));
            Assert.Equal(1, knight.CurrentSoulCount);
            int gold = player.Gold;
            player.Gold -= SingletonBehaviour<HeroUpgrade>.Instance.GetHeroRarityUpgradeCost(HeroSettings.GetInstance(knight.Settings.UpgradeTo));
            var paladin = player.UpgradeRarity(knight);
            Assert.Equal(6, paladin.Settings.Id);
            Assert.Equal(0, paladin.CurrentSoulCount);
            Assert.Null(player.GetPlayersHero(1));
            Assert.Equal(gold - 100, player.Gold);
        }

        [Fact]
        public void ASoulShownOnTheHerosPortraitLeavesItsHealthAndEffectAsTheyAre()
        {
            var player = NewPlayer();
            // The hero window's portrait, as its prefab holds it: a frame per rarity.
            var assets = new GameObject("Assets").transform;
            var portrait = Tests.Battle.BlankBattlePrefab.Part<UI.HeroInfo.HeroPortrait>(assets, assets, part => Tests.Battle.BattleVisualTests.Set(part, "rarityIndicators",
                Enum.GetValues(typeof(Game.Settings.Rarity)).Cast<Game.Settings.Rarity>().Select(rarity => new GameObject(rarity.ToString())).ToList()));

            // The daily bonus gives a second knight, a soul: its dialog shows the knight and plays the soul on the portrait.
            var knight = player.Squad.Heroes[0];
            player.TakeReward(Heroes(1));
            portrait.BuildActualHeroProgress(knight);
            portrait.PlaySoulAddAnimation(false);
            EngineLoop.Run(30);

            var text = (Func<string, string>)(field => ((UnityEngine.UI.Text)Tests.Battle.BattleVisualTests.Get(portrait, field)).text);
            Assert.Equal((knight.Defense + knight.ArmorDefense + knight.ThingDefense).ToString(), text("health"));
            Assert.Equal(string.Format(knight.Settings.AbilityActive.Effects.First().Formatting, Mathf.Abs((float)knight.AbilityFirstEffectValue)), text("effect"));
        }

        [Fact]
        public void ALockedCollectionSlotOfAnOwnedHeroOpensTheLockedHeroWindow()
        {
            var player = NewPlayer();
            HandOverWindow<UI.HeroInfo.HeroInfoWindow>("loaderHeroInfo");
            var prefab = WindowPrefabs.Instance.heroInfoWindowNewPrefab;
            Tests.Battle.BattleVisualTests.Set(prefab.HeroPortrait, "rarityIndicators",
                Enum.GetValues(typeof(Game.Settings.Rarity)).Cast<Game.Settings.Rarity>().Select(rarity => new GameObject(rarity.ToString())).ToList());
            Tests.Battle.BattleVisualTests.Set(prefab, "equipmentSlots", Enumerable.Range(0, 3).Select(i => Tests.Battle.BlankBattlePrefab.Part<UI.HeroInfo.HeroItemSlot>(prefab.transform, prefab.transform)).ToList());
            var assets = new GameObject("Assets").transform;
            var screen = new GameObject("HeroCollectionScreen");
            screen.SetActive(false);

            // The slot's prefab holds a background per class.
            var slot = Tests.Battle.BlankBattlePrefab.Part<UI.HeroCollection.CollectionSlotButton>(assets, assets, part => Tests.Battle.BattleVisualTests.Set(part, "backgrounds",
                Enum.GetValues(typeof(Match3.Common.HeroClass)).Cast<Match3.Common.HeroClass>().Select(c => { var bg = new GameObject(c.ToString(), typeof(RectTransform)).AddComponent<ClassGameObject>(); Tests.Battle.BattleVisualTests.Set(bg, "class", c); return bg; }).ToArray()));

            // The collection screen builds the knight's slot locked; the player taps it.
            var knight = player.Squad.Heroes[0];
            slot.BuildLocked(screen.AddComponent<HeroCollectionScreen>(), knight);
            slot.OnPointerClick(null);

            var window = Assert.IsType<UI.HeroInfo.HeroInfoWindow>(BaseWindow.TopWindow());
            Assert.Same(knight.Settings, Tests.Battle.BattleVisualTests.Get(window, "baseHero"));
            Assert.Null(Tests.Battle.BattleVisualTests.Get(window, "hero"));
        }

        [Fact]
        public void AnItemIsEquippedSoldAndReforgedAndAPageOfSlotsIsBought()
        {
            var player = NewPlayer();
            player.TakeReward(new Local.Reward(0, 0, 0, 0, new[] { ItemSettings.GetInstance(1), ItemSettings.GetInstance(2) }, new HeroSettings[0], new TreasureChestSettings[0]));
            var sword = player.Inventory.Slots[0].Item;
            var armor = player.Inventory.Slots[1].Item;

            // EquipmentWindow puts the sword in the knight's weapon slot.
            var knight = player.Squad.Heroes[0];
            knight.PutItem(0, sword);
            Assert.True(player.IsItemEquipped(sword));

            // InventoryScreen sells for gold.
            int gold = player.Gold;
            Assert.True(armor.Sell(ItemSettings.ItemCurrency.Gold));
            Assert.InRange(player.Gold - gold, 10, 20);
            Assert.Null(player.Inventory.GetItemById(armor.Id));

            // ReforgeEquipmentWindow reforges for gold; without the gold it is refused.
            gold = player.Gold;
            int value = sword.CurrentValue;
            ItemProgress reforged = null;
            player.ReforgeItem(sword, true, item => reforged = item, enough => Assert.Fail("refused"));
            Assert.Same(sword, reforged);
            Assert.NotEqual(value, sword.CurrentValue);
            Assert.Equal(gold - 20, player.Gold);
            player.Gold = 10;
            bool? refused = null;
            player.ReforgeItem(sword, true, item => Assert.Fail("reforged"), enough => refused = !enough);
            Assert.True(refused);
            Assert.Equal(10, player.Gold);

            // InventoryScreen buys the first locked page.
            player.Gold = 100;
            int page = player.Inventory.FirstLockedPageIndex;
            int price = InventorySettings.Instance.GetPageCost(page);
            player.Gold -= price;
            player.Inventory.UnlockPages(1);
            Assert.False(player.Inventory.Pages[page].Locked);
            Assert.Equal(100 - 15, player.Gold);
        }

        [Fact]
        public void ThePortalIsFreeThenPaidInGoldOrGemsAndGivesAHeroAnItemOrASoul()
        {
            var player = NewPlayer();
            var portal = new PortalNetwork();
            var received = new List<PortalObjectInfo>();
            int failures = 0;
            portal.ActivationSucceded += objects => received.AddRange(objects);
            portal.ActivationFailed += () => failures++;

            // No portal timer yet: the first activation is free and starts the timer.
            Assert.True(portal.ActivatePortal());
            EngineLoop.Run(3);
            Assert.Single(received);
            Assert.Equal(500, player.Gold);
            Assert.False(PortalNetwork.IsFreeActivation);

            // Not yet free: it costs gold, and without the gold it is refused.
            Assert.True(portal.ActivatePortal());
            EngineLoop.Run(3);
            Assert.Equal(2, received.Count);
            Assert.Equal(500 - PortalSettings.Instance.Cost, player.Gold);
            player.Gold = 0;
            Assert.True(portal.ActivatePortal());
            EngineLoop.Run(3);
            Assert.Equal(1, failures);
            Assert.Equal(2, received.Count);

            // The gem portal: too few gems is refused; with every gem hero owned, the hero comes as a soul.
            Assert.True(portal.ActivatePortal(BankCurrencyType.Diamond));
            EngineLoop.Run(3);
            Assert.Equal(2, failures);
            Assert.Equal(20, player.Diamond);
            player.TakeReward(Heroes(3, 4, 5));
            player.Diamond = 100;
            Assert.True(portal.ActivatePortal(BankCurrencyType.Diamond));
            EngineLoop.Run(3);
            var soul = Assert.Single(received.Skip(2)).BaseHeroInfo;
            Assert.Equal(1, player.GetPlayersHero(soul.Id).CurrentSoulCount);
            Assert.Equal(100 - PortalSettings.Instance.GemCost, player.Diamond);
        }

        [Fact]
        public void TheDailyBonusIsTakenOnceADay()
        {
            var player = NewPlayer();
            var treasury = new GameObject("TreasuryController").AddComponent<TreasuryController>();
            var controller = DailyBonusController.Instance;
            // The hub reached the Android wait screen first; off Android its start throws once.
            try { var unused = SystemWaitWindow.Instance; } catch (Exception) { }

            // The server's treasury says the bonus is due.
            treasury.NewTreasuryStatusReceived(ServerSends<Treasury>("{\"Chests\":[null,null],\"DailyBonusTime\":" + ServerTime(TimeSpan.FromMinutes(-1)) + "}"));
            EngineLoop.Run(3);
            Assert.Equal(DailyBonusController.DailyBonusState.Ready, controller.CurrentState);

            // In the hub, after the first PvP, the controller opens the dialog itself: not while a state switch
            // runs, but when asked again once it has ended.
            HandOverWindow<SimpleWindow>("loaderDailyBonus");
            TutorialTriggers.Showed(TutorialTriggers.TutorialType.FirstPvP);
            var state = typeof(StateManager).GetProperty("CurrentState");
            var before = state.GetValue(null);
            state.SetValue(null, StateManager.State.Hub);
            BaseWindow.AllWindows.Clear(); // those of earlier tests, gone with their engine
            try
            {
                typeof(StateManager).GetProperty("IsSwitching").SetValue(null, true);
                controller.ShowDailyBonus();
                EngineLoop.Run(5);
                Assert.Empty(BaseWindow.AllWindows);
                typeof(StateManager).GetProperty("IsSwitching").SetValue(null, false);
                controller.ShowDailyBonus();
                EngineLoop.Run(5);
                Assert.Single(BaseWindow.AllWindows).Close();
            }
            finally
            {
                typeof(StateManager).GetProperty("IsSwitching").SetValue(null, false);
                state.SetValue(null, before);
            }

            // The dialog's button takes the reward and claims the day from the server.
            int gold = player.Gold, diamond = player.Diamond, items = player.Inventory.Slots.Count(slot => slot.Item != null);
            var received = new List<DailyBonusObjectInfo>();
            var bonus = new DailyBonusNetwork();
            bonus.ActivationSucceded += received.AddRange;
            Assert.True(bonus.ActivateDailyBonus());
            controller.ClaimDailyReward();
            EngineLoop.Run(3);
            var got = Assert.Single(received);
            Assert.Equal(gold + got.Gold, player.Gold);
            Assert.Equal(diamond + got.Diamond, player.Diamond);
            Assert.Equal(items + (got.Type == DailyBonusObjectType.Item ? 1 : 0), player.Inventory.Slots.Count(slot => slot.Item != null));

            // The server moves the next bonus a day on: the controller waits for it.
            treasury.NewTreasuryStatusReceived(ServerSends<Treasury>("{\"Chests\":[null,null],\"DailyBonusTime\":" + ServerTime(TimeSpan.FromDays(1)) + "}"));
            EngineLoop.Run(60);
            Assert.Equal(DailyBonusController.DailyBonusState.NotReady, controller.CurrentState);
            Assert.True(controller.TimeRemaining() > TimeSpan.FromHours(23));
        }

        [Fact]
        public void AWinstreakIsKeptUntilItEndsOrIsLostInAdventure()
        {
            var player = NewPlayer();

            // The server's winstreak state after two PvP wins.
            var state = new WinstreakState(2, ServerTime(TimeSpan.FromHours(1)));
            player.ActualizeWinstreak(state.EndDate, state.Step);
            Assert.Equal(2, player.WinstreakStep);
            Assert.InRange(player.WinstreakDuration, 3500, 3700);
            Assert.Equal(10, player.WinstreakDamage);

            // Losing in adventure drops it, and the next state request sends the drop instead.
            ClientProgress.Instance.IsWinstreakLostInAdventure = true;
            Assert.Equal(0, player.WinstreakStep);
            Assert.True(ClientProgress.Instance.CheckAndSendDroppedWinstreak());

            // One that has run out is over.
            ClientProgress.Instance.IsWinstreakLostInAdventure = false;
            player.ActualizeWinstreak(ServerTime(TimeSpan.FromSeconds(-1)), 3);
            Assert.Equal(0, player.WinstreakDuration);
            Assert.Equal(0, player.WinstreakStep);
        }

        [Fact]
        public void ACoinPackIsBoughtForGemsAndInAppGoodsComeOnlyAfterServerValidation()
        {
            var player = NewPlayer();
            HandOverWindow<WaitingForConnectionWindow>("loaderWaitingForConnectionWindow");

            // BankItem's coin pack for gems; with too few gems it is refused.
            bool bought = false;
            player.BuyCoins("com.elsarex.coins500", 10, 500, sku => bought = true, sku => Assert.Fail("refused"));
            EngineLoop.Run(150);
            Assert.True(bought);
            Assert.Equal(new[] { 1000, 10 }, new[] { player.Gold, player.Diamond });
            player.Diamond = 5;
            bool refused = false;
            player.BuyCoins("com.elsarex.coins500", 10, 500, sku => Assert.Fail("bought"), sku => refused = true);
            Assert.True(refused);
            Assert.Equal(new[] { 1000, 5 }, new[] { player.Gold, player.Diamond });

            // The gem pack is real money (the billing stand-in leaves it unpaid, see SdkStandInTests): its goods
            // reach the player only as the server validates the purchase, an invalid one never, a valid one once.
            typeof(ClientProgress).Assembly.GetType("HAPClient.ClientCredentialsStorage")
                .GetMethod("UpdatePlayerId", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "player-1" });
            Purchase Validated(string id, Purchase.ValidationResult result) => new Purchase(id, "com.elsarex.hp.gem02", global::Protocol.ClientStoreType.GooglePlay,
                Purchase.Status.Validated, result, "token-" + id, "signature", 0.99);
            Store.ReceivedPurchasesFromServer(new[] { Validated("cracked", Purchase.ValidationResult.Invalid) });
            Assert.Equal(5, player.Diamond);
            Store.ReceivedPurchasesFromServer(new[] { Validated("paid", Purchase.ValidationResult.Valid) });
            Store.ReceivedPurchasesFromServer(new[] { Validated("paid", Purchase.ValidationResult.Valid) });
            Assert.Equal(55, player.Diamond);
        }
    }

    /// <summary>
    /// The treasury with the stand-in server, which keeps it: the calls TreasuryPanel and the daily bonus
    /// make, answered over the progress connection.
    /// </summary>
    [Collection("Engine")]
    public class TreasuryTests : IClassFixture<Tests.Network.GameServerProcess>
    {
        private readonly Tests.Network.GameServerProcess server;

        public TreasuryTests(Tests.Network.GameServerProcess server)
        {
            this.server = server;
        }

        private static void RunUntil(Func<bool> done)
        {
            for (var clock = System.Diagnostics.Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < 20; System.Threading.Thread.Sleep(5))
                EngineLoop.Frame();
            Assert.True(done());
        }

        // The progress client connected to the stand-in server, and the treasury with the player's status.
        private TreasuryController ConnectedTreasury()
        {
            var client = ClientProgress.Instance;
            client.Disconnect(false, false);
            HAPClient.ClientAuth.AuthData = server.Authorize(null);
            typeof(HAPClient.ClientBase).GetProperty("Host").SetValue(client, "game-server.example");
            typeof(HAPClient.ClientBase).GetProperty("Port").SetValue(client, HAPClient.ClientAuth.AuthData.Port);
            client.Ping();
            RunUntil(() => client.State == HAPClient.ClientBase.StateType.Connected && !client.WaitForActivity);

            var treasury = new GameObject("TreasuryController").AddComponent<TreasuryController>();
            ProgressTests.HandOverWindow<WaitingForConnectionWindow>("loaderWaitingForConnectionWindow");
            treasury.RequestTreasuryStatus();
            RunUntil(() => treasury.LastTreasuryStatus != null);
            return treasury;
        }

        [Fact]
        public void SlotsFillChestsOpenByTimerOrForGoldAndTheDailyLoginIsTaken()
        {
            var player = ProgressTests.NewPlayer();
            var client = ClientProgress.Instance;
            var treasury = ConnectedTreasury();
            Assert.True(treasury.HasEmptySlots());

            // Chests won in battles fill both slots, the next waits as the extra chest, one more is lost.
            var chest = TreasureChestSettings.GetInstance(1);
            for (int i = 0; i < 4; i++)
            {
                treasury.TakeChestInPvE(chest);
                RunUntil(() => treasury.IsPvEChestResultReceived);
            }
            Assert.False(treasury.HasEmptySlots());
            Assert.NotNull(treasury.LastTreasuryStatus.ExtraChest);
            Assert.Same(chest, treasury.LastLostTreasuryChest);

            // Opening the first starts its timer; the second opens now, for gold.
            var answers = new List<TreasureChest>();
            treasury.OnChestReceived += answers.Add;
            treasury.OpenChest(0, false);
            RunUntil(() => !treasury.IsLastOperationInProgress);
            treasury.OpenChest(1, true, chest.FastOpeningPrice);
            Assert.Equal(500 - chest.FastOpeningPrice, player.Gold);
            RunUntil(() => !treasury.IsLastOperationInProgress);
            Assert.Equal(new[] { TreasureChest.StateType.TimerStarted, TreasureChest.StateType.Opened }, answers.Select(a => a.State));
            Assert.True(answers[0].Timer > ProgressTests.ServerTime(TimeSpan.FromMinutes(59)));
            Assert.True(answers[1].Gold > 0);

            // The daily login bonus (DailyBonusController.ClaimDailyReward's call): the next one is a day away.
            bool answered = false;
            client.TreasuryDailyLoginBonus(() => answered = true);
            RunUntil(() => answered);
            Assert.True(treasury.LastTreasuryStatus.DailyBonusTime > ProgressTests.ServerTime(TimeSpan.FromHours(23)));
        }

        [Fact]
        public void AnExtraChestIsOfferedAtItsOwnPriceWhateverTheSlotsTimers()
        {
            ProgressTests.NewPlayer();
            var treasury = ConnectedTreasury();
            ProgressTests.HandOverWindow<BuyChestDialog>("loaderBuyChestWindow");
            Images(WindowPrefabs.Instance.buyChestWindow, "frames", "frameAngles");

            // Two common chests fill the slots, a rare one (180 minutes, 10 gold) waits as the extra chest;
            // the common chest in the last slot starts its hour.
            foreach (var id in new[] { 1, 1, 2 })
            {
                treasury.TakeChestInPvE(TreasureChestSettings.GetInstance(id));
                RunUntil(() => treasury.IsPvEChestResultReceived);
            }
            treasury.OpenChest(1, false);
            RunUntil(() => !treasury.IsLastOperationInProgress);

            // The start's Preloader, no configs reloading; the hub's treasury panel with its two slots.
            var preloader = new GameObject("Preloader");
            preloader.SetActive(false);
            typeof(SingletonMonoBehaviour<Preloader>).GetProperty("Instance").SetValue(null, preloader.AddComponent<Preloader>());
            var assets = new GameObject("Assets").transform;
            assets.gameObject.SetActive(false);
            Tests.Battle.BlankBattlePrefab.Part<TreasuryPanel>(new GameObject("Hub").transform, assets, panel =>
            {
                typeof(TreasuryPanel).GetField("slotsRoots", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel,
                    new[] { (RectTransform)new GameObject("slot", typeof(RectTransform)).transform, (RectTransform)new GameObject("slot", typeof(RectTransform)).transform });
                Images(typeof(TreasuryPanel).GetField("panelChestSlotPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel), "frames", "frameAngles");
            });
            RunUntil(() => BuyChestDialog.FindObjectOfType<BuyChestDialog>() != null);

            var dialog = BuyChestDialog.FindObjectOfType<BuyChestDialog>();
            var cost = (UnityEngine.UI.Text)typeof(BuyChestDialog).GetField("costText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
            Assert.Equal(TreasureChestSettings.GetInstance(2).ExtraOpeningPrice.ToString(), cost.text);
        }

        // The four rarity frames a chest view shows one of.
        private static void Images(object view, params string[] fields)
        {
            foreach (var name in fields)
                view.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view,
                    Enumerable.Range(0, 4).Select(i => new GameObject(name, typeof(RectTransform)).AddComponent<UnityEngine.UI.Image>()).ToArray());
        }
    }
}
