using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Localization;
using Match3.Game;
using Match3.Game.Interfaces;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// The app's start, states, windows, localization and tutorial, through the project's classes on
    /// the Unity stand-in's frame loop.
    /// </summary>
    [Collection("Engine")]
    public class AppTests
    {
        private static void FreshStart()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            EngineLoop.Reset();
        }

        [Fact]
        public void GameCoreBootsPreloaderWithItsServicesAndTheIntegrityCheckInForce()
        {
            FreshStart();
            var logs = new List<string>();
            Application.LogCallback record = (message, stack, type) => { lock (logs) logs.Add(message); };
            Application.logMessageReceivedThreaded += record;
            try
            {
                // What the "preload" prefabs hold (engine assets Resources can't give here): settings, profile, areas.
                new GameObject("LoaderCaller").AddComponent<Game.Settings.LoaderCaller>();
                new GameObject("ManagerCaller").AddComponent<Local.ManagerCaller>();
                new GameObject("AreaLoader").AddComponent<AreaLoader>();
                new GameObject("GameCore").AddComponent<GameCore>();
                EngineLoop.Run(3);
            }
            finally
            {
                Application.logMessageReceivedThreaded -= record;
            }

            // Off Android the signature can't be read: the check throws, the start logs it and goes on.
            Assert.Contains(logs, message => message.Contains("Error while check APK signature"));
            Assert.NotNull(Preloader.Instance);
            Assert.True(Preloader.CanStartApplication);

            Assert.IsType<GameInterface.PlayerPrefsWrapper>(Interface.Get<IPlayerPrefs>());
            Assert.IsType<GameInterface.DebugWrapper>(Interface.Get<IDebug>());
            Assert.Same(Interface.Get<IDebug>(), Interface.Get<IMoveLog>());
            Assert.IsType<HttpRequestFactory>(Interface.Get<IWWW>());
            Assert.IsType<GameInterface.TimeWrapper>(Interface.Get<ITime>());
            Assert.IsType<GameInterface.StoreWrapper>(Interface.Get<IStore>());

            // The shipped build has no developer menu: neither the console nor the cheats start.
            Assert.False(Constants.BUILD_CONFIG.UseDeveloperMenu);
            Assert.Null(UnityEngine.Object.FindObjectOfType<DebugConsole>());
            Assert.Empty(DebugConsole.customConsoles);
        }

        private sealed class TestState : StateAbstract
        {
            public int Activated;
            public override void OnActivate() { Activated++; }
            public override void OnDeactivate() { }
        }

        private sealed class Recorder : StateManager.ISubscriber
        {
            public readonly List<StateChangeData> Events = new List<StateChangeData>();
            void Elsarex.Framework.ISubscriber<StateChangeData, StateManager.State>.Event(StateChangeData data, StateManager.State state) { Events.Add(data); }
        }

        [Fact]
        public void StateManagerStartsInTheHubForAnOldClientAndTheBackKeyClosesOnlyTheTopWindow()
        {
            FreshStart();
            BaseWindow.AllWindows.Clear();
            BaseWindow.Current = null;
            // The server runs a newer version than this client: Awake picks the hub, where the blocker shows.
            OldClientBlocker.ServerVersion = "99.0.0";
            try
            {
                Assert.False(OldClientBlocker.IsActualVersion);

                // Scene 1's StateManager, its table deserialized before Awake as Unity does.
                var info = new StateInfo();
                typeof(StateInfo).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(info, StateManager.State.Hub);
                typeof(StateInfo).GetField("resourcesPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(info, "states/hub");
                var managerObject = new GameObject("StateManager");
                managerObject.SetActive(false);
                var manager = managerObject.AddComponent<StateManager>();
                typeof(StateManager).GetField("stateInfos", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, new[] { info });
                managerObject.SetActive(true);
                Assert.Equal(StateManager.State.Hub, StateManager.SwithingTo);

                // The hub prefab is an engine asset that Resources can't give here: the test hands one over.
                var hubPrefab = new GameObject("hub");
                hubPrefab.AddComponent<TestState>();
                var cache = (Dictionary<StateManager.State, GameObject>)typeof(StateManager)
                    .GetField("statesCache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                cache[StateManager.State.Hub] = hubPrefab;

                var recorder = new Recorder();
                StateManager.Subscribe(recorder, StateManager.State.All);
                EngineLoop.Run(5);
                StateManager.UnSubscribe(recorder, StateManager.State.All);

                Assert.Equal(StateManager.State.Hub, StateManager.CurrentState);
                Assert.False(StateManager.IsSwitching);
                var hub = Assert.IsType<TestState>(StateManager.Current);
                Assert.NotSame(hubPrefab, hub.gameObject);
                Assert.Equal(1, hub.Activated);
                Assert.Contains(recorder.Events, e => e.NewState == StateManager.State.Hub && e.OldState == StateManager.State.None && e.Event == StateManager.StateEvent.Start);
                Assert.Contains(recorder.Events, e => e.NewState == StateManager.State.Hub && e.Event == StateManager.StateEvent.StartCompleted);

                // Two windows open; the back key, pressed on the device once the portal tutorial was shown, closes the top one only.
                var first = new GameObject("first").AddComponent<AnimatedWindow>();
                var second = new GameObject("second").AddComponent<AnimatedWindow>();
                EngineLoop.Frame();
                Assert.Same(second, BaseWindow.TopWindow());
                Assert.Same(first, BaseWindow.Current);

                TutorialTriggers.Showed(TutorialTriggers.TutorialType.PortalInfo);
                Input.PressKey(KeyCode.Escape);
                EngineLoop.Frame();
                Input.ReleaseKey(KeyCode.Escape);
                EngineLoop.Frame();
                Assert.Single(BaseWindow.AllWindows);
                Assert.Same(first, BaseWindow.TopWindow());
                EngineLoop.Run(30);
                Assert.True(second == null);
                Assert.True(first != null);

                first.Clicked();
                Assert.Empty(BaseWindow.AllWindows);
                Assert.Null(BaseWindow.Current);
            }
            finally
            {
                OldClientBlocker.ServerVersion = string.Empty;
            }
        }

        [Fact]
        public void ALanguageSwitchChangesTheTextsAndIsKeptOverAReload()
        {
            FreshStart();
            var localizer = Localizer.Instance;
            localizer.Reload();
            localizer.SetLanguage("EN");
            Assert.Equal("OK", localizer.Localize("ok"));

            localizer.SetLanguage("ru");
            Assert.Equal("RU", localizer.GetLanguage());
            Assert.Equal("ОК", localizer.Localize("ok"));
            string text;
            Assert.True(localizer.LocalizeAndFormat("requires level", out text, 7));
            Assert.Equal("Нужен уровень 7", text);

            // An unknown key shows as itself; an unknown language leaves the choice as it was.
            Assert.False(localizer.LocalizeAndFormat("no such key", out text));
            Assert.Equal("no such key", text);
            localizer.SetLanguage("XX");
            localizer.Reload();
            Assert.Equal("RU", localizer.GetLanguage());

            var label = new GameObject("label").AddComponent<UnityEngine.UI.Text>();
            Localizer.LocalizeAndShow(label, "main menu");
            Assert.Equal("Главное меню", label.text);
        }

        [Fact]
        public void AnEventNotAvailableForTheLevelSumShowsTheRequiredAndThePlayersSum()
        {
            FreshStart();
            new GameObject("LoaderCaller").AddComponent<Game.Settings.LoaderCaller>();
            // An event whose settings name the texts of the level sum condition (unknown keys show as themselves).
            var eventInfo = Game.Settings.EventSettings.GetInstance(1);
            typeof(Game.Settings.EventSettings).GetField("requireLevelsSumLocKey", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(eventInfo, "levels sum needed");
            typeof(Game.Settings.EventSettings).GetField("realLevelsSumLocKey", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(eventInfo, "levels sum now");
            var assets = new GameObject("Assets").transform;
            assets.gameObject.SetActive(false);
            // The dialog stays under the inactive assets: unopened, it plays no sound, which would outlive this test's engine.
            var dialog = Tests.Battle.BlankBattlePrefab.Part<UI.DialogWindows.EventNotAvailableDialog>(assets, assets);

            dialog.SetUp(eventInfo, global::Protocol.Matchmaking.EventNotAvailable.ReasonType.MinLevelSum);
            var label = (UnityEngine.UI.Text)typeof(UI.DialogWindows.EventNotAvailableDialog).GetField("descrLabel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
            Assert.Equal("levels sum needed\n\nlevels sum now\n", label.text);
        }

        [Fact]
        public void AnEventWinShowsASlotForEachCurrencyOfItsRewards()
        {
            FreshStart();
            new GameObject("LoaderCaller").AddComponent<Game.Settings.LoaderCaller>();
            new GameObject("ManagerCaller").AddComponent<Local.ManagerCaller>();
            var assets = new GameObject("Assets").transform;
            assets.gameObject.SetActive(false);
            // Unopened under the inactive assets, as above: the screen's slots are built all the same.
            var screen = Tests.Battle.BlankBattlePrefab.Part<GameEvent.EventNotificationScreen>(assets, assets);

            // The boss event is won: gold with gems, and glory alone.
            var rewards = new[]
            {
                new Local.Reward(100, 0, 3, 50, null, null, null),
                new Local.Reward(0, 30, 3, 0, null, null, null),
            };
            screen.ShowWinWindow(Game.Settings.NotificationSettings.GetInstance(1), 1, 500, null, rewards);
            var root = (RectTransform)typeof(GameEvent.EventNotificationScreen).GetField("rewardSlotRoot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
            var slots = root.GetComponentsInChildren<RewardSlotShower>(true);
            Assert.Equal(3, slots.Length);
            Assert.NotNull(slots[0].GetComponentInChildren<SoftCurrencyRewardSlot>(true));
            Assert.NotNull(slots[1].GetComponentInChildren<HardCurrencyRewardSlot>(true));
            Assert.NotNull(slots[2].GetComponentInChildren<GameEvents.GloryRewardSlot>(true));
        }

        [Fact]
        public void TheTutorialAdvancesThroughItsStatesAndKeepsItsTriggers()
        {
            FreshStart();
            var tutorial = new Tutorial();
            var seen = new List<Tutorial.State> { tutorial.CurrentState };
            while (!tutorial.IsComplete)
            {
                tutorial.NextStep();
                seen.Add(tutorial.CurrentState);
            }
            tutorial.NextStep();
            Assert.Equal(new[] { Tutorial.State.FirstBattle, Tutorial.State.SecondBattle, Tutorial.State.FinalWords, Tutorial.State.Completed }, seen);
            Assert.Equal(Tutorial.State.Completed, tutorial.CurrentState);

            // The back key works only once the portal tutorial was shown.
            Assert.False(TutorialBase.IsTutorialPartiallyCompleted());
            TutorialTriggers.Showed(TutorialTriggers.TutorialType.PortalInfo);
            Assert.True(TutorialBase.IsTutorialPartiallyCompleted());
        }
    }
}
