/*
 * Stand-in game server: one client's TCP link and the listener that accepts such links. Both
 * directions use the client's frame, [2][u32 big-endian length] followed by one Protocol.Packet.
 * Every message sent gets the next id of this link. Each message received goes to the server's
 * handler; what the handler returns is sent back in one packet as the reply (RequestId = the
 * request's Id), and a request that needs a response and got none is answered with a
 * DeliveryConfirmation, as the client expects within its 10 s send timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Protocol;

namespace GameServer
{
    public sealed class Connection
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly object sendLock = new object();
        private uint messageIdCounter;
        private volatile bool closed;

        public Connection(TcpClient client, string name)
        {
            this.client = client;
            stream = client.GetStream();
            Name = name + "#" + Interlocked.Increment(ref connectionCounter);
        }

        public string Name { get; private set; }

        /// <summary> The auth session of the token the client sent in Auth; null until then. </summary>
        public AuthSession Session { get; set; }

        public bool IsOpen { get { return !closed; } }

        public void Send(params Message[] messages)
        {
            if(messages == null || messages.Length == 0 || closed)
                return;

            lock(sendLock)
            {
                foreach(var m in messages)
                {
                    m.Id = ++messageIdCounter;
                    Log.Message(Name, "->", m);
                }

                var packet = new Packet(PacketFlags.Zipped | PacketFlags.Server, messages, Log.Instance);
                try
                {
                    var bytes = packet.ToByteArray();
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch(Exception e)
                {
                    Log.Write(Name, "send failed: " + e.Message);
                    Close();
                }
            }
        }

        public void Close()
        {
            if(closed)
                return;
            closed = true;
            try
            {
                client.Close();
            }
            catch
            {
                // ignored
            }
        }

        public void Run(Func<Connection, Message, IEnumerable<Message>> handle, Action<Connection> onClosed)
        {
            Log.Write(Name, "connected");
            try
            {
                var header = new byte[Packet.FRAME_HEADER_SIZE];
                while(!closed)
                {
                    if(!ReadExactly(header))
                        break;
                    if(header[0] != Packet.VERSION)
                        throw new InvalidDataException("unsupported frame version " + header[0]);

                    var length = (uint)header[1] << 24 | (uint)header[2] << 16 | (uint)header[3] << 8 | header[4];
                    var payload = new byte[length];
                    if(!ReadExactly(payload))
                        break;

                    var packet = new Packet(payload, Log.Instance);
                    if(!packet.IsValid)
                    {
                        Send(new WrongPacket("packet of " + length + " bytes can't be read"));
                        continue;
                    }

                    var replies = new List<Message>();
                    foreach(var request in packet.Messages)
                        replies.AddRange(HandleOne(handle, request));
                    Send(replies.ToArray());
                }
            }
            catch(Exception e)
            {
                if(!closed)
                    Log.Write(Name, "link failed: " + e.Message);
            }

            Close();
            Log.Write(Name, "disconnected");
            if(onClosed != null)
                onClosed(this);
        }

        private IEnumerable<Message> HandleOne(Func<Connection, Message, IEnumerable<Message>> handle, Message request)
        {
            Log.Message(Name, "<-", request);

            var replies = new List<Message>();
            try
            {
                var result = handle(this, request);
                if(result != null)
                    foreach(var m in result)
                        if(m != null)
                            replies.Add(m);
            }
            catch(Exception e)
            {
                Log.Write(Name, "handler failed on " + request.GetType().Name + ": " + e);
                replies.Add(new InternalError(e.Message));
            }

            var answered = false;
            foreach(var m in replies)
            {
                if(m.RequestId == Message.INVALID_ID)
                    m.RequestId = request.Id;
                answered |= m.RequestId == request.Id;
            }

            if(request.NeedResponse && !answered)
                replies.Add(new DeliveryConfirmation(request.Id));

            return replies;
        }

        private bool ReadExactly(byte[] buffer)
        {
            var read = 0;
            while(read < buffer.Length)
            {
                var n = stream.Read(buffer, read, buffer.Length - read);
                if(n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        private static int connectionCounter;
    }

    /// <summary> Accepts client links on one loopback port and runs each on its own thread. </summary>
    public abstract class TcpServer
    {
        private TcpListener listener;

        public int Port { get; private set; }

        protected abstract string Name { get; }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Log.Write(Name, "listening on port " + Port);

            new Thread(() =>
            {
                while(true)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch(Exception)
                    {
                        return;
                    }

                    var connection = new Connection(client, Name);
                    new Thread(() => connection.Run(Handle, OnClosed)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        protected abstract IEnumerable<Message> Handle(Connection connection, Message message);

        protected virtual void OnClosed(Connection connection)
        {
        }
    }

    /// <summary> Console log of the stand-in server; also the logger Packet reports to. </summary>
    public sealed class Log : ILogger
    {
        public static readonly Log Instance = new Log();
        private static readonly object consoleLock = new object();

        public static void Write(string source, string text)
        {
            lock(consoleLock)
                Console.WriteLine("{0:HH:mm:ss.fff} [{1}] {2}", DateTime.Now, source, text);
        }

        public static void Message(string source, string direction, Message message)
        {
            var json = JsonConvert.SerializeObject(message);
            if(json.Length > 300)
                json = json.Substring(0, 300) + "...";
            Write(source, direction + " " + message.GetType().Name + " " + json);
        }

        void ILogger.Log(string message)
        {
            Write("packet", message);
        }

        void ILogger.Warning(string message)
        {
            Write("packet", "warning: " + message);
        }

        void ILogger.Error(string message)
        {
            Write("packet", "error: " + message);
        }
    }
}
