/*
 * Stand-in game server: the HTTP auth the client posts its form to (ClientAuth: PlayerId if
 * stored, Platform, Version, PlatformPlayerId when signed in). The reply body is one framed packet,
 * [2][u32 big-endian length][Packet], holding AuthResponse with a fresh token and the progress
 * server's address, or NewVersionAvailable for a client below the server's version. A known
 * player id is recognised; a profile without an id gets the id of the player linked to its
 * PlatformPlayerId, or none yet: it gets one by NewPlayerId once it synchronizes its progress.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Protocol;

namespace GameServer
{
    public sealed class AuthServer
    {
        private const string NAME = "auth";

        private HttpListener listener;

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Log.Write(NAME, "listening on port " + port);

            new Thread(() =>
            {
                while(listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch(Exception)
                    {
                        return;
                    }

                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private static void Answer(HttpListenerContext context)
        {
            try
            {
                string body;
                using(var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();

                var form = HttpUtility.ParseQueryString(body);
                Log.Write(NAME, context.Request.HttpMethod + " " + context.Request.RawUrl + " " + body);

                var reply = Authorize(form);
                Log.Message(NAME, "->", reply);

                var bytes = new Packet(PacketFlags.Zipped | PacketFlags.Server, new[] { reply }, Log.Instance).ToByteArray();
                context.Response.ContentType = "application/octet-stream";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch(Exception e)
            {
                Log.Write(NAME, "request failed: " + e);
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                catch
                {
                    // ignored
                }
            }
        }

        private static Message Authorize(NameValueCollection form)
        {
            if(State.IsOldClient(form["Version"]))
                return new NewVersionAvailable(State.ServerVersion, State.ReleaseNotes);

            var playerId = form["PlayerId"];
            var platformPlayerId = form["PlatformPlayerId"];

            lock(State.Lock)
            {
                Player player = null;
                if(!string.IsNullOrEmpty(playerId))
                {
                    if(!State.Players.TryGetValue(playerId, out player))
                    {
                        // The stand-in keeps players in memory only: an id it doesn't know is taken
                        // as a player of an earlier run, not refused.
                        Log.Write(NAME, "unknown player id " + playerId + ", taken as known");
                        player = State.AddPlayer(playerId, platformPlayerId);
                    }
                }
                else if(!string.IsNullOrEmpty(platformPlayerId))
                {
                    foreach(var p in State.Players.Values)
                        if(p.PlatformPlayerId == platformPlayerId)
                            player = p;
                }

                if(player != null && !string.IsNullOrEmpty(platformPlayerId))
                    player.PlatformPlayerId = platformPlayerId;

                var session = new AuthSession
                {
                    Token = State.NewId(),
                    PlayerId = player != null ? player.Id : string.Empty,
                    PlatformPlayerId = platformPlayerId
                };
                State.Sessions[session.Token] = session;

                return State.Make<AuthResponse>(new
                {
                    PlayerId = session.PlayerId,
                    Token = session.Token,
                    Host = State.ProgressHost,
                    Port = State.ProgressPort,
                    errno = AuthResponse.Error.Success
                });
            }
        }
    }
}
