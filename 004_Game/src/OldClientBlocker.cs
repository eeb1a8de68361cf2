/*
 * Blocks play when the client build is older than the last known server version. The server
 * version is cached and persisted through the project's PlayerPrefs wrapper. Each assignment
 * schedules CheckVersion on the live instance, which disconnects and enables the component on a
 * mismatch. Update then waits for an allowed, settled state, clears all windows and switches to
 * Hub. Once Hub is reached it opens the blocking window, and after that the window listener
 * destroys any other window that opens.
 */
using UnityEngine;
using HAPClient;
using HAPClient.Progress;
using UI;
using System;
using System.Collections.Generic;

public sealed class OldClientBlocker : MonoBehaviour, BaseWindow.IWindowsStateListener
{
    private const string PREFS_SERVER_VER = "SERVER_VERSION";
    /// <summary>
    /// The state check in Update requires every bit of the current state to lie inside this set.
    /// </summary>
    private const StateManager.State ALLOWED_STATES = StateManager.State.Loading | StateManager.State.Hub | StateManager.State.Map | StateManager.State.BattleReward | StateManager.State.BattleRewardPvP | StateManager.State.BattleRewardEventPvP;

    private static OldClientBlocker instance;
    private static string cachedServerVersion = null;

    [SerializeField]
    private BlockingWindow blockWindowPrefab;

    private bool notActualVersionReceived;
    private BlockingWindow activeBlockWindow;

    public static string ServerVersion
    {
        get
        {
            // An empty cached value forces a re-read, so an empty stored version is looked up
            // again on every access.
            if (string.IsNullOrEmpty(cachedServerVersion))
            {
                cachedServerVersion = PlayerPrefs.GetString(PREFS_SERVER_VER);
            }
            return cachedServerVersion;
        }
        set
        {
            if (value != cachedServerVersion)
            {
                PlayerPrefs.SetString(PREFS_SERVER_VER, cachedServerVersion = value);
                PlayerPrefs.Save();
            }

            // Runs even when the value is unchanged. The check waits until an instance has awoken.
            Coroutiner.InvokeAfter(() => instance != null, () => instance.CheckVersion());
        }
    }

    public static bool IsActualVersion
    {
        get
        {
            string serverVersion = ServerVersion;
            if (string.IsNullOrEmpty(serverVersion))
                return true;

            string clientVersion = Constants.BUILD_CONFIG.ClientVersionFull;
            if (string.IsNullOrEmpty(clientVersion))
            {
                Debug.LogError("client version is null or empty");
                return false;
            }

            string[] serverVersionArray = serverVersion.Split('.');
            string[] clientVersionArray = clientVersion.Split('.');

            // Compares at most the first three dot-separated parts and stops at the shorter array.
            // Client 1.4.2 against server 1.5.0 is old at the second part. Client 1.4 against
            // server 1.4.9 counts as actual, because only two parts are compared.
            for (int i = 0, minLength = Mathf.Min(3, Mathf.Min(serverVersionArray.Length, clientVersionArray.Length)); i < minLength; i++)
            {
                int server;
                if (!int.TryParse(serverVersionArray[i], out server))
                {
                    Debug.LogErrorF("server version is not valid: {0}", serverVersion);
                    return true;
                }

                int client;
                if (!int.TryParse(clientVersionArray[i], out client))
                {
                    Debug.LogErrorF("client version is not valid: {0}", clientVersion);
                    return false;
                }

                if (client < server)
                {
                    Debug.LogWarningF("client version: {0} vs server version = {1}", clientVersion, serverVersion);
                    return false;
                }
                else if (client > server)
                {
                    Debug.LogWarningF("client version: {0} vs server version = {1}", clientVersion, serverVersion);
                    return true;
                }
            }

            return true;
        }
    }

    private void CheckVersion()
    {
        if (!IsActualVersion)
        {
            notActualVersionReceived = true;
            // Enabling the component is what lets Update run, since Awake starts it disabled.
            enabled = true;

            ClientBase<ClientProgress>.Instance.Disconnect(false, false);
        }
    }

    private void Awake()
    {
        instance = this;

        enabled = false;
        CheckVersion();

        BaseWindow.AddWindowsStateListener(this);
    }

    private void Update()
    {
        if (activeBlockWindow == null && notActualVersionReceived && !StateManager.IsSwitching && (StateManager.CurrentState & ALLOWED_STATES) == StateManager.CurrentState)
        {
            // Destroys windows while iterating a copy of the list, in reverse order.
            Stack<BaseWindow> allWindows = new Stack<BaseWindow>(BaseWindow.AllWindows);
            foreach (BaseWindow bw in allWindows)
            {
                Destroy(bw.gameObject);
            }

            StateManager.SetState(StateManager.State.Hub, false);

            // The block window is only created after the switch to Hub has finished. Because of
            // that, the null check on activeBlockWindow does not stop Update from running again;
            // disabling the component below does.
            Coroutiner.InvokeAfter(() => !StateManager.IsSwitching && StateManager.CurrentState == StateManager.State.Hub, () => activeBlockWindow = Instantiate(blockWindowPrefab));

            enabled = false;
            // Clearing instance makes later ServerVersion assignments wait for a new instance
            // instead of checking this one again.
            instance = null;

            ISystemMessagesReceiver messagesReceiver = ClientBase<ClientProgress>.Instance;
            messagesReceiver?.ReceivedNewClientVersion(ServerVersion);
        }
    }

    void BaseWindow.IWindowsStateListener.NewWindowOpened(BaseWindow window)
    {
        if (activeBlockWindow != null && window != null && window != activeBlockWindow)
        {
            // The delayed destroy runs on the shared coroutine host and skips a window that was
            // already destroyed during the 0.1 s wait.
            Coroutiner.StartCoroutine(CloseWindowAfterDelay(window));
        }
    }

    void BaseWindow.IWindowsStateListener.WindowClosed(BaseWindow window)
    {
    }

    private System.Collections.IEnumerator CloseWindowAfterDelay(BaseWindow window)
    {
        yield return new WaitForSeconds(0.1f);
        if (window != null)
        {
            Destroy(window.gameObject);
        }
    }
}
