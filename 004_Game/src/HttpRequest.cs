/*
 * Sends one HTTP POST over a raw TCP connection on a dedicated thread that the constructor starts,
 * and exposes completion, the last error and the response body through IHttpRequest for the caller
 * to poll. One constructor posts a byte body. The other sends a header-only check request carrying
 * the battle seed, the first flag and the session key. Threads and clients are kept in static
 * lists so that CloseAll can close connections and abort workers. The worker reads until the
 * server closes the connection and keeps what follows the first blank line as the body.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;

using UnityEngine;

using Match3.Game.Interfaces;

public sealed class HttpRequest : IHttpRequest
{
    private string url;
    private byte[] data;
    private string battleSeed;
    private string sessionKey;
    private bool first;

    private object handle = new object();
    private bool done = false;
    private string errorMessage = String.Empty;
    private byte[] result = new byte[0];
    private bool fast = false;

    static HttpRequest()
    {
        // Process-wide setting for connections that ServicePointManager manages.
        ServicePointManager.DefaultConnectionLimit = 1000;
    }

    public HttpRequest(string url, string battleSeed, string sessionKey, bool first)
    {
        this.url = url;
        this.battleSeed = battleSeed;
        this.sessionKey = sessionKey;
        this.first = first;
        var thread = new Thread(SendCheckViaSocket);
        thread.Priority = System.Threading.ThreadPriority.Normal;
        // A foreground thread keeps the process alive until it finishes or CloseAll aborts it.
        thread.IsBackground = false;
        // The thread is passed to itself as the start argument so that the worker can remove
        // itself from allThreads when it ends.
        thread.Start(thread);
        lock (HttpRequest.allThreads)
        {
            HttpRequest.allThreads.Add(thread);
        }
    }

    public HttpRequest(string url, byte[] data, bool fast)
    {
        this.url = url;
		// A null body is sent as an empty one with Content-Length 0.
		this.data = data ?? new byte[0];
        this.fast = fast;
        var thread = new Thread(SendViaSocket);
        thread.Priority = System.Threading.ThreadPriority.Normal;
        thread.IsBackground = false;
        thread.Start(thread);
        lock (HttpRequest.allThreads)
        {
            HttpRequest.allThreads.Add(thread);
        }
    }

    static List<Socket> allSockets = new List<Socket>(100);
    static List<Thread> allThreads = new List<Thread>(100);
    static List<TcpClient> allClients = new List<TcpClient>(100);
    /// <summary>
    /// Closes tracked clients and sockets, then aborts every tracked worker thread. Any request
    /// still in flight never sets done.
    /// </summary>
    public static void CloseAll()
    {
        lock (HttpRequest.allSockets)
        {
            foreach (var i in HttpRequest.allSockets)
            {
                if (i != null)
                {
                    i.Close();
                }
            }
            HttpRequest.allSockets.Clear();
        }
        lock (HttpRequest.allClients)
        {
            foreach (var i in HttpRequest.allClients)
            {
                if (i != null)
                {
                    i.Close();
                }
            }
            HttpRequest.allClients.Clear();
        }
        lock (HttpRequest.allThreads)
        {
            foreach (var i in HttpRequest.allThreads)
            {
                i.Abort();
            }
            HttpRequest.allThreads.Clear();
        }
    }

    private void SendViaSocket(object thread)
    {
        // Up to five attempts. The loop breaks on the first attempt that throws nothing, and done
        // is set only after the loop, whether or not any attempt succeeded.
        int repeat = 5;
        for (int i = 0; i < repeat; ++i)
        {
            try
            {
                var headerText = String.Format("POST / HTTP/1.1\r\nContent-Length: {0}\r\n\r\n", data.Length);
                var header = System.Text.Encoding.UTF8.GetBytes(headerText);
                var request = new byte[header.Length + data.Length];
                Array.Copy(header, request, header.Length);
                Array.Copy(data, 0, request, header.Length, data.Length);
                SendViaSocket(request);
                break;
            }
            catch (Exception e)
            {
                lock (this.errorMessage)
                {
                    this.errorMessage = e.Message;
                }
            }
        }
        // Callers polling isDone must check error and bytes, because done also becomes true after
        // five failures.
        lock (this.handle)
        {
            this.done = true;
        }
        lock (HttpRequest.allThreads)
        {
            HttpRequest.allThreads.Remove(thread as Thread);
        }
    }

    private void SendCheckViaSocket(object thread)
    {
        int repeat = 5;
        // Up to five attempts. The loop breaks on the first attempt that throws nothing.
        for (int i = 0; i < repeat; ++i)
        {
            try
            {
                // The bool is formatted as True or False. No Content-Length header is sent because
                // there is no body.
                var headerText = String.Format("POST /abc HTTP/1.1\r\nSeed: {0}\r\nFirst: {1}\r\nSession: {2}\r\n\r\n", this.battleSeed, this.first, this.sessionKey);
                // The logged copy masks the session value.
                var logText = String.Format("POST /abc HTTP/1.1\r\nSeed: {0}\r\nFirst: {1}\r\nSession: ***\r\n\r\n", this.battleSeed, this.first);
                Match3.Game.Interface.Get<Match3.Game.Interfaces.IDebug>().LogWarningF("header:\n{0}", logText);
                var header = System.Text.Encoding.UTF8.GetBytes(headerText);
                var request = new byte[header.Length];
                Array.Copy(header, request, header.Length);
                SendViaSocket(request);
                break;
            }
            catch (Exception e)
            {
                lock (this.errorMessage)
                {
                    this.errorMessage = e.ToString();
                }
            }
        }
        lock (this.handle)
        {
            this.done = true;
        }
        lock (HttpRequest.allThreads)
        {
            HttpRequest.allThreads.Remove(thread as Thread);
        }
    }

    private void SendViaSocket(byte[] request)
    {
        var protocolSplit = this.url.Split(new string[]{"://"}, System.StringSplitOptions.RemoveEmptyEntries);
        var ipPort = protocolSplit[1].Split(':');
        var ip = ipPort[0];
        var port = ipPort[1];
        TcpClient client = new TcpClient();
        // Timeouts are in milliseconds: 20 s for fast requests and 10 min otherwise. A timeout
        // throws and is retried by the caller's loop.
        if (this.fast)
        {
            client.ReceiveTimeout = 20000;
            client.SendTimeout = 20000;
        }
        else
        {
            client.ReceiveTimeout = 600000;
            client.SendTimeout = 600000;
        }
        try
        {
            client.Connect(ip, int.Parse(port));
            lock (HttpRequest.allClients)
            {
                HttpRequest.allClients.Add(client);
            }
            client.Client.Send(request, request.Length, SocketFlags.None);
            List<byte> response = new List<byte>();

            int n = -1;
            var rbuf = new byte[4096];
            // Receive returns 0 only when the server closes the connection, so the server must
            // close after replying or the read lasts until the timeout.
            while ((n = client.Client.Receive(rbuf, rbuf.Length, SocketFlags.None)) > 0)
            {
                response.AddRange(rbuf.Take(n));
            }
            // An empty reply leaves result as it was.
            if (response.Count > 0)
            {
                var end = System.Text.Encoding.UTF8.GetBytes("\r\n\r\n");
                // Stopping at Count minus 3 keeps i+j inside the list. For a 10-byte response, the
                // last start checked is index 6, which covers bytes 6 to 9.
                for (int i = 0, count = response.Count - end.Length + 1; i < count; ++i)
                {
                    if (response[i] == end[0])
                    {
                        bool matches = true;
                        for (int j = 0; j < end.Length; ++j)
                        {
                            if (response[i + j] != end[j])
                            {
                                matches = false;
                                break;
                            }
                        }
                        if (matches)
                        {
                            // Keeps the bytes after the separator. For example, with the separator
                            // at i=20 in 50 bytes, the body is the 26 bytes starting at index 24.
                            // With no separator, the whole response is kept.
                            response = response.GetRange(i + end.Length, response.Count - end.Length - i);
                            break;
                        }
                    }
                }
                lock (this.result)
                {
                    this.result = response.ToArray();
                }
            }
            lock (HttpRequest.allClients)
            {
                HttpRequest.allClients.Remove(client);
            }
        }
        catch (Exception e)
        {
            // Closes the connection and rethrows, so the retry loop records the error.
            lock (HttpRequest.allClients)
            {
                HttpRequest.allClients.Remove(client);
            }
            client.Close();
            throw e;
        }
        client.Close();
    }

    /// <summary>
    /// Polled by callers, typically every frame, because the work happens on the worker thread.
    /// </summary>
    bool IHttpRequest.isDone
    {
        get
        {
            lock (this.handle)
            {
                return this.done;
            }
        }
    }
    string IHttpRequest.error
    {
        get
        {
            lock (this.errorMessage)
            {
                return this.errorMessage;
            }
        }
    }
    byte[] IHttpRequest.bytes
    {
        get
        {
            lock (this.result)
            {
                return this.result;
            }
        }
    }

    /// <summary>
    /// Does nothing, so disposing does not stop the worker thread.
    /// </summary>
    void IDisposable.Dispose()
    {
    }
}
