/*
 * Authenticates the client over HTTP and stores the result in AuthData. Auth clears AuthData and
 * starts a coroutine that builds a form from the stored player id, the platform and the client
 * version, plus the social user id when signed in. It posts the form through AsyncHttpRequest on a
 * worker thread and polls it once per frame. The reply packet is scanned for an auth response, a
 * new-version notice or internal errors. onAuth is invoked on every exit path, so callers read
 * AuthData afterwards and treat null as failure.
 */
using System;
using System.Net;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Collections.Specialized;
using System.Security.Principal;

using System.Threading;
using Protocol;
using HAPClient;

namespace HAPClient
{
    public static class ClientAuth
    {
        public static Protocol.AuthResponse AuthData
        {
            get; 
            set;
        }

        public static void Auth(Action onAuth)
        {
            ClientAuth.AuthData = null;

            Coroutiner.StartCoroutine(AuthRoutine(onAuth));
        }

        private static IEnumerator AuthRoutine(System.Action onAuth)
        {
			var form = new NameValueCollection();

            if (ClientCredentialsStorage.HasPlayerId)
                form.Add("PlayerId", ClientCredentialsStorage.PlayerId);
            
            form.Add("Platform", 256.ToString());
            form.Add("Version", HAPConfig.ClientVersion);
			if (Socials.SocialController.Instance.Authenticated)
			{
				Debug.LogF("Auth on server with PlatformPlayerId = {0}", Socials.SocialController.Instance.SocialUserId);
				form.Add("PlatformPlayerId", Socials.SocialController.Instance.SocialUserId);

                HAPClient.Progress.GPGCloudProgress.Instance.CheckForOlderGameStateInCloud();
			}
			else
			{
				UnityEngine.Debug.Log("Auth on server without PlatformPlayerId");
			}
            // The stored attribution string, empty by default, is escaped and appended to the auth
            // address.
            var conversionUTM = System.Uri.EscapeUriString(UnityEngine.PlayerPrefs.GetString(Analytics.AnalyticsController.PREFS_APPSFLYER_CONVERSION, string.Empty));

            var request = new AsyncHttpRequest(HAPConfig.AUTH_ADDRESS + conversionUTM, form);
            // Yielding null checks once per frame, so the Unity thread is not blocked while the
            // worker runs.
            while (!request.IsDone)
				yield return null;
			
            // Error starts as an empty string, so only an exception on the worker makes it
            // non-empty.
            if (!string.IsNullOrEmpty(request.Error))
            {
                Debug.LogErrorF("Can't auth on server: {0}", request.Error);
                onAuth();
                yield break;
            }
            
            var packet = request.Packet;
            if (!packet.IsValid)
            {
                UnityEngine.Debug.LogError("Can't auth on server: not valid packet received");
                onAuth();
                yield break;
            }

            foreach (var message in packet.Messages)
            {
                UnityEngine.Debug.Log("ClientAuth -> Handle " + message.GetType().Name + " " + Logger.MessageToJson(message));
                var response = message as Protocol.AuthResponse;
                if (response != null)
                {
                    ClientAuth.AuthData = response;
                    // AuthData is set before the error check and cleared again on failure, so it
                    // stays non-null only for a successful response.
                    if (response.errno != AuthResponse.Error.Success)
                    {
                        Debug.LogErrorF("Can't auth on server - error code = {0}", response.errno);
                        ClientAuth.AuthData = null;
                    }
                    else
                    {
                        // An existing stored player id is kept; the server's id is saved only when
                        // none is stored yet.
                        if (!ClientCredentialsStorage.HasPlayerId)
                            ClientCredentialsStorage.UpdatePlayerId(response.PlayerId);
                    }

                    break;
                }

                // A new-version notice ends the scan without setting AuthData.
                if (message is NewVersionAvailable)
                {
                    HandlerNewVersionAvailable.ReceivedNewVersion((message as NewVersionAvailable).Version);
                    break;
                }

                if (message is InternalError)
                    Debug.LogErrorF("Can't auth on server: InternalError: \"{0}\"", (message as InternalError).Error);
            }
            onAuth.Invoke();
        }

        /// <summary>
        /// Posts the form on a dedicated thread and exposes completion, packet and error for
        /// polling. The main thread must read Packet or Error only after IsDone turns true.
        /// </summary>
        private sealed class AsyncHttpRequest
        {
            public AsyncHttpRequest(string address, NameValueCollection pairs)
            {
                var thread = new Thread(state =>
                {
                    try
                    {
                        var client = new System.Net.WebClient();
                        var bytes = client.UploadValues(address, pairs);
                        if (bytes.Length < 6)
                            throw new Exception("Can't auth on server: not valid packet received");
                        // The reply is framed as one version byte that must be 2, a four-byte
                        // big-endian payload length, then the payload. For example, 02 00 00 00 03
                        // followed by three bytes gives size 3 and copies bytes 5 to 7. A length
                        // larger than the data makes Array.Copy throw, and the exception is stored
                        // in error.
                        if (bytes[0] != 2)
                            throw new Exception(string.Format("Can't auth on server: unsupported packet version = {0}", bytes[0]));
                        var size = ((uint)bytes[1]) << 24 | ((uint)bytes[2]) << 16 | ((uint)bytes[3]) << 8 | ((uint)bytes[4]);
                        var source = new byte[size];
                        Array.Copy(bytes, 5, source, 0, size);
                        this.packet = new Protocol.Packet(source);
                    }
                    catch(Exception e)
                    {
                        this.error = e.ToString();
                    }
                    // isDone is volatile and set after the packet or error is written, so once the
                    // poller sees it true that result is in place.
                    this.isDone = true;
                });
                thread.Start();
            }

            public bool IsDone
            {
                get { return this.isDone; }
            }

            public Packet Packet
            {
                get { return this.packet; }
            }

            public string Error
            {
                get { return this.error; }
            }

            private volatile bool isDone;
            private Packet packet;
            private string error = string.Empty;
        }
    }
}
