using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Game.Settings;
using HAPClient;
using HAPClient.Progress;
using UnityEngine;
using Xunit;

namespace Tests.Network
{
    /// <summary>
    /// The server link from the program's start (the scene's objects as the start program creates them) against
    /// the stand-in server started by the test. The client posts its auth form to its own address, port 80
    /// (HAPConfig.AUTH_ADDRESS), so the server's auth listens there; the progress server's port comes in the auth answer.
    /// </summary>
    [Collection("Engine")]
    public class ServerLinkTests : IDisposable
    {
        private readonly List<string> log = new List<string>();
        private readonly Application.LogCallback record;
        private readonly List<GameServerProcess> servers = new List<GameServerProcess>();

        public ServerLinkTests()
        {
            record = (message, stack, type) => { lock (log) log.Add(type + ": " + message); };
            Application.logMessageReceivedThreaded += record;
        }

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= record;
            EngineLoop.Reset();
            OldClientBlocker.ServerVersion = string.Empty;
            foreach (var server in servers)
                server.Dispose();
        }

        [Fact]
        public void AFreshClientIsAuthorisedAndSynchronisedAndASecondStartReusesItsId()
        {
            // The server hands out the shipped configs with one setting changed.
            var configs = CopyOfShippedConfigs();
            File.WriteAllText(Path.Combine(configs, "base", "settings.json"),
                File.ReadAllText(Path.Combine(configs, "base", "settings.json")).Replace("\"pvpWinSoftMoney\": 20", "\"pvpWinSoftMoney\": 77"));
            var server = StartServer("--configs", configs);
            var data = NewDataPath();

            var client = Start(data);
            RunUntil(server, () => client.State == ClientBase.StateType.Connected && PlayerId() != string.Empty);
            var id = PlayerId();
            Assert.Contains("[auth] POST /auth.php Platform=256&Version=" + HAPConfig.ClientVersion, server.Output);
            Assert.Contains("-> NewPlayerId {\"PlayerId\":\"" + id + "\"", server.Output);
            // The server's configs reached Configs (the game applies them in the hub or at the next start); the server's clock was taken.
            Assert.Contains("[server] configs " + Configs.AllConfigsHash, server.Output);
            Assert.InRange(GameCore.ServerTimeMillisFrom1970 - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -60000, 60000);

            // A ping needing an answer is answered.
            bool? answered = null;
            client.CheckServerConnection(result => answered = result);
            RunUntil(server, () => answered.HasValue);
            Assert.True(answered);

            // The next start: the stored id goes in the auth form and no new one is given; the settings are the server's.
            client = Start(data);
            RunUntil(server, () => client.State == ClientBase.StateType.Connected && !client.WaitForActivity);
            Assert.Equal(id, PlayerId());
            Assert.Contains("[auth] POST /auth.php PlayerId=" + id + "&", server.Output);
            Assert.Single(Logged("Handle message NewPlayerId"));
            Assert.Equal(77, PlayerSettings.Instance.PvpWinSoftMoney);
        }

        [Fact]
        public void ARequestWithoutReplyTimesOutAndTheClientReconnects()
        {
            var server = StartServer();
            var client = Start(NewDataPath());
            RunUntil(server, () => client.State == ClientBase.StateType.Connected && !client.WaitForActivity);

            // The server stops answering: the ping's reply never comes.
            Signal(server, "STOP");
            bool? answered = null;
            client.CheckServerConnection(result => answered = result);
            try
            {
                RunUntil(server, () => answered.HasValue, 20);
            }
            finally
            {
                Signal(server, "CONT");
            }
            Assert.False(answered);
            Assert.Contains(log, line => line.Contains("Send timeout!"));

            // Once the server answers again, the client authorises anew and reconnects.
            RunUntil(server, () => client.State == ClientBase.StateType.Connected && Logged("ClientAuth -> Handle AuthResponse").Count() == 2);
        }

        [Fact]
        public void TheClientReconnectsAfterTheServerDropsTheLink()
        {
            var first = StartServer();
            var client = Start(NewDataPath());
            RunUntil(first, () => client.State == ClientBase.StateType.Connected && !client.WaitForActivity);

            first.Dispose();
            RunUntil(first, () => client.State != ClientBase.StateType.Connected);
            var second = StartServer();
            RunUntil(second, () => client.State == ClientBase.StateType.Connected);
        }

        [Fact]
        public void AnOldClientIsToldOfTheNewVersionAndDoesNotConnect()
        {
            var server = StartServer("--server-version", "99.0.0");
            var client = Start(NewDataPath());

            // The auth answer is NewVersionAvailable; the client keeps trying to authorise but never connects.
            RunUntil(server, () => Logged("ClientAuth -> Handle NewVersionAvailable").Count() == 2);
            Assert.Equal("99.0.0", OldClientBlocker.ServerVersion);
            Assert.False(OldClientBlocker.IsActualVersion);
            Assert.NotEqual(ClientBase.StateType.Connected, client.State);
            Assert.DoesNotContain("[progress#", server.Output);
        }

        /// <summary>
        /// The program's start with the given persistent data: the preload objects and GameCore, which creates Preloader,
        /// which pings the progress client. The statics a new process starts without are cleared.
        /// </summary>
        private static ClientProgress Start(string dataPath)
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
            EngineLoop.Reset();
            typeof(Configs).GetField("container", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(ClientBase).Assembly.GetType("HAPClient.HandlerConfigs").GetField("lastReceivedConfigsHash", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
            foreach (var type in typeof(GameCore).Assembly.GetTypes())
                for (var t = type.BaseType; t != null; t = t.BaseType)
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(AbstractSingletonBehaviour<,>))
                        t.GetField("instancesCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            typeof(GameEvent.EventsController).GetField("instancesCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            GameCore.ServerTimeMillisFrom1970 = 0;

            new GameObject("LoaderCaller").AddComponent<LoaderCaller>();
            new GameObject("ManagerCaller").AddComponent<Local.ManagerCaller>();
            new GameObject("AreaLoader").AddComponent<AreaLoader>();
            new GameObject("GameCore").AddComponent<GameCore>();
            // One of the core prefabs, which are engine assets not written here.
            new GameObject("TreasuryController").AddComponent<TreasuryController>();
            return ClientProgress.Instance;
        }

        /// <summary> The player id the client keeps (ClientCredentialsStorage, restored from PlayerPrefs at each start). </summary>
        private static string PlayerId()
        {
            return (string)typeof(ClientBase).Assembly.GetType("HAPClient.ClientCredentialsStorage").GetProperty("PlayerId").GetValue(null);
        }

        private GameServerProcess StartServer(params string[] options)
        {
            var server = new GameServerProcess(80, options);
            servers.Add(server);
            return server;
        }

        private static void Signal(GameServerProcess server, string signal)
        {
            Process.Start("kill", "-" + signal + " " + server.ProcessId).WaitForExit();
        }

        private List<string> Logged(string text)
        {
            lock (log)
                return log.Where(line => line.Contains(text)).ToList();
        }

        private static string NewDataPath()
        {
            return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        }

        private static string CopyOfShippedConfigs()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "004_Game", "Resources")))
                dir = dir.Parent;
            var shipped = Path.Combine(dir.FullName, "004_Game", "Resources");
            var copy = NewDataPath();
            foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(copy, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return copy;
        }

        /// <summary> Unity's frames with short sleeps, until the condition holds or the deadline passes. </summary>
        private void RunUntil(GameServerProcess server, Func<bool> done, int seconds = 20)
        {
            for (var clock = Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < seconds; Thread.Sleep(5))
                EngineLoop.Frame();
            string client;
            lock (log)
                client = string.Join("\n", log.TakeLast(60));
            Assert.True(done(), "timed out; client log:\n" + client + "\nserver log:\n" + server.Output);
        }
    }
}
