using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Game.Battle;
using Game.Battle.Visual;
using Game.Settings;
using GameEvent;
using HAPClient;
using HAPClient.Progress;
using HAPClient.PvP;
using Local;
using Match3.Game;
using Match3.Game.Interfaces;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Network
{
    /// <summary>
    /// Duels and event battles against the stand-in server: the calls the duel screen (LoadingPvP) and the event window
    /// (EventInfoBlock) make, the client's handlers, and the battle on the session server (GameOnlinePvP,
    /// GameOnlineEvent). The screens' prefabs are engine assets, so a small screen stands in for them: it takes
    /// the server's answers through the same interfaces and starts the battle as they do.
    /// </summary>
    [Collection("Engine")]
    public class DuelTests : IClassFixture<GameServerProcess>, IDisposable
    {
        private const int EVENT_ID = 1;
        private GameServerProcess server;
        private readonly Screen screen = new Screen();
        private BattleController controller;
        private readonly List<string> log = new List<string>();
        private readonly Application.LogCallback record;

        public DuelTests(GameServerProcess server)
        {
            this.server = server;
            record = (message, stack, type) => { lock (log) log.Add(type + ": " + message + (type == LogType.Exception ? "\n" + stack : "")); };
            Application.logMessageReceivedThreaded += record;
        }

        /// <summary>
        /// The duel screen: what ILoadingPvP receives, and the battle started as LoadingPvP starts it. The handlers ask
        /// ILoadingPvP before the event window's IEventStarter, so it takes the event battle's StartFight too.
        /// </summary>
        private sealed class Screen : ILoadingPvP
        {
            public readonly List<string> Calls = new List<string>();
            public PvPEnemyInfoWrapper Enemy;
            public long EventHealth = -1;
            public Action<PlayerProgress, int, bool> OnCreateBattle;

            public void StartSearch(int enemyTimeout) { Calls.Add("StartSearch"); }
            public void EnemyFound(PvPEnemyInfoWrapper enemyInfo) { Calls.Add("EnemyFound"); Enemy = enemyInfo; }
            public void EnemyNotFound() { Calls.Add("EnemyNotFound"); }
            public void EnemyRefused() { Calls.Add("EnemyRefused"); }
            public void PlayerRefused() { Calls.Add("PlayerRefused"); }
            public void NotEnoughLifes() { Calls.Add("NotEnoughLifes"); }
            public void ExitConfirmation(bool isConfirmed) { Calls.Add("ExitConfirmation"); }
            public void CanNotSkipEnemy(bool isNoEnoughGold) { Calls.Add("CanNotSkipEnemy"); }
            public void CreateBattle(PlayerProgress enemyProgress, int fieldSeed, bool allowOnlyMatch3)
            {
                Calls.Add("CreateBattle");
                try { OnCreateBattle(enemyProgress, fieldSeed, allowOnlyMatch3); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); throw; }
            }
            public void CreateBattle(global::Protocol.PvP.GameState gameState, global::Protocol.PvP.TurnState turnState) { Calls.Add("Recreate"); }
            public void InternalError() { Calls.Add("InternalError"); }
            public void StartFight(PlayerProgress enemyProgress, long eventProgress) { Calls.Add("StartFight"); EventHealth = eventProgress; }
            public void ReceivedConnectionStatus() { Calls.Add("ConnectionStatus"); }
        }

        [Fact]
        public void DuelPlayedWithTheBotLogicsMovesIsWonAndRewarded()
        {
            var game = StartDuel();
            var profile = PlayerProgress.Instance;
            int glory = profile.Glory, gold = profile.Gold, pvp = profile.PvpCount;

            PlayToTheEnd(game);

            Assert.True(game.IsGameEndReceived);
            Assert.Equal(Session.GameStatus.PlayerWin, game.Status);
            Assert.Equal(glory + (int)PlayerSettings.Instance.PvpWinGlory, profile.Glory);
            Assert.Equal(gold + PlayerSettings.Instance.PvpWinSoftMoney, profile.Gold);
            Assert.Equal(pvp + 1, profile.PvpCount);
        }

        [Fact]
        public void DuelWithoutMovesIsLostAtTheThirdTimeOut()
        {
            var game = StartDuel();
            var profile = PlayerProgress.Instance;
            int glory = profile.Glory, gold = profile.Gold;

            RunUntil(() => !controller.IsInBattle, 120);

            Assert.True(game.IsGameEndReceived);
            Assert.Equal(Session.GameStatus.EnemyWin, game.Status);
            Assert.Equal(glory, profile.Glory);
            Assert.Equal(gold, profile.Gold);
        }

        [Fact]
        public void SurrenderLosesTheDuel()
        {
            var game = StartDuel();
            RunUntil(() => Tests.Battle.BattleTests.MyTurn(game));

            controller.GiveUpCurrentGame();
            RunUntil(() => !controller.IsInBattle);

            Assert.True(game.IsGameEndReceived);
            Assert.Equal(Session.GameStatus.EnemyWin, game.Status);
        }

        /// <summary> The server pushes each duel's move of the winstreak; the client neither asks for it nor reconnects. </summary>
        [Fact]
        public void DuelsWonRaiseTheWinstreakAndASurrenderResetsIt()
        {
            var game = StartDuel();
            var asked = Regex.Matches(server.Output, "progress#\\d+\\] <- (Auth|WinstreakQuery)").Count;
            var coefs = PlayerSettings.Instance.WinstrickDamage.Multiplier.Coefs;
            foreach (var step in new[] { 1, 2 })
            {
                PlayToTheEnd(game);
                RunUntil(() => PlayerProgress.Instance.WinstreakStep == step);
                Assert.Equal(Convert.ToInt32(coefs[step]), PlayerProgress.Instance.WinstreakDamage);
                game = StartDuel(false);
            }

            RunUntil(() => Tests.Battle.BattleTests.MyTurn(game));
            controller.GiveUpCurrentGame();
            RunUntil(() => PlayerProgress.Instance.WinstreakStep == 0);
            Assert.Equal(0, PlayerProgress.Instance.WinstreakDamage);
            Assert.Equal(asked, Regex.Matches(server.Output, "progress#\\d+\\] <- (Auth|WinstreakQuery)").Count);
        }

        [Fact]
        public void PlayerWithoutLivesIsKickedFromTheArena()
        {
            Connect();
            PlayerProgress.Instance.Lifes = 0;
            PlayerProgress.Instance.Save();

            ClientProgress.Instance.EnterInDuelArena();
            RunUntil(() => screen.Calls.Count > 0);

            Assert.Equal(new[] { "NotEnoughLifes" }, screen.Calls);
        }

        /// <summary>
        /// An event battle on a server whose event boss has the health of one move: the event's progress, the battle
        /// (GameOnlineEvent) that takes the rest of its health, the progress and rating that follow, and the reward the
        /// server pushes for the finished event until the client reports it received.
        /// </summary>
        [Fact]
        public void EventBattleFinishesTheEventWithItsRatingAndReward()
        {
            // The player is away from the hub (in the battle below), past any state switch an earlier test left unfinished.
            typeof(StateManager).GetProperty("CurrentState").SetValue(null, StateManager.State.Battle);
            typeof(StateManager).GetField("switching", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            using (server = new GameServerProcess(GameServerProcess.FreePort(), "--configs", ConfigsWithEventHealth(3)))
            {
                Connect();
                var events = EventsController.Instance;
                var progress = new List<EventActualInfo>();
                var ended = new List<int>();
                events.EventActualInfoUpdated += progress.Add;
                events.RemoveGameEvent += ended.Add;
                EventActualInfo start = null;
                RunUntil(() => (start = events.GetEventActualInfo(EVENT_ID)) != null);
                Assert.Equal(new[] { 3L, 0L, 1L }, new[] { start.Health, start.Scores, start.EventAttempts });

                // EventInfoBlock's StartEventBattle: the boss arena; the screen starts the event battle at its StartFight.
                var game = StartBattle(BattleController.Mode.Event, () => ClientProgress.Instance.EnterInBigBossArena(EVENT_ID));
                Assert.IsType<GameOnlineEvent>(game);
                Assert.Equal(3, screen.EventHealth);
                PlayToTheEnd(game);
                Assert.Equal(Session.GameStatus.PlayerWin, game.Status);
                // The boss's death finished the event: its reward came at once, and the event left the hub.
                RunUntil(() => ended.Contains(EVENT_ID));

                progress.Clear();
                ClientProgress.Instance.RequestProgressForEvent(EVENT_ID);
                RunUntil(() => progress.Count > 0 && ended.Count > 1);
                Assert.False(progress[0].IsActual);
                Assert.Equal(new[] { 0L, 3L, 1L }, new[] { progress[0].Health, progress[0].Scores, progress[0].Place });

                PlayerRatingInfo[] rating = null;
                events.RatingsUpdated += players => rating = players;
                Assert.Null(events.GetEventRating(EVENT_ID));
                RunUntil(() => rating != null);
                Assert.Equal(new[] { 1L, 3L }, new[] { rating.Single().Place, rating.Single().Result });

                // Back in the hub (StateManager's switch to a stand-in hub prefab), EventsController takes the reward
                // into the profile, marks it received and tells the server, which stops sending it.
                var profile = PlayerProgress.Instance;
                var reward = EventSettings.AllInstances.Single(e => e.EventId == EVENT_ID).Groups[0].Rewards[0];
                var before = new[] { profile.Gold, profile.Glory, profile.Diamond };
                Assert.False(profile.IsRewardForEventReceived(EVENT_ID));
                var states = (Dictionary<StateManager.State, GameObject>)typeof(StateManager).GetField("statesCache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                states[StateManager.State.Hub] = new GameObject("hub", typeof(StateHubTest));
                StateManager.SetState(StateManager.State.Hub);
                RunUntil(() => StateManager.CurrentState == StateManager.State.Hub);
                // The switch cleared WindowPrefabs' cache; the reminder window comes as Unity would load it (its art,
                // which ShowWinWindow fills, is not shipped: it stops there, after the reward is taken).
                Tests.Progress.ProgressTests.HandOverWindow<EventNotificationScreen>("loaderEventNotificationWindow");
                RunUntil(() => server.Output.Contains("<- EventRewardReceived"));
                profile = PlayerProgress.Instance; // configs new to the client reload the saved profile (Preloader.ReloadConfigs)
                Assert.True(profile.IsRewardForEventReceived(EVENT_ID));
                Assert.Equal(new[] { before[0] + reward.Gold, before[1] + reward.Glory, before[2] + reward.Diamond }, new[] { profile.Gold, profile.Glory, profile.Diamond });
                var rewards = Regex.Matches(server.Output, "-> EventReward ").Count;
                progress.Clear();
                ClientProgress.Instance.RequestProgressForEvent(EVENT_ID);
                RunUntil(() => progress.Count > 0);
                Assert.Equal(rewards, Regex.Matches(server.Output, "-> EventReward ").Count);
            }
        }

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= record;
            if (controller != null && controller.IsInBattle)
                controller.BattleEnd();
            Interface.Unregister<ILoadingPvP>();
        }

        /// <summary>
        /// A player who has finished the tutorial, with the settings, profile, services and battle parts the game sets
        /// up (as BattleTests has them), connected to the progress server with the auth answer the server gives.
        /// </summary>
        private void Connect()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
            EngineLoop.Reset();
            Match3.Game.Utils.Coroutiner.Global.AbortAll();
            typeof(EventsController).GetField("instancesCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            Interface.Register<IPlayerPrefs>(new GameInterface.PlayerPrefsWrapper());
            Interface.Register<IDebug>(new GameInterface.DebugWrapper());
            Interface.Register<ITime>(new GameInterface.TimeWrapper());
            new GameObject("LoaderCaller").AddComponent<LoaderCaller>();
            new GameObject("ManagerCaller").AddComponent<ManagerCaller>();
            new GameObject("AreaLoader").AddComponent<AreaLoader>();
            new GameObject("TreasuryController").AddComponent<TreasuryController>();
            PlayerProgress.Instance.Tutorial.SetComplete();
            PlayerProgress.Instance.Save();
            Interface.Register<ILoadingPvP>(screen);

            ClientAuth.AuthData = server.Authorize(null);
            var client = ClientProgress.Instance;
            typeof(ClientBase).GetProperty("Host").SetValue(client, "game-server.example");
            typeof(ClientBase).GetProperty("Port").SetValue(client, ClientAuth.AuthData.Port);
            client.Ping();
            RunUntil(() => client.State == ClientBase.StateType.Connected);
            RunUntil(() => !client.WaitForActivity);
        }

        /// <summary> From the arena request to the first turn, by the calls LoadingPvP makes and takes. </summary>
        private GameOnlinePvP StartDuel(bool connect = true)
        {
            if (connect)
                Connect();
            else
            {
                // The duel screen's OnActivate leaves the last session.
                ClientPvP.Instance.Disconnect(sayGoodbye: true);
                RunUntil(() => ClientPvP.Instance.State == ClientBase.StateType.Notconnected);
            }
            screen.Calls.Clear();
            screen.Enemy = null;
            var game = StartBattle(BattleController.Mode.PvP, () =>
            {
                ClientProgress.Instance.EnterInDuelArena();
                RunUntil(() => screen.Enemy != null);
                ClientProgress.Instance.StartFight();
            });
            Assert.Equal(new[] { "StartSearch", "EnemyFound", "StartFight", "CreateBattle", "ConnectionStatus" }, screen.Calls);
            Assert.True(screen.Enemy.IsBot);
            return game;
        }

        /// <summary>
        /// The battle prefab's parts and the battle state, then the arena request; at the server's StartFight the state
        /// goes to the battle, whose BattleStarter starts the online game in the mode, which the session's start builds.
        /// </summary>
        private GameOnlinePvP StartBattle(BattleController.Mode mode, Action enterTheArena)
        {
            HeroesSquadUI.CreateBuffers();
            RunesPool.LoadAllPrefabs();
            controller = BlankBattlePrefab.Build();
            var state = new GameObject("StateBattle");
            state.SetActive(false);
            var battleState = state.AddComponent<StateBattle>();
            BattleVisualTests.Set(battleState, "battleCanvas", GameObject.Find("BattleCanvas"));
            BattleVisualTests.Set(battleState, "heroesIconsManagerPrefab", HeroesIconsManager.Instance);
            state.SetActive(true);

            GameOnlinePvP game = null;
            var eventInfo = mode == BattleController.Mode.Event ? EventSettings.AllInstances.Single(e => e.EventId == EVENT_ID) : null;
            screen.OnCreateBattle = (enemy, seed, allowOnlyMatch3) =>
            {
                if (eventInfo != null)
                {
                    // What the event window's StartLoading keeps for the battle.
                    EventsController.Instance.LastStartedEventInfo = eventInfo;
                    EventsController.Instance.EnemyHealth = screen.EventHealth;
                    EventsController.Instance.EnemyProgress = enemy;
                }
                typeof(StateManager).GetField("currentStateGO", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, battleState);
                Assert.True(controller.BattleStart(mode, eventInfo));
                game = Assert.IsAssignableFrom<GameOnlinePvP>(Session.Instance);
                game.CreateEnemy(enemy);
                Interface.Get<IBattleController>().ApproveOnlineBattleStartRequest();
                game.OnStartPvP(seed, allowOnlyMatch3);
                ClientPvP.Instance.GameScreenLoaded();
            };

            enterTheArena();
            RunUntil(() => game != null && game.WhoseTurn != Session.PlayerType.None);
            return game;
        }

        /// <summary>
        /// The player makes, once a turn, the move the game's bot logic finds (online the field shows no hint), until
        /// the battle ends. The bot logic's search draws on the field's random numbers, which are put back so the field
        /// stays the one the server holds; and since the server's stand-in counts runes and plays no abilities, none
        /// fire here.
        /// </summary>
        private void PlayToTheEnd(Session game)
        {
            game.AllowActivateAbilities = false;
            var toMove = game.WhoseTurn == Session.PlayerType.Local;
            game.OnTurnStart += player => toMove = player == Session.PlayerType.Local;
            RunUntil(() =>
            {
                if (toMove && controller.IsInBattle && Tests.Battle.BattleTests.MyTurn(game))
                {
                    toMove = false;
                    var info = new BotLogic.BotInfo { player = game.Player, squad = game.Player.Squad };
                    var seed = game.Field.Random.Seed;
                    for (var search = BotLogic.SimpleLogic(info, true, false); search.MoveNext();) { }
                    game.Field.Random.Seed = seed;
                    game.Player.TapOnCell(info.ComputedMove.From);
                    game.Player.TapOnCell(info.ComputedMove.To);
                }
                return !controller.IsInBattle;
            }, 120);
        }

        /// <summary> The shipped configs in a folder of their own, with the event's boss at the given health. </summary>
        private static string ConfigsWithEventHealth(long health)
        {
            var resources = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(resources.FullName, "004_Game", "Resources")))
                resources = resources.Parent;
            var from = Path.Combine(resources.FullName, "004_Game", "Resources");
            var to = Path.Combine(Path.GetTempPath(), "game-configs-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")))
            {
                var copy = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            var events = Path.Combine(to, "base", "events.json");
            File.WriteAllText(events, Regex.Replace(File.ReadAllText(events), "\"eventStartingHealth\": \\d+", "\"eventStartingHealth\": " + health));
            return to;
        }

        /// <summary> Unity's frames at their own pace, each followed by the battle's coroutines as Preloader pumps them. </summary>
        private void RunUntil(Func<bool> done, int seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            var frame = TimeSpan.FromSeconds(UnityEngine.Time.captureDeltaTime);
            for (var next = frame; !done() && clock.Elapsed.TotalSeconds < seconds; next += frame)
            {
                EngineLoop.Frame();
                Match3.Game.Utils.Coroutiner.Update();
                Match3.Game.Utils.Coroutiner.EndOfFrame();
                if (next > clock.Elapsed)
                    Thread.Sleep(next - clock.Elapsed);
            }
            string client;
            lock (log)
                client = string.Join("\n", log.TakeLast(60));
            Assert.True(done(), "timed out; client log:\n" + client + "\nserver log:\n" + server.Output);
        }
    }
}
