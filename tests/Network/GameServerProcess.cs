using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests.Network
{
    /// <summary>
    /// The stand-in game server (stubs/GameServer) in its own process on free loopback ports, with short PvP turns
    /// on one field seed.
    /// The client reaches it by its own host names, which .ci/run points at this machine in /etc/hosts.
    /// </summary>
    public sealed class GameServerProcess : IDisposable
    {
        public const int TURN_SECONDS = 3;
        /// <summary> Every PvP session's field seed, so that a duel played alike ends alike. </summary>
        public const int FIELD_SEED = 1;

        private readonly Process process;
        private readonly List<string> output = new List<string>();

        public GameServerProcess() : this(FreePort())
        {
        }

        /// <summary> The server with its auth on the given port (the client itself posts to port 80) and further options. </summary>
        internal GameServerProcess(int authPort, params string[] options)
        {
            AuthPort = authPort;
            ProgressPort = FreePort();
            PvPPort = FreePort();
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(Dll())
            };
            foreach (var arg in new[] { Dll(), "--auth-port", AuthPort.ToString(), "--progress-port", ProgressPort.ToString(),
                "--pvp-port", PvPPort.ToString(), "--turn-seconds", TURN_SECONDS.ToString(), "--seed", FIELD_SEED.ToString() }.Concat(options))
                info.ArgumentList.Add(arg);
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { lock (output) output.Add(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.Add(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (var wait = Stopwatch.StartNew(); !Output.Contains("[auth] listening"); Thread.Sleep(50))
                Assert.True(wait.Elapsed.TotalSeconds < 30 && !process.HasExited, "the server did not start:\n" + Output);
        }

        public int ProcessId
        {
            get { return process.Id; }
        }

        public int AuthPort { get; private set; }
        public int ProgressPort { get; private set; }
        public int PvPPort { get; private set; }

        public string Output
        {
            get { lock (output) return string.Join("\n", output); }
        }

        /// <summary> The auth form ClientAuth posts, answered by the server's framed packet. </summary>
        public global::Protocol.AuthResponse Authorize(string playerId)
        {
            var form = new Dictionary<string, string> { { "Platform", "256" }, { "Version", HAPClient.HAPConfig.ClientVersion } };
            if (playerId != null)
                form.Add("PlayerId", playerId);
            using (var http = new HttpClient())
            {
                var bytes = http.PostAsync("http://127.0.0.1:" + AuthPort + "/auth.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsByteArrayAsync().Result;
                var packet = new global::Protocol.Packet(bytes.Skip(5).ToArray());
                return packet.Messages.OfType<global::Protocol.AuthResponse>().Single();
            }
        }

        public void Dispose()
        {
            try
            {
                process.Kill();
                process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
                // already gone
            }
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary> The built server beside the tests' build: stubs/GameServer/bin/&lt;configuration&gt;/&lt;framework&gt;/GameServer.dll. </summary>
        private static string Dll()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var bin = Path.Combine(dir.FullName, "stubs", "GameServer", "bin");
                if (Directory.Exists(bin))
                    return Directory.GetFiles(bin, "GameServer.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).First();
            }
            throw new FileNotFoundException("stubs/GameServer is not built");
        }
    }
}
