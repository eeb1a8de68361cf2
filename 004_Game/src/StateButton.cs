/*
 * Switches StateManager to the state set in the inspector when the button is clicked. Clicks are
 * ignored while IsClickBlocked is true. When destroyDestroyIfNotAvailable is set, Awake removes
 * the button if its target feature is not yet unlocked in PlayerProgress info. That check covers
 * Heroes, Inventory, Portal and Bank.
 */
using Local;
using UnityEngine;
using UnityEngine.EventSystems;

public class StateButton: MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private StateManager.State state = StateManager.State.Hub;
    [SerializeField] private bool destroyIfNotAvailable = true;

	/// <summary>
	/// Set from outside. While it is true, clicks are logged and dropped.
	/// </summary>
	public bool IsClickBlocked { get; set; }
	
    private void Awake()
    {
        if (destroyIfNotAvailable)
        {
            switch (state)
            {
                case StateManager.State.Heroes:
                    if (!PlayerProgress.Instance.Info.HeroesCollection)
                    {
                        // Unity destroys the object at the end of the frame. The return just ends
                        // Awake early.
                        Destroy(gameObject);
                        return;
                    }
                    break;
                case StateManager.State.Inventory:
                    if (!PlayerProgress.Instance.Info.Inventory)
                    {
                        Destroy(gameObject);
                        return;
                    }
                    break;
                case StateManager.State.Portal:
                    if (!PlayerProgress.Instance.Info.Portal)
                    {
                        Destroy(gameObject);
                        return;
                    }
                    break;
                case StateManager.State.Bank:
                    if (!PlayerProgress.Instance.Info.Bank)
                    {
                        Destroy(gameObject);
                        return;
                    }
                    break;
                // Any other state, such as the default Hub, keeps the button.
                default:
                    break;
            }
        }
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Logged before the block check, so blocked clicks also leave a trace.
        Debug.Log("StateButton.OnPointerClick(): "+StateManager.CurrentState+"->"+state);
        
        if (IsClickBlocked)
        {
            Debug.Log("Block click of button "+this, this);
            return;
        }
        StateManager.SetState(state);
    }
}
