/*
 * Debug state that logs its activation and deactivation by type name. It draws an on-screen button
 * that switches to the inspector-chosen newState, and the back button returns to the hub.
 */
using UnityEngine;

public class StateHubTest: StateAbstract
{
    [SerializeField]
    protected StateManager.State newState;

	public override void OnActivate ()
	{
        Debug.Log(this.GetType().Name+" is started");
	}
	
	public override void OnDeactivate ()
	{
        Debug.Log(this.GetType().Name + " is ended");
	}

    
    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 300, 100), "this: "+this.GetType().Name+" set: "+ newState.ToString()))
        {
            StateManager.SetState(newState, false, 0f);
        }
    }
    
    public override void BackButtonClicked()
    {
        StateManager.SetState(StateManager.State.Hub, false, 0f);
    }

    public override bool IsCanShowUpdateAlert
    {
        get { return true; }
    }
}
