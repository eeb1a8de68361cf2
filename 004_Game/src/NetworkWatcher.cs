/*
 * Reacts to network events with dialogs. A lost connection opens a no-connection window, which a
 * regained, ready connection or a change of authorization closes. A server error cancels PvP
 * loading when that is the current state. Subscribe attaches the handlers, and each call attaches
 * them again. lastWindow and isWindowOpen track the single open warning, and NeedWindow controls
 * whether new warnings appear outside online games.
 */
using Battle;
using Protocol;
using Protocol.Generated.Client;
using Protocol.Generated.Server;
using UI;
using UI.DialogWindows;
using UI.DialogWindows.ScreenspaceNoti;
using UnityEngine;
using UnityEngine.Events;

internal static class NetworkWatcher
{
    /// <summary>
    /// Waits for the start of the Hub state, then unsubscribes itself and shows the localized
    /// server error dialog once.
    /// </summary>
    private class StateSubscriber : Elsarex.Framework.ISubscriber<StateChangeData, StateManager.State>, StateManager.ISubscriber
    {
        void Elsarex.Framework.ISubscriber<StateChangeData, StateManager.State>.Event(StateChangeData eventData, StateManager.State eventId)
        {
            if(eventId != StateManager.State.Hub) return;

            if(eventData.Event != StateManager.StateEvent.Start) return;

            StateManager.UnSubscribe(this, StateManager.State.Hub);

            ShowInternalErrorText();
        }
    }

    /// <summary>
    /// Starts with an empty handler so it can be raised without a null check.
    /// </summary>
    public static event UnityAction WarningClosed = delegate{};

    private const string TITLE_KEY = "server error title";
    private const string TEXT_KEY = "server error text";

    private static bool isWindowOpen = false;
    /// <summary>
    /// Outside online games a warning opens only while this is true; showing one resets it to
    /// false.
    /// </summary>
    public static bool NeedWindow {get; set;}
    private static Dialog lastWindow = null;

    public static void Subscribe()
    {
        Network.OnConnection     += OnConnection;
        Network.OnAuthorizedChanged += OnAuthorizedChanged;
        Network.OnServerError    += OnServerError;
    }

    public static void OnServerError(bool tryLater)
    {
        var loadingPvP = StateManager.Current as LoadingPvP;

        if(loadingPvP != null)
        {
            ((Match3.Game.Interfaces.ILoadingPvP)loadingPvP).CancelledByServer(true);
        }
    }

    public static void OnConnection(bool connection)
    {
        if (connection)
		{
		    if (Network.Ready && (lastWindow != null))
			{
				lastWindow.Close();
                lastWindow = null;
            }
            return;
        }

        if (lastWindow != null)
        {
            return;
        }

        // In an online game the warning shows regardless of isWindowOpen and NeedWindow.
        if((SingletonBehaviour<Battle.Game>.Instance == null || !(SingletonBehaviour<Battle.Game>.Instance is Battle.GameOnline))
           && (isWindowOpen || !NeedWindow))
        {
            Debug.LogWarning("NetworkWatcher: No connection warning already shown");
            return;
        }

        // No warning is shown during PvP loading or in a fake PvP game.
        if(StateManager.CurrentState == StateManager.State.LoadingPvP ||
           SingletonBehaviour<Battle.Game>.Instance is Battle.GameOnlineFakePvP)
        {
            return;
        }

        lastWindow = GameObject.Instantiate(WindowPrefabs.Instance.noConnectionWindowPrefab) as Dialog;
        lastWindow.Show();
        // Closing the window by any path clears the state and raises WarningClosed.
        lastWindow.Closing += () => {
            isWindowOpen = false;
            WarningClosed();
            lastWindow = null;
        };

        isWindowOpen = true;
        NeedWindow = false;
    }

    private static void OnAuthorizedChanged(bool authorized)
    {
        if(Network.Ready && (lastWindow != null))
        {
            lastWindow.Close();
            lastWindow = null;
        }
    }

    private static void ShowInternalErrorText()
    {
        string title;
        string message;

        Localization.Localizer.Instance.LocalizeAndFormat(TITLE_KEY, out title);
        Localization.Localizer.Instance.LocalizeAndFormat(TEXT_KEY, out message);

        var window = GameObject.Instantiate(WindowPrefabs.Instance.textDialogPrefab) as TextDialog;
        window.Show(title, message);
    }
}
