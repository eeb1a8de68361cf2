/*
 * Stand-in game server: the console program that starts the HTTP auth, the progress server and the
 * PvP session server on this machine. The client reaches them by its own host names
 * (auth.game.example, game-server.example, session.pvp.example), which the start script maps to
 * this machine in /etc/hosts. Options:
 *   --auth-port N       HTTP auth port; the client posts to port 80 (default 80)
 *   --progress-port N   progress server port, sent in AuthResponse (default 18011)
 *   --pvp-port N        PvP session server port, sent in StartFight (default 18012)
 *   --configs DIR       configs to hand out (base/, instances/, areas/, events/, localization/);
 *                       default: the game's Resources folder when found
 *   --server-version V  clients below V get NewVersionAvailable (default: none)
 *   --turn-seconds N    length of a PvP turn (default: GameTimerSettings' duration in the configs)
 *   --seed N            field seed of every PvP session, for games that replay alike (default: random)
 */
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var authPort = 80;
            var progressPort = 18011;
            var pvpPort = 18012;
            string configs = null;

            for(var i = 0; i + 1 < args.Length; i += 2)
            {
                switch(args[i])
                {
                    case "--auth-port": authPort = int.Parse(args[i + 1]); break;
                    case "--progress-port": progressPort = int.Parse(args[i + 1]); break;
                    case "--pvp-port": pvpPort = int.Parse(args[i + 1]); break;
                    case "--configs": configs = args[i + 1]; break;
                    case "--server-version": State.ServerVersion = args[i + 1]; break;
                    case "--turn-seconds": State.TurnSeconds = int.Parse(args[i + 1]); break;
                    case "--seed": State.Seed = int.Parse(args[i + 1]); break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }

            State.Configs = State.LoadConfigs(configs ?? FindResources());
            Log.Write("server", State.Configs == null ? "no configs to hand out" : "configs " + State.Configs.AllConfigsSha1);
            // The game's own settings from the same texts, for the PvP sessions' field and rewards.
            Game.Settings.Loader.ReadDB(State.Configs == null ? new string[0] : State.Configs.BaseConfigs);

            var pvp = new PvPServer();
            pvp.Start(pvpPort);
            State.PvPPort = pvp.Port;

            var progress = new ProgressServer(pvp);
            progress.Start(progressPort);
            State.ProgressPort = progress.Port;

            new AuthServer().Start(authPort);

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary> 004_Game/Resources above the program's or the working folder. </summary>
        private static string FindResources()
        {
            foreach(var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for(var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "004_Game", "Resources");
                    if(Directory.Exists(candidate))
                        return candidate;
                }
            return null;
        }
    }
}
