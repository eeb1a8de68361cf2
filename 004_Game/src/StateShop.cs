/*
 * Shop game state. If no store window is assigned when the state activates, it logs a warning and
 * switches back to the Hub. When the state deactivates, it destroys the window's game object.
 */
using UI.CurrencyStore;
using UnityEngine;

public sealed class StateShop : StateAbstract
{
    [SerializeField] CurrencyStoreWindow screen;

    public override void OnActivate()
    {
        if (screen == null)
        {
            Debug.LogWarning("StateShop.screen prefab is null!");
            StateManager.SetState(StateManager.State.Hub, false);
        }
    }

    public override void OnDeactivate()
    {
        if (screen != null)
        {
            Object.Destroy(screen.gameObject);
        }
    }
}
