using System;
using System.Collections.Generic;
using System.IO;
using Game.Settings;
using Local;
using Match3.Common;
using UnityEngine;
using Xunit;

namespace Tests.Settings
{
    /// <summary>
    /// The shipped settings and areas read the way the game reads them: LoaderCaller from Resources "base", AreaLoader from "areas".
    /// </summary>
    [Collection("Game")]
    public class SettingsTests
    {
        public SettingsTests()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
            EngineLoop.Reset();
        }

        [Fact]
        public void ShippedSettingsAndAreasLoad()
        {
            new GameObject("LoaderCaller").AddComponent<LoaderCaller>();

            Assert.All(new object[] { FieldSettings.Instance, GameTimerSettings.Instance, BattleCoeffs.Instance, PvE.Instance, RuneBonusBomb.Instance,
                SquadSettings.Instance, InventorySettings.Instance, HeroUpgrade.Instance, PortalSettings.Instance, ReforgeSettings.Instance,
                ServerSettings.Instance, GradeRewardsSettings.Instance, Game.Settings.GameEvents.Instance, ElsarexCustomAnalytics.Instance }, Assert.NotNull);

            var knight = HeroSettings.GetInstance(1);
            Assert.Equal(6, HeroSettings.Count);
            Assert.Equal(HeroClass.Warrior, knight.Class);
            Assert.Same(HeroSettings.GetInstance(6), HeroSettings.GetInstance(knight.UpgradeTo));
            Assert.IsType<OnActivateInstantAbilityMechanics>(knight.AbilityActive.Mechanics);
            Assert.Same(FormulaSettings.GetInstance(5), Assert.IsType<DealDamageEffect>(knight.AbilityActive.Effects[0]).Damage);
            Assert.IsType<OnBattleStartMechanics>(HeroSettings.GetInstance(5).AbilityPassive[0].Mechanics);
            Assert.IsType<AddMaxHpEffect>(ItemSettings.GetInstance(3).Effects[0]);
            Assert.Equal("WINSTRICK_DAMAGE", PlayerSettings.Instance.WinstrickDamage.Multiplier.Type);
            Assert.Same(HeroSettings.GetInstance(3), PlayerSettings.Instance.Rank[3].Reward.Heroes[0]);
            Assert.Same(TreasureChestSettings.GetInstance(1), PlayerSettings.Instance.Rank[3].Reward.TreasureChests[0]);
            Assert.Equal(1, RuneBaseChance.GetInstance(HeroClass.Wizard).Chance);
            Assert.Equal(PortalType.Gem, PortalPoolSettings.GetInstance(4).TypePortal);
            Assert.Equal(2, DailyBonusPoolSettings.Count);
            Assert.Equal(50, BankItemSettings.GetInstance(2).DiamondPacks[0].CurrentAmount);
            Assert.Same(HeroSettings.GetInstance(5), EventSettings.GetInstance(1).Battles[0].Heroes[0].Settings);
            Assert.Equal(1, NotificationSettings.GetInstance(1).TargetEventId);
            Assert.Single(SetOfHeroesSettings.AllSets());
            Assert.Equal(5, pvpPool.GetInstance(1).Heroes.Count);

            // Areas open their first battle in the profile, so the profile comes first, as GameCore orders them.
            new GameObject("ManagerCaller").AddComponent<ManagerCaller>();
            new GameObject("AreaLoader").AddComponent<AreaLoader>();

            var forest = InstancesSystem.Instance.GetById(1);
            Assert.Equal(2, InstancesSystem.Instance.Count);
            Assert.Equal(3, forest.Count);
            Assert.Same(HeroSettings.GetInstance(2), forest.GetBattleInfo(0).Player.Heroes[0].Settings);
            Assert.Same(forest, AreaSystem.Instance.GetById(1).GetPointByIndex(0).Instance);
            Assert.Same(AreaSystem.Instance.GetById(2), AreaSystem.Instance.GetById(1).Next);
        }

        [Fact]
        public void UnknownTypeIsWarnedAndBrokenReferenceThrows()
        {
            var logs = new List<string>();
            Application.LogCallback onLog = (text, stackTrace, type) => logs.Add(text);
            Application.logMessageReceived += onLog;
            try
            {
                Loader.ReadDB(new[] { "{\"NoSuchSettings\": {}, \"FieldSettings\": {\"width\": 7, \"height\": 5}}" });
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            Assert.Equal(7, FieldSettings.Instance.Width);
            Assert.Contains(logs, text => text.Contains("NoSuchSettings"));

            var error = Assert.Throws<KeyNotFoundException>(() => Loader.ReadDB(new[] { "{\"HeroSettings\": [{\"id\": 1, \"formulaLevel\": 999}]}" }));
            Assert.Contains("999", error.Message);
        }

        [Fact]
        public void ReferenceByIdDeclaredWithBaseTypeFindsSubclassInstance()
        {
            Loader.ReadDB(new[] { "{\"Effect\": [{\"id\": 2, \"type\": \"HEAL\"}], \"Ability\": [{\"id\": 3, \"effects\": [2]}]," +
                " \"SetOfHeroesSettings\": [{\"id\": 4, \"heroes\": [], \"effect\": 2}]}" });

            Assert.IsType<HealEffect>(Effect.GetInstance(2));
            Assert.Same(Effect.GetInstance(2), Ability.GetInstance(3).Effects[0]);
            Assert.Same(Effect.GetInstance(2), SetOfHeroesSettings.GetInstance(4).Effect);
        }
    }
}
