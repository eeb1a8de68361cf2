/*
 * Implements a TCP client for one server type, driven by the Unity frame loop. Update on the main
 * thread advances a five-state connection machine (not connected, authorizing, connecting,
 * connected, disconnecting). While connected or disconnecting, each frame takes all queued
 * outgoing messages as one packet and sends it on a worker thread. Receiving runs as a chain of
 * worker threads that rebuild length-prefixed packets and hand decoded messages back to the main
 * thread through a locked action list. The queues, the request/response tables and State are
 * touched only on the main thread. Worker threads reach them only through InvokeInMainThread, so
 * Awake must run first to record that thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Protocol;
using UnityEngine;

namespace HAPClient
{
    public abstract class ClientBase : ClientLog, ISystemMessagesReceiver
    {
        /// <summary>
        /// Update dispatches on this value each frame. Only the State setter assigns it, and always
        /// on the main thread.
        /// </summary>
        public enum StateType
        {
            Notconnected,
            Authorization,
            Connecting,
            Connected,
            Disconnecting
        }

        /// <summary>
        /// Per-socket reassembly progress, kept across Receive calls, because one packet can span
        /// several socket reads and one read can hold several packets.
        /// </summary>
        private sealed class ReceiveState
        {
            public readonly Socket socket;
            /// <summary>
            /// Number of header bytes read so far for the current packet, from 0 to
            /// PACKET_HEADER_SIZE. Zero means the next byte starts a new packet.
            /// </summary>
            public uint packetHeaderPosition = 0;
            public uint packetPosition = 0;
            public uint packetLength = 0;
            /// <summary>
            /// Raw bytes from one socket read, BUFFER_SIZE long.
            /// </summary>
            public readonly byte[] buffer = new byte[BUFFER_SIZE];
            public readonly byte[] packetHeader = new byte[PACKET_HEADER_SIZE];
            /// <summary>
            /// Holds the packet body being assembled. EnsurePacketBufferCapacity swaps in a larger
            /// array when a packet needs more room, and the larger array is kept for later packets
            /// on this socket.
            /// </summary>
            public byte[] packetBuffer = new byte[DEFAULT_PACKET_BUFFER_SIZE];

            public ReceiveState(Socket socket)
            {
                this.socket = socket;
            }
        }

        private const int BUFFER_SIZE = 1024;
        /// <summary>
        /// One version byte followed by a four-byte big-endian body length.
        /// </summary>
        private const int PACKET_HEADER_SIZE = 5;
        private const int DEFAULT_PACKET_BUFFER_SIZE = 1024;
        /// <summary>
        /// Seconds a sent request may wait for its responses before UpdateSendReceive drops the
        /// connection.
        /// </summary>
        private const double SEND_TIMEOUT = 10;

        public delegate void OnConnectionChanged(bool connected);
        public delegate void OnConnectionFailed();

        public abstract ServerType ServerType { get; }

        public string Host { get; protected set; }
        public int Port { get; protected set; }
        public string Version { get; protected set; }
        /// <summary>
        /// Also repairs State: if the socket is gone or no longer connected while State still says
        /// Connected, the getter queues a switch to Notconnected, and the listeners and cleanup in
        /// the setter run.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                var connected = socket != null && socket.Connected;
                if(!connected && State == StateType.Connected)
                    InvokeInMainThread(() => State = StateType.Notconnected);
                return connected;
            }
        }
        /// <summary>
        /// True while anything is queued to send, received but not yet handled, or sent and still
        /// awaiting a response.
        /// </summary>
        public bool WaitForActivity { get { return messagesSending.Count + messagesReceived.Count + requests.Count > 0; } }

        /// <summary>
        /// Filled by the receive threads through InvokeInMainThread and drained by
        /// UpdateSendReceive on the main thread.
        /// </summary>
        private readonly Queue<Message> messagesReceived = new Queue<Message>();
        private readonly Queue<Message> messagesSending = new Queue<Message>();
        /// <summary>
        /// Requests in send order, each with its UTC send time, used for the SEND_TIMEOUT check.
        /// </summary>
        private readonly LinkedList<KeyValuePair<Message, DateTime>> requests = new LinkedList<KeyValuePair<Message, DateTime>>();
        /// <summary>
        /// Keyed by request message Id. The value pairs the request with the responses collected
        /// for it; the list stays null until the first response arrives.
        /// </summary>
        private readonly Dictionary<uint, KeyValuePair<Message, List<Message>>> responses = new Dictionary<uint, KeyValuePair<Message, List<Message>>>();
        /// <summary>
        /// Work posted from other threads. Every access takes a lock on the list itself, and Update
        /// runs the entries.
        /// </summary>
        private readonly List<Action> actionsInMainThread = new List<Action>(10);

        private Socket socket;
        /// <summary>
        /// Starts with a null socket so that UpdateSendReceive can read the reassembly counters
        /// before any connection exists.
        /// </summary>
        private ReceiveState receiveState = new ReceiveState(null);
        private volatile bool actionsInMainThreadChanged = false;
        /// <summary>
        /// Stays -1 until Awake. Until then no thread matches it, so every InvokeInMainThread call
        /// is queued.
        /// </summary>
        private volatile int mainThreadId = -1;
        private readonly string name;

        private volatile StateType state;
        private volatile bool isLastConnectionSuccess = false;
        private volatile bool isLastConnectionAborted = false;

        /// <summary>
        /// Every change is routed through InvokeInMainThread. A set made from a worker thread
        /// therefore takes effect only on a later Update, and reading State straight after such a
        /// set still returns the old value.
        /// </summary>
        public StateType State
        {
            get { return state; }
            protected set
            {
                InvokeInMainThread(
                    () =>
                    {
                        // Setting the current value again is a no-op, so listeners never see a
                        // repeated state.
                        if(state == value)
                            return;

                        // From Authorization the only successful next state is Connecting, and
                        // from Connecting the only one is Connected. Any other step from those two
                        // records a failed connection, for example Authorization to Notconnected.
                        var invalidConnection = false;
                        if(state == StateType.Authorization)
                            invalidConnection = !(isLastConnectionSuccess = value == StateType.Connecting);
                        else if(state == StateType.Connecting)
                            invalidConnection = !(isLastConnectionSuccess = value == StateType.Connected);

                        // Only a drop straight from Connected counts as aborted. Going through
                        // Disconnecting first leaves the flag unchanged.
                        if(state == StateType.Connected && value == StateType.Notconnected)
                            isLastConnectionAborted = true;
                        else if(state == StateType.Connecting && value == StateType.Connected)
                            isLastConnectionAborted = false;

                        if(invalidConnection)
                            foreach(var invoker in onInitialConnectionFailed)
                                try
                                {
                                    invoker();
                                }
                                catch(Exception e)
                                {
                                    Error("Exception in initial connection failed subscriber {0}: {1}", invoker, e);
                                }

                        // Listeners hear only about entering or leaving Connected, with true on
                        // entry. For example, Connected to Disconnecting reports false, and the
                        // later Disconnecting to Notconnected reports nothing.
                        if(state == StateType.Connected || value == StateType.Connected)
                            foreach(var invoker in onConnectionChanged)
                                try
                                {
                                    invoker(value == StateType.Connected);
                                }
                                catch(Exception e)
                                {
                                    Error("Exception in connection changed subscriber {0}: {1}", invoker, e);
                                }

                        // On reaching Notconnected, unsent messages are failed, and each pending
                        // request is confirmed with whatever responses it has collected, or with
                        // null. Both tables are then emptied, so nothing from the old connection
                        // carries into the next one.
                        if(value == StateType.Notconnected)
                        {
                            var kicked = new List<Message>();

                            while(messagesSending.Count > 0)
                                kicked.Add(messagesSending.Dequeue());

                            foreach(var m in kicked)
                                try
                                {
                                    m.Sended(false);
                                }
                                catch(Exception e)
                                {
                                    Error("Exception in {0}.OnSend\njson: {1}\nexception: {2}", m == null ? null : m.GetType().Name, m, e);
                                }

                            foreach(var r in requests)
                                try
                                {
                                    KeyValuePair<Message, List<Message>> responsesForThisRequest;
                                    if(responses.TryGetValue(r.Key.Id, out responsesForThisRequest) && responsesForThisRequest.Value != null)
                                        r.Key.Confirm(responsesForThisRequest.Value.ToArray());
                                    else
                                        r.Key.Confirm(null);
                                }
                                catch(Exception e)
                                {
                                    Error("Exception in {0}.Confirm\njson: {1}\nexception: {2}", r.Key == null ? null : r.Key.GetType().Name, r.Key, e);
                                }

                            requests.Clear();
                            responses.Clear();
                        }

                        // The arguments are evaluated left to right, so the first argument is the
                        // old state and the assignment happens before the hook is called.
                        OnStateChange(state, state = value);
                    }
                );
            }
        }
        public DateTime LastActivity { get; private set; }
        public bool IsLastConnectionSuccess { get { return isLastConnectionSuccess; } }
        public bool IsLastConnectionAborted { get { return isLastConnectionAborted; } }

        /// <summary>
        /// LastActivity starts at construction time and is refreshed each time a received message
        /// is handled.
        /// </summary>
        protected ClientBase()
        {
            name = GetType().Name;
            LastActivity = DateTime.UtcNow;
        }

        private uint messageIdCounter = 0;
        /// <summary>
        /// Listener sets are HashSets: adding the same delegate or receiver twice keeps one copy,
        /// and their call order is not defined.
        /// </summary>
        private readonly HashSet<OnConnectionChanged> onConnectionChanged = new HashSet<OnConnectionChanged>();
        private readonly HashSet<OnConnectionFailed> onInitialConnectionFailed = new HashSet<OnConnectionFailed>();
        private readonly HashSet<ISystemMessagesReceiver> onSystemMessageReceived = new HashSet<ISystemMessagesReceiver>();

        /// <summary>
        /// Null listeners are ignored here and by all the other subscribe and unsubscribe methods.
        /// </summary>
        public void Subscribe(OnConnectionChanged connectionChangeListener)
        {
            if(connectionChangeListener != null)
                onConnectionChanged.Add(connectionChangeListener);
        }

        public void Unsubscribe(OnConnectionChanged connectionChangeListener)
        {
            if(connectionChangeListener != null)
                onConnectionChanged.Remove(connectionChangeListener);
        }

        public void SubscribeToInitialConnectionFailed(OnConnectionFailed connectionFailedListener)
        {
            if(connectionFailedListener != null)
                onInitialConnectionFailed.Add(connectionFailedListener);
        }

        public void UnsubscribeFromInitialConnectionFailed(OnConnectionFailed connectionFailedListener)
        {
            if (connectionFailedListener != null)
                onInitialConnectionFailed.Remove(connectionFailedListener);
        }

        public void SubscribeToSystemMessages(ISystemMessagesReceiver receiver)
        {
            if(receiver != null)
                onSystemMessageReceived.Add(receiver);
        }

        public void UnsubscribeFromSystemMessages(ISystemMessagesReceiver receiver)
        {
            if (receiver != null)
                onSystemMessageReceived.Remove(receiver);
        }

        /// <summary>
        /// With sayGoodbye set and a live socket, switches to Disconnecting and sends SayGoodbye.
        /// The socket is closed only once that message reports its send result, through a second
        /// call with both flags false. Without sayGoodbye, or when no longer connected, closes the
        /// socket at once and goes to Notconnected.
        /// </summary>
        public void Disconnect(bool warning = true, bool sayGoodbye = true)
        {
            InvokeInMainThread(() =>
            {
                // Inside the outer action, which already runs on the main thread, this inner call
                // runs its body straight away.
                InvokeInMainThread(() =>
                {
                    if(State == StateType.Notconnected)
                        return;

                    // The warning is skipped only for a goodbye-driven call made while already
                    // disconnecting.
                    if(warning)
                        if(State != StateType.Disconnecting || !sayGoodbye)
                            Warning("Force disconnect");

                    if(sayGoodbye && IsConnected)
                    {
                        // A repeated graceful call while already Disconnecting does nothing, so
                        // SayGoodbye is sent at most once per disconnect.
                        if(State != StateType.Disconnecting)
                        {
                            State = StateType.Disconnecting;
                            
                            var m = new SayGoodbye();
                            m.OnSended += (Message msg, bool success) => Disconnect(false, false);

                            Send(m);
                        }
                    }
                    else
                    {
                        // socket may be null here, for example before the first connection. The
                        // resulting exception is swallowed along with any close error.
                        try
                        {
                            socket.Close();
                        }
                        catch
                        {
                            // ignored
                        }
                        State = StateType.Notconnected;
                    }
                });
            });
        }

        /// <summary>
        /// Empty or null arrays are ignored. Messages are only queued here; UpdateSendReceive sends
        /// them on a later frame.
        /// </summary>
        public void Send(params Message[] messages)
        {
            if(messages == null || messages.Length < 1)
                return;

            Send((IEnumerable<Message>)messages);
        }

        /// <summary>
        /// Queues each non-null message. A message that needs no response is dropped with a warning
        /// when an equal message is already queued.
        /// </summary>
        public void Send(IEnumerable<Message> messages)
        {
            if(messages == null)
                return;

            foreach(var msg in messages)
            {
                if(msg == null)
                    continue;

                var requestId = msg.RequestId;

                // The lambda copies the queued message's Id and RequestId into the candidate
                // before comparing, so those two fields cannot make the messages differ. RequestId
                // is restored afterwards, and Id is reassigned when the batch is numbered.
                if(!msg.NeedResponse && messagesSending.Any(
                    m =>
                    {
                        msg.Id = m.Id;
                        msg.RequestId = m.RequestId;
                        return IsMessagesEqual(msg, m);
                    }
                ))
                {
                    Warning("Kicked message: {0} json: {1}", msg.GetType().Name, msg);
                    continue;
                }

                msg.RequestId = requestId;
                messagesSending.Enqueue(msg);
            }
        }

        /// <summary>
        /// Queues a Ping carrying the client version and returns it, so callers can still adjust it
        /// before the next Update batches it.
        /// </summary>
        public Message Ping(Message.OnConfirmDelegate onConfirm = null, Message.OnSendedDelegate onSended = null)
        {
            var p = new Ping(HAPConfig.ClientVersion, onConfirm != null);

            if(onConfirm != null)
                p.OnConfirm += onConfirm;

            if(onSended != null)
                p.OnSended += onSended;

            Send(p);

            return p;
        }

        /// <summary>
        /// When true, queuing a message while disconnected makes UpdateNotconnected start
        /// authorization or connection.
        /// </summary>
        protected virtual bool AutoConnect { get { return true; } }
        /// <summary>
        /// Messages queued straight after the Auth message on every new connection, ahead of
        /// anything already waiting.
        /// </summary>
        protected virtual IEnumerable<Message> FirstMessages { get { return null; } }

        /// <summary>
        /// Must run on the main thread before any cross-thread call, because it records the id that
        /// InvokeInMainThread compares against.
        /// </summary>
        protected virtual void Awake()
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            ClientCredentialsStorage.RestoreDataFromLocalStorage();
        }

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Only closes the socket. Receive threads then fail on the closed socket and end through
        /// their own error paths.
        /// </summary>
        protected virtual void OnDestroy()
        {
            try
            {
                if(socket != null)
                {
                    socket.Close();
                    socket = null;
                }
            }
            catch
            {
                // ignored
            }
        }

        protected virtual void OnApplicationPause(bool isPause)
        {
            // NeedResponse is read when the batch is built, so setting it after queuing still
            // makes this ping a tracked request subject to SEND_TIMEOUT.
            if (IsConnected)
                Ping().NeedResponse = true;
        }

        /// <summary>
        /// State work runs first, then the actions posted from other threads. Anything those
        /// actions queue is picked up on the next frame.
        /// </summary>
        protected virtual void Update()
        {
            switch(State)
            {
                case StateType.Notconnected:
                    UpdateNotconnected();
                    break;
                case StateType.Authorization:
                    UpdateAddressQuering();
                    break;
                case StateType.Connecting:
                    UpdateConnecting();
                    break;
                case StateType.Connected:
                    UpdateConnected();
                    break;
                case StateType.Disconnecting:
                    UpdateDisconnecting();
                    break;
                default:
                    break;
            }

            // The flag is cleared before the list is copied. An action posted during the copy or
            // run sets it again, so it runs next frame instead of being lost.
            if(actionsInMainThreadChanged)
            {
                actionsInMainThreadChanged = false;

                List<Action> actions;

                lock(actionsInMainThread)
                {
                    // Actions are copied out under the lock and run outside it, so worker threads
                    // are never blocked by slow actions.
                    actions = new List<Action>(actionsInMainThread);
                    actionsInMainThread.Clear();
                }

                foreach(var action in actions)
                    try
                    {
                        action();
                    }
                    catch(Exception e)
                    {
                        Error("Exception in actionInMainThread: {0}", e);
                    }
            }
        }

        /// <summary>
        /// Runs one send/receive cycle on the main thread. It checks request timeouts, hands
        /// received messages to HandlersManager while collecting responses, confirms any request
        /// that got answers, then numbers and sends everything queued as a single packet.
        /// </summary>
        private void UpdateSendReceive()
        {
            var now = DateTime.UtcNow;
            foreach(var request in requests)
            {
                // A request older than SEND_TIMEOUT drops the connection without a goodbye, but
                // only when no packet is half received and no received message waits. For example,
                // a request sent 11 seconds ago while a packet body is still arriving does not
                // trigger it.
                if(
                    (now - request.Value).TotalSeconds > SEND_TIMEOUT &&
                    receiveState.packetHeaderPosition == 0 && receiveState.packetPosition == 0 && receiveState.packetLength == 0 &&
                    messagesReceived.Count < 1
                )
                {
                    Warning("Send timeout! messages: [\n{0}\n]", request.Key);
                    Disconnect(true, false);
                    return;
                }
            }

            // Snapshot and clear first, so messages queued during handling land in messagesSending
            // and are added after the loop.
            var messagesToSend = new List<Message>(messagesSending);
            var responseReceived = false;
            
            messagesSending.Clear();

            while(messagesReceived.Count > 0)
            {
                var m = messagesReceived.Dequeue();
                
                {
                    KeyValuePair<Message, List<Message>> rr;
                    // A message whose nonzero RequestId matches a tracked request is stored as one
                    // of its responses and is still passed to the handlers.
                    if(m.RequestId != 0 && responses.TryGetValue(m.RequestId, out rr))
                    {
                        var messages = rr.Value;
                        if(messages == null)
                            responses[m.RequestId] = new KeyValuePair<Message, List<Message>>(rr.Key, messages = new List<Message>());
                        messages.Add(m);
                        responseReceived = true;
                    }
                }

                Log("Handle message {0} {1}", m.GetType().Name, m);
                LastActivity = DateTime.UtcNow;
                // Handlers may add replies straight into messagesToSend through the ref parameter.
                HandlersManager.Handle(m, this, ref messagesToSend);
            }
            
            if(messagesSending.Count > 0)
            {
                messagesToSend.AddRange(messagesSending);
                messagesSending.Clear();
            }

            // Any request with at least one collected response is confirmed and dropped, even if
            // more responses might follow. Later responses with the same RequestId then only reach
            // the handlers.
            if(responseReceived)
            {
                // next is read before the node may be removed, so removal does not break the walk.
                for(var node = requests.First; node != null;)
                {
                    var next = node.Next;

                    KeyValuePair<Message, List<Message>> responsesForThisRequest;
                    if(responses.TryGetValue(node.Value.Key.Id, out responsesForThisRequest) && responsesForThisRequest.Value != null)
                    {
                        var requestResponses = responsesForThisRequest.Value.ToArray();
                        try
                        {
                            responsesForThisRequest.Key.Confirm(requestResponses);
                        }
                        catch(Exception e)
                        {
                            Error("Exception in {0}.OnConfirm\njson: {1}\nresponces: {2}\nexception: {3}", responsesForThisRequest.Key == null ? null : responsesForThisRequest.Key.GetType().Name, responsesForThisRequest.Key, Logger.MessageToJson(requestResponses), e);
                        }
                        
                        responses.Remove(responsesForThisRequest.Key.Id);
                        requests.Remove(node);
                    }
                    
                    node = next;
                }
            }

            if(messagesToSend.Count > 0)
            {
                var wait = false;
                var ping = false;

                foreach(var m in messagesToSend)
                {
                    // Pings that need no response only keep the link alive. Any other message, or
                    // a ping that awaits a response, makes them unnecessary.
                    if(!(m is Ping) || m.NeedResponse)
                        wait = true;
                    else
                        ping = true;
                }

                // For example, a batch of [Ping, Move] becomes [Move], while a batch holding only
                // [Ping] is sent as is.
                if(ping && wait)
                    messagesToSend.RemoveAll(m => m is Ping && !m.NeedResponse);


                foreach(var m in messagesToSend)
                {
                    // Ids start at 1 and grow across the client's lifetime, so 0 never names a
                    // request. This matches the RequestId != 0 test above.
                    m.Id = ++messageIdCounter;
                    
                    if(m.NeedResponse)
                    {
                        requests.AddLast(new KeyValuePair<Message, DateTime>(m, DateTime.UtcNow));
                        responses.Add(m.Id, new KeyValuePair<Message, List<Message>>(m, null));
                    }
                }

                // The request has been registered before the packet is built, so an invalid packet
                // leaves it registered until the disconnect clears it.
                var packet = new Packet(HAPConfig.PACKET_FLAGS, messagesToSend.ToArray(), this);
                messagesToSend.Clear();

                if(!packet.IsValid)
                {
                    Error("Generated packet is not valid: {0}", Logger.MessageToJson(packet));
                    Disconnect();
                    return;
                }

                // The blocking socket send runs on its own thread. Send reports each message's
                // result back on the main thread.
                InvokeAsync(
                    () => Send(packet),
                    e =>
                    {
                        Error("Exception while send packet: {0}", e);
                        Disconnect();
                    }
                );
            }
        }

        protected virtual void UpdateConnected()
        {
            UpdateSendReceive();
        }

        protected virtual void UpdateConnecting()
        {
        }

        /// <summary>
        /// Does nothing unless AutoConnect is on and something is queued. A queue holding only
        /// DeliveryConfirmation messages is dropped rather than opening a connection for it.
        /// </summary>
        protected virtual void UpdateNotconnected()
        {
            if(!AutoConnect || messagesSending.Count < 1)
                return;

            var clearSending = true;
            foreach(var m in messagesSending)
                if(!(m is DeliveryConfirmation))
                {
                    clearSending = false;
                    break;
                }
            if(clearSending)
                messagesSending.Clear();
            else
            {
                // Authorization is needed when auth data is missing or the stored address is
                // unusable; otherwise the client connects directly with the stored address.
                if(ClientAuth.AuthData == null || string.IsNullOrEmpty(Host) || Port < 0 || Port > 65535)
                    Authorize();
                else
                    Connect();
            }
        }

        protected virtual void UpdateDisconnecting()
        {
            UpdateSendReceive();
        }

        protected virtual void UpdateAddressQuering()
        {
        }

        /// <summary>
        /// Only starts from a fully disconnected state. The ClientAuth.Auth callback is moved to
        /// the main thread; it then fills Host and Port and calls Connect while State is still
        /// Authorization.
        /// </summary>
        protected void Authorize()
        {
            if(IsConnected || State != StateType.Notconnected)
                return;

            InvokeInMainThread(() => State = StateType.Authorization);

            ClientAuth.Auth(
                () => InvokeInMainThread(
                    () =>
                    {
                        if(ClientAuth.AuthData == null)
                        {
                            Error("Authorization failed");
                            // Going from Authorization to Notconnected counts as a failed
                            // connection, so initial-failure listeners are notified.
                            State = StateType.Notconnected;
                            return;
                        }

                        Host = string.IsNullOrEmpty(ClientAuth.AuthData.Host) ? null : "game-server.example";
                        Port = ClientAuth.AuthData.Port;

                        Connect();
                    }
                )
            );
        }

        /// <summary>
        /// Starts a connection from Notconnected or Authorization, and only when OldClientBlocker
        /// reports the current version. The address is checked, State becomes Connecting, and the
        /// host is resolved on a worker thread; the addresses are then tried one by one in
        /// Connect(node).
        /// </summary>
        protected virtual void Connect()
        {
            if(IsConnected || (State != StateType.Notconnected && State != StateType.Authorization) || !OldClientBlocker.IsActualVersion)
                return;

            if(string.IsNullOrEmpty(Host) || Port < 0 || Port > 65535)
            {
                Error("Invalid address = \"{0}:{1}\"", Host, Port);
                State = StateType.Notconnected;
                return;
            }

            State = StateType.Connecting;

            // DNS resolution blocks, so it runs off the main thread. Any resolution error is
            // swallowed and shows up as an empty list.
            InvokeAsync(
                () =>
                {
                    var ips = new LinkedList<IPAddress>();

                    try
                    {
                        // IPv4 addresses go to the front and IPv6 to the back, so IPv4 is tried
                        // first. Each new IPv4 address is put before the previous one, so for
                        // example v4 A, v4 B, v6 C is tried as B, A, C.
                        foreach(var ip in Dns.GetHostEntry(Host).AddressList)
                            switch(ip.AddressFamily)
                            {
                                case AddressFamily.InterNetwork:
                                    ips.AddFirst(ip);
                                    break;
                                case AddressFamily.InterNetworkV6:
                                    ips.AddLast(ip);
                                    break;
                            }
                    }
                    catch
                    {
                        // ignored
                    }

                    var node = ips.First;

                    InvokeInMainThread(
                        () =>
                        {
                            if(node == null)
                            {
                                Error("Can't resolve host address \"{0}:{1}\"", Host, Port);
                                State = StateType.Notconnected;
                                return;
                            }

                            Connect(node);
                        }
                    );
                },
                null
            );
        }

        /// <summary>
        /// Tries one resolved address on a worker thread. On failure it closes the socket and moves
        /// on to the next node, and after the last one it returns to Notconnected. On success it
        /// installs the socket on the main thread, queues authentication and starts the receive
        /// chain.
        /// </summary>
        private void Connect(LinkedListNode<IPAddress> node)
        {
            Log("Try connect to \"{0}:{1}\" address family: {2}", Host, Port, node.Value.AddressFamily);

            var tempSocket = new Socket(node.Value.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            // Socket timeouts are in milliseconds here. They are raised after the connect to 5
            // seconds for sends and 5 minutes for receives.
            tempSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 1000);
            tempSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, 1));

            InvokeAsync(
                () =>
                {
                    tempSocket.Connect(node.Value, Port);

                    tempSocket.SendTimeout = 5000;
                    tempSocket.ReceiveTimeout = 300000;

                    Log("Connected to \"{0}:{1}\" address family: {2}", Host, Port, node.Value.AddressFamily);

                    InvokeInMainThread(
                        () =>
                        {
                            // Auth data can disappear while the connect is in progress. In that
                            // case the new socket is discarded rather than used without
                            // credentials.
                            if(ClientAuth.AuthData == null)
                            {
                                Error("Can't authorize on " + ServerType + " server: authData is required!");
                                try
                                {
                                    tempSocket.Close();
                                }
                                catch
                                {
                                    // ignored
                                }
                                State = StateType.Notconnected;
                                return;
                            }

                            // Any earlier socket is closed before being replaced. A receive thread
                            // still bound to it stops on its next call through the stale-socket
                            // check in Receive.
                            try
                            {
                                socket.Close();
                            }
                            catch
                            {
                                // ignored
                            }

                            // Fresh reassembly state bound to the new socket, so nothing half read
                            // from an old connection is carried over.
                            receiveState = new ReceiveState(socket = tempSocket);
                            State = StateType.Connected;

                            var auth = new Auth(ClientAuth.AuthData.PlayerId, ClientAuth.AuthData.Token) {NeedResponse = true};
                            // Auth must be the first message on the link, followed by
                            // FirstMessages, then anything queued before connecting. The queue is
                            // rebuilt to put them in that order.
                            var first = FirstMessages;
                            if(messagesSending.Count > 0)
                            {
                                var messages = new List<Message>() {auth};
                                if(first != null)
                                    messages.AddRange(first);
                                messages.AddRange(messagesSending);
                                messagesSending.Clear();
                                foreach(var m in messages)
                                    messagesSending.Enqueue(m);
                            }
                            else
                            {
                                messagesSending.Enqueue(auth);

                                if(first != null)
                                    foreach(var m in first)
                                        messagesSending.Enqueue(m);
                            }

                            // Captured so the receive chain keeps its own state even if
                            // receiveState is replaced by a later connection.
                            var state = receiveState;
                            InvokeAsync(
                                () => Receive(state),
                                e =>
                                {
                                    Error(string.Format("Exception while receive packet: {0}", e));
                                    Disconnect();
                                }
                            );
                        }
                    );
                },
                e =>
                {
                    // Runs on the failed connect thread, so trying the next address starts another
                    // worker thread from here.
                    try
                    {
                        tempSocket.Close();
                    }
                    catch
                    {
                        // ignored
                    }

                    var next = node.Next;
                    if(next != null)
                    {
                        Warning("Can't connect to address family {0}, exception = {1}", node.Value.AddressFamily, e);
                        Connect(next);
                    }
                    else
                    {
                        Error("Can't connect to \"{0}:{1}\"", Host, Port);
                        InvokeInMainThread(() => State = StateType.Notconnected);
                    }
                }
            );
        }

        /// <summary>
        /// Does one blocking read, then schedules the next read on a fresh thread while the link
        /// stays up. Each read parses as many bytes of header and body as arrived and posts every
        /// complete message to messagesReceived on the main thread.
        /// </summary>
        private void Receive(ReceiveState state)
        {
            // A state whose socket has been replaced is abandoned only between packets. A
            // half-read packet is finished first, even on the old socket.
            if(state.socket != socket && state.packetHeaderPosition == 0 && state.packetPosition == 0 && state.packetLength == 0 )
            {
                try
                {
                    state.socket.Close();
                }
                catch
                {
                    // ignored
                }

                Warning("Multiply sockets detected!");
                return;
            }

            // Starts as a failure value, so an exception thrown before Receive sets it is not
            // mistaken for success.
            var socketError = SocketError.SocketError;

            try
            {
                var bytes = state.socket.Receive(state.buffer, 0, BUFFER_SIZE, 0, out socketError);
                if(bytes == 0 && socketError == SocketError.Success) // the server closed the link; Connected stays true
                {
                    Disconnect(false, false);
                    return;
                }
                // j is the read position inside buffer and advances as header or body bytes are
                // consumed.
                uint j = 0;

                var receivedGoodbye = false;

                while(j < bytes)
                {
                    // The first header byte must equal Packet.VERSION; anything else ends the
                    // connection through the catch below.
                    if(state.packetHeaderPosition == 0)
                    {
                        if((state.packetHeader[state.packetHeaderPosition++] = state.buffer[j++]) != Packet.VERSION)
                            throw new NotSupportedException(string.Format("Unsupported packet version = {0}", state.packetHeader[0]));
                        continue;
                    }

                    if(state.packetHeaderPosition > 0 && state.packetHeaderPosition < state.packetHeader.Length)
                    {
                        state.packetHeader[state.packetHeaderPosition++] = state.buffer[j++];
                        if(state.packetHeaderPosition < state.packetHeader.Length)
                            continue;

                        state.packetPosition = 0;
                        // Bytes 1 to 4 form a big-endian length; for example 00 00 01 2C gives 300
                        // body bytes.
                        state.packetLength = 
                            (uint)state.packetHeader[1] << 24 |
                            (uint)state.packetHeader[2] << 16 |
                            (uint)state.packetHeader[3] <<  8 |
                                  state.packetHeader[4];
                    }
                    else
                    {
                        // Copies only what belongs to this packet. For example, with 300 needed,
                        // 100 already held and 500 bytes left in the read, 200 are copied and the
                        // rest starts the next packet.
                        var length = Math.Min(state.packetLength - state.packetPosition, (uint)(bytes - j));
                        state.packetBuffer = EnsurePacketBufferCapacity(state.packetBuffer, state.packetPosition, state.packetPosition + length, state.packetLength);
                        Array.Copy(state.buffer, j, state.packetBuffer, state.packetPosition, length);
                        state.packetPosition += length;
                        j += length;

                        if(state.packetPosition < state.packetLength)
                            continue;

                        // The whole packetBuffer is passed, so after a grow it can be longer than
                        // packetLength.
                        var packet = new Packet(state.packetBuffer, this);
                        if(!packet.IsValid)
                            throw new Exception("Wrong packet received");

                        foreach(var message in packet.Messages)
                        {
                            if(message == null)
                                continue;

                            receivedGoodbye = receivedGoodbye || message is SayGoodbye;

                            var receivedMessage = message;
                            // Messages are only queued here. They are handled by UpdateSendReceive
                            // on a later frame.
                            InvokeInMainThread(() => messagesReceived.Enqueue(receivedMessage));
                        }

                        state.packetHeaderPosition = 0;
                        state.packetPosition = 0;
                        state.packetLength = 0;
                    }
                }

                // A received goodbye ends the chain so no further read is started.
                if(!IsConnected || receivedGoodbye)
                    return;

                InvokeAsync(
                    () => Receive(state),
                    e =>
                    {
                        Error(string.Format("Exception while receive packet: {0}", e));
                        Disconnect();
                    }
                );
            }
            catch(Exception e)
            {
                // A disposed socket or that one socket error code means the link was closed, and
                // leads to a quiet disconnect without a goodbye; any other failure is logged and
                // triggers a normal disconnect.
                if((int)socketError == 10054 || e is ObjectDisposedException)
                    Disconnect(false, false);
                else
                {
                    Error(string.Format("Exception while receive data from client: {0}", e));
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Returns the same array when it already holds required bytes. Otherwise it grows to at
        /// least required, preferring double the old size capped at packetLength, and keeps the
        /// first used bytes. For example, length 1024, used 1000, required 1500, packetLength 5000
        /// gives max(1500, min(5000, 2048)) = 2048; with packetLength 1500 it gives 1500.
        /// </summary>
        private static byte[] EnsurePacketBufferCapacity(byte[] buffer, uint used, uint required, uint packetLength)
        {
            if(buffer.Length >= required)
                return buffer;

            var size = Math.Max(required, Math.Min(packetLength, (uint)buffer.Length * 2u));
            var grown = new byte[size];
            Array.Copy(buffer, grown, (long)used);
            return grown;
        }

        protected virtual void ReceivedEngineeringWorks()
        {
        }

        /// <summary>
        /// Called on the main thread after state has been updated.
        /// </summary>
        protected virtual void OnStateChange(StateType previous, StateType current)
        {
        }

        /// <summary>
        /// Runs the action at once when called on the main thread. Otherwise it appends the action
        /// under the lock and raises the flag Update polls, so it runs on the next frame.
        /// </summary>
        protected void InvokeInMainThread(Action action)
        {
            if (action == null)
                return;

            if(Thread.CurrentThread.ManagedThreadId == mainThreadId)
            {
                action();
                return;
            }

            lock(actionsInMainThread)
                actionsInMainThread.Add(action);
            actionsInMainThreadChanged = true;
        }

        /// <summary>
        /// Starts a new thread for every call, with no pooling. The optional handler receives any
        /// exception; without one, the exception is only logged, and an exception thrown by the
        /// handler is logged together with the original.
        /// </summary>
        protected void InvokeAsync(Action action, Action<Exception> onCatchException = null)
        {
            if (action == null)
                return;

            new Thread(() =>
            {
                try
                {
                    action();
                }
                catch(Exception e)
                {
                    if(onCatchException == null)
                    {
                        Error(e.ToString());
                        return;
                    }

                    try
                    {
                        onCatchException(e);
                    }
                    catch(Exception e2)
                    {
                        Error(e.ToString());
                        Error(e2.ToString());
                    }
                }
            }).Start();
        }

        /// <summary>
        /// Runs on a worker thread and makes one blocking send of the whole packet. A short send is
        /// treated as an error. Whatever happens, every message then gets Sended with the result on
        /// the main thread.
        /// </summary>
        private void Send(Packet packet)
        {
            var socketError = SocketError.SocketError;

            try
            {
                var buffer = packet.ToByteArray();
                var bytes = socket.Send(buffer, 0, buffer.Length, 0, out socketError);

                if(bytes != buffer.Length)
                    throw new Exception(string.Format("Sended {0} bytes but packet length = {1} bytes", bytes, buffer.Length));

                Log("Sended {0} bytes", bytes);
            }
            catch(Exception e)
            {
                if((int)socketError == 10054 || e is ObjectDisposedException)
                    Disconnect(false, false);
                else
                {
                    Error("Exception while send packet: {0}", e);
                    Disconnect();
                }
            }
            finally
            {
                if(packet.Messages != null)
                {
                    // SocketError.Success is 0, so the messages are told they succeeded only if
                    // the socket call reported success.
                    var success = socketError == 0;
                    InvokeInMainThread(
                        () =>
                        {
                            foreach(var message in packet.Messages)
                                if(message != null)
                                    try
                                    {
                                        message.Sended(success);
                                    }
                                    catch(Exception e)
                                    {
                                        Error("Exception in {0}.OnSend\njson: {1}\nexception: {2}", message == null ? null : message.GetType().Name, message, e);
                                    }
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Compares two objects field by field through reflection over public fields. Value-type
        /// fields use Equals; reference-type fields are compared recursively, so identical
        /// references, including two nulls, match. Different runtime types, or any exception while
        /// reading fields, give false.
        /// </summary>
        private static bool IsMessagesEqual(object a, object b)
        {
            if(a == b)
                return true;

            var type = a.GetType();
            if(b.GetType() != type)
                return false;

            try
            {
                var fields = type.GetFields();

                foreach(var field in fields)
                {
                    var valueA = field.GetValue(a);
                    var valueB = field.GetValue(b);

                    if(field.FieldType.IsValueType)
                    {
                        if(!Equals(valueA, valueB))
                            return false;
                    }
                    else if(!IsMessagesEqual(valueA, valueB))
                        return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calls the invoker for each subscribed receiver and logs any exception, so one failing
        /// receiver does not stop the others.
        /// </summary>
        private void InvokeSystemMessageReceived(Action<ISystemMessagesReceiver> invoker)
        {
            if (invoker == null)
                return;

            foreach (var r in onSystemMessageReceived)
                try
                {
                    invoker(r);
                }
                catch (Exception e)
                {
                    Error("Exception in system message subscriber {0}: {1}", r, e);
                }
        }

        /// <summary>
        /// Explicit implementations are called by the message handlers. They forward to
        /// subscribers, and some also end the connection.
        /// </summary>
        void ISystemMessagesReceiver.ReceivedEngineeringWorks()
        {
            InvokeSystemMessageReceived(receiver => receiver.ReceivedEngineeringWorks());
            ReceivedEngineeringWorks();
        }

        void ISystemMessagesReceiver.ReceivedInvalidPlayerId()
        {
            InvokeSystemMessageReceived(receiver => receiver.ReceivedInvalidPlayerId());
        }

        void ISystemMessagesReceiver.ReceivedNewClientVersion(string newClientVersion)
        {
            InvokeSystemMessageReceived(receiver => receiver.ReceivedNewClientVersion(newClientVersion));
            // Passing through Disconnecting before the forced disconnect means listeners hear
            // false once and the connection is not marked as aborted.
            InvokeInMainThread(() => State = StateType.Disconnecting);
            Disconnect(true, false);
        }

        void ISystemMessagesReceiver.ReceivedNewPlayerId(string playerId)
        {
            InvokeSystemMessageReceived(receiver => receiver.ReceivedNewPlayerId(playerId));
        }

        void ISystemMessagesReceiver.ReceivedSayGoodbyeMessage()
        {
            Warning("ReceivedSayGoodbyeMessage");
            InvokeSystemMessageReceived(receiver => receiver.ReceivedSayGoodbyeMessage());
            // As with a new client version, Disconnecting first keeps IsLastConnectionAborted
            // unset. The later disconnect closes at once without sending a goodbye back.
            InvokeInMainThread(() => State = StateType.Disconnecting);
            Disconnect(false, false);
        }

        void ISystemMessagesReceiver.ReceivedWrongMessage()
        {
            InvokeSystemMessageReceived(receiver => receiver.ReceivedWrongMessage());
            // Goes straight from Connected to Notconnected with a warning, so this drop does count
            // as aborted.
            Disconnect(true, false);
        }

        void ISystemMessagesReceiver.ReceivedWrongPacket()
        {
            InvokeSystemMessageReceived(receiver => receiver.ReceivedWrongPacket());
            Disconnect(true, false);
        }
    }
}
