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
    }
}
