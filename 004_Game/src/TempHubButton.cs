/*
 * Handles taps on a hub button. With no lives left it shows the not-enough-lives dialog.
 * Otherwise, unless a state switch or loading screen is in progress, a Pvp button starts an online
 * battle and any other button opens the level map. Starting a battle registers a one-shot
 * subscriber that starts the battle state once it begins, then switches to LoadingPvP.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using Elsarex.Framework;
using Battle;

public class TempHubButton : Elsarex.Framework.MonoCached, IPointerClickHandler
{
    private enum TempButtonType
    {
        Pvp,
        Pve
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData) 
    {
        // The lives check runs first, so the dialog shows even when a switch or loading screen
        // would block the click.
        if (Local.PlayerProgress.Instance.Lifes < 1)
        {
            var dialog = Instantiate<UI.DialogWindows.NotEnoughLifes>(UI.WindowPrefabs.Instance.notEnoughLifesDialogPrefab) as UI.DialogWindows.NotEnoughLifes;
            if(dialog!=null)
                dialog.Show();
            return ;
        }

        Debug.Log("TempHubButton.OnPointerClick()");
        if(StateManager.IsSwitching)
        {
            Debug.LogWarning("TempHubButton.OnPointerClick() blocked by StateManager switching");
            return;
        }

        if(LoadingScreen.IsShowed)
        {
            Debug.LogWarning("TempHubButton.OnPointerClick() blocked by LoadingScreen");
            return;
        }

        switch(type)
        {
            case TempButtonType.Pvp: StartBattle(online: true ); break;
            // Any other value falls through to the Pve case.
            default:
            case TempButtonType.Pve: StateManager.SetState(StateManager.State.Map); break;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // A button whose activity is off in GameActivities.Current destroys itself before it can
        // be clicked.
        if(destroyIfNotAvailable)
        {
            switch(type)
            {
                case TempButtonType.Pve: 
                if(!GameActivities.Current.PvE)
                {
                    Destroy(gameObject);
                    return;
                } 
                break;

                case TempButtonType.Pvp: 
                if(!GameActivities.Current.PvP)
                {
                    Destroy(gameObject);
                    return;
                } 
                break;
            }
        }
    }

    private void StartBattle(bool online)
    {
        if(online)
        {
            NetworkWatcher.NeedWindow = true;
        }

        // Without authorization no subscriber is registered; NeedWindow is already set when
        // OnConnection(false) is called.
        if(online && !Network.Authorized)
        {
            NetworkWatcher.OnConnection(false);
            return;
        }

        // Static, so all buttons share it; its value is copied into the subscriber.
        isOnline = online;

        var subscriber = new BattleStart();
	    subscriber.isOnline = isOnline;
	    StateManager.Subscribe(subscriber, StateManager.State.Battle);

        if(online)
        {
            StateManager.SetState(StateManager.State.LoadingPvP);
        }
    }

    private static bool isOnline = false;

    [SerializeField] bool destroyIfNotAvailable = true;
    [SerializeField] TempButtonType type = TempButtonType.Pve;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812")]
    private class BattleStart : ISubscriber<StateChangeData, StateManager.State>, StateManager.ISubscriber
    {
        public bool isOnline;
        /// <summary>
        /// Reacts only to the Start event of the Battle state, then unsubscribes itself so the
        /// battle starts once.
        /// </summary>
        void ISubscriber<StateChangeData, StateManager.State>.Event(StateChangeData eventData, StateManager.State eventId)
        {
            if(eventId != StateManager.State.Battle) 
                return;

            if(eventData.Event != StateManager.StateEvent.Start) 
                return;

            var battle  = StateManager.Current as StateBattle;
	        battle.StartBattle(isOnline ? BattleController.Mode.Online : BattleController.Mode.Offline);
            StateManager.UnSubscribe(this, StateManager.State.Battle);
        }
    }

    private static IEnumerator GoToHub()
    {
        // Waits half a second, then switches to the hub only if not already there.
        yield return new WaitForSeconds(.5f);
        if(StateManager.CurrentState != StateManager.State.Hub)
        {
            StateManager.SetState(StateManager.State.Hub);
        }
    }
}
