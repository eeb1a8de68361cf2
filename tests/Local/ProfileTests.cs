using System;
using System.IO;
using Game.Settings;
using Local;
using UnityEngine;
using Xunit;

namespace Tests.Profile
{
    /// <summary>
    /// The player profile through ManagerCaller, Local.Manager and PlayerPrefs, on the shipped settings.
    /// </summary>
    [Collection("Game")]
    public class ProfileTests
    {
        [Fact]
        public void NewProfileIsChangedSavedAndLoadedBackEqual()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            EngineLoop.Reset();
            new GameObject("LoaderCaller").AddComponent<LoaderCaller>();

            // Nothing stored yet: ManagerCaller starts from the shipped empty profile.
            var caller = new GameObject("ManagerCaller").AddComponent<ManagerCaller>();
            var player = PlayerProgress.Instance;
            Assert.Same(HeroSettings.GetInstance(1), player.Squad.Heroes[0].Settings);

            player.AllHeroes.Add(new HeroProgress(HeroSettings.GetInstance(5), player));
            player.AddBattle(1, 0, 3);
            player.Gold = 700;
            player.Save();
            string saved = Manager.Serialize(player);

            // Reading from another folder and back makes PlayerPrefs load its file again, as a new start would.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder + "-other");
            UnityEngine.PlayerPrefs.HasKey(ManagerCaller.PLAYER_KEY);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            caller.LoadProfile();

            var loaded = PlayerProgress.Instance;
            Assert.NotSame(player, loaded);
            Assert.Equal(saved, Manager.Serialize(loaded));
            Assert.Equal(700, loaded.Gold);
            Assert.Equal(3, loaded.GetInstanceStarsSum(1));
            Assert.Contains(loaded.AllHeroes, hero => hero.Settings == HeroSettings.GetInstance(5) && hero.Owner == loaded);
        }

        [Fact]
        public void TheNextAreaOpensWhenTheFirstAreasBattlesHoldItsStars()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
            EngineLoop.Reset();
            new GameObject("LoaderCaller").AddComponent<LoaderCaller>();
            new GameObject("AreaLoader").AddComponent<AreaLoader>();
            new GameObject("ManagerCaller").AddComponent<ManagerCaller>();
            var player = PlayerProgress.Instance;
            var first = AreaSystem.Instance.GetByIndex(0);
            var second = AreaSystem.Instance.GetByIndex(1);

            // The shipped first area (instance 1, three battles) asks for 6 stars.
            player.AddBattle(1, 0, 3);
            player.AddBattle(1, 1, 2);
            Assert.False(second.IsOpened(player));
            player.AddBattle(1, 2, 1);
            Assert.Equal(first.StarsCountToComplete, player.GetInstanceStarsSum(1));
            Assert.True(second.IsOpened(player));
        }
    }
}
