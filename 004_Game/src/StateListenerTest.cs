/*
 * Debug listener that subscribes to every state in Awake and logs each state change, with its
 * event and the old and new state.
 */
using UnityEngine;
using Elsarex.Framework;

public class StateListenerTest : MonoCached, ISubscriber<StateChangeData, StateManager.State>
{
	#region ISubscriber implementation
    public void Event (StateChangeData eventData, StateManager.State eventId)
	{
        Debug.Log(string.Format("State changed. State {0} event {1}. OldState = {2} NewState = {3}", eventId, eventData.Event, eventData.OldState, eventData.NewState));
	}
	#endregion

    protected override void Awake()
    {
        base.Awake();
        StateManager.Subscribe(this, StateManager.State.All);
    }
}
