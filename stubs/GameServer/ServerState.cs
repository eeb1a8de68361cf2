/*
 * Stand-in game server: its small state, shared by the auth, progress and PvP servers under one
 * lock. Players are kept in memory by id; an auth session ties a token to a player, or to no
 * player yet for a new profile, which gets its id when it first synchronizes its progress. The
 * configs are the game's own texts read from a folder, with the same all-configs SHA-1 the client
 * computes, so a client holding them is not sent them again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Protocol;
using Protocol.Common;
using Protocol.Progress;

namespace GameServer
{
    public sealed class AuthSession
    {
        public string Token;
        public string PlayerId;
        public string PlatformPlayerId;
    }

    public sealed class Player
    {
        public string Id;
        public string PlatformPlayerId;
        public string ProgressJson;

        public int WinstreakStep;
        public long WinstreakEndDate;

        /// <summary> Unlocked treasury slots; a null entry is an empty slot. </summary>
        public Treasury.Chest[] Chests = new Treasury.Chest[2];
        public Treasury.Chest ExtraChest;
        public long DailyBonusTime;

        public readonly Dictionary<int, EventState> Events = new Dictionary<int, EventState>();
    }

    public sealed class EventState
    {
        public long Health = -1;
        public long Scores;
        public int AttemptsCount = 1;
        public long AttemptTimer;
        public bool IsFinished;
        public bool RewardReceived;
    }

    public static class State
    {
        public static readonly object Lock = new object();

        public static readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public static readonly Dictionary<string, AuthSession> Sessions = new Dictionary<string, AuthSession>();

        /// <summary> Version the server announces; a client below it gets NewVersionAvailable. Null: any client is current. </summary>
        public static string ServerVersion;
        public static string ReleaseNotes = string.Empty;

        /// <summary> The configs the server hands out; null when the configs folder holds none. </summary>
        public static ConfigsUpdate Configs;

        public static string ProgressHost = "game-server.example";
        public static string PvPHost = "session.pvp.example";
        public static int ProgressPort;
        /// <summary> Length of a PvP turn; 0: GameTimerSettings' duration in the configs. </summary>
        public static int TurnSeconds;
        /// <summary> Field seed of every PvP session; null: a random one each. </summary>
        public static int? Seed;
        public static int PvPPort;

        public static long Now
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        }

        public static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        public static Player GetPlayer(AuthSession session)
        {
            Player player;
            return session != null && !string.IsNullOrEmpty(session.PlayerId) && Players.TryGetValue(session.PlayerId, out player) ? player : null;
        }

        public static Player AddPlayer(string id, string platformPlayerId)
        {
            var player = new Player { Id = id, PlatformPlayerId = platformPlayerId };
            Players[id] = player;
            return player;
        }

        /// <summary>
        /// True when the client's version is below the server's, comparing the first three
        /// dot-separated numbers as OldClientBlocker does.
        /// </summary>
        public static bool IsOldClient(string clientVersion)
        {
            if(string.IsNullOrEmpty(ServerVersion) || string.IsNullOrEmpty(clientVersion))
                return false;

            var server = ServerVersion.Split('.');
            var client = clientVersion.Split('.');
            for(int i = 0, n = Math.Min(3, Math.Min(server.Length, client.Length)); i < n; i++)
            {
                int s, c;
                if(!int.TryParse(server[i], out s) || !int.TryParse(client[i], out c))
                    return false;
                if(c != s)
                    return c < s;
            }
            return false;
        }

        /// <summary>
        /// Reads the configs folder: base/, instances/, areas/, events/ (texts of each kind) and
        /// localization/ (one text per language, named by the file). Without instances/ the area
        /// texts serve both kinds, as AreaLoader hands one list to both systems.
        /// </summary>
        public static ConfigsUpdate LoadConfigs(string dir)
        {
            if(string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                return null;

            var baseConfigs = ReadTexts(Path.Combine(dir, "base"));
            var areaConfigs = ReadTexts(Path.Combine(dir, "areas"));
            var instancesConfigs = Directory.Exists(Path.Combine(dir, "instances")) ? ReadTexts(Path.Combine(dir, "instances")) : areaConfigs;
            var eventsConfigs = ReadTexts(Path.Combine(dir, "events"));
            var localizations = new List<ConfigsUpdate.Localization>();
            var localizationDir = Path.Combine(dir, "localization");
            if(Directory.Exists(localizationDir))
                foreach(var file in Directory.GetFiles(localizationDir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
                    localizations.Add(new ConfigsUpdate.Localization(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file, Encoding.UTF8)));

            if(baseConfigs.Length == 0 && areaConfigs.Length == 0 && eventsConfigs.Length == 0 && localizations.Count == 0)
                return null;

            return new ConfigsUpdate(AllConfigsSha1(baseConfigs, instancesConfigs, areaConfigs, localizations, eventsConfigs),
                baseConfigs, instancesConfigs, areaConfigs, eventsConfigs, localizations.ToArray());
        }

        /// <summary> The hash Configs' container computes from a ConfigsUpdate. </summary>
        private static string AllConfigsSha1(string[] baseConfigs, string[] instances, string[] area, List<ConfigsUpdate.Localization> localizations, string[] events)
        {
            var hashes = new List<string>();
            hashes.AddRange(baseConfigs);
            hashes.AddRange(instances);
            hashes.AddRange(area);
            hashes.AddRange(localizations.Select(l => l.Content));
            hashes.AddRange(events);

            for(var i = 0; i < hashes.Count; i++)
                hashes[i] = Sha1Hex(hashes[i]);
            hashes.Sort();

            return Sha1Hex(string.Concat(hashes));
        }

        private static string Sha1Hex(string text)
        {
            return Convert.ToHexString(SHA1.HashData(new UTF8Encoding(false).GetBytes(text))).ToLowerInvariant();
        }

        private static string[] ReadTexts(string dir)
        {
            if(!Directory.Exists(dir))
                return new string[0];

            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => File.ReadAllText(f, Encoding.UTF8)).ToArray();
        }

        /// <summary>
        /// Builds a message whose properties have private setters only (AuthResponse, Treasury's
        /// DailyBonusTime...), the way the client's Json.NET fills it.
        /// </summary>
        public static T Make<T>(object properties)
        {
            return JObject.FromObject(properties).ToObject<T>();
        }
    }
}
