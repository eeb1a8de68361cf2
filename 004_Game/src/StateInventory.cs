/*
 * Shows the inventory screen as a game state: OnActivate instantiates a new screen under this
 * state and OnDeactivate destroys it and saves progress. Back returns to the hub only when no
 * window is open.
 */
using UI.Inventory;
using UnityEngine;

public sealed class StateInventory : StateAbstract
{
	[SerializeField]
	private InventoryScreen screen;

	private InventoryScreen screenObject;

	public override bool IsCanShowUpdateAlert
	{
		get
		{
			return true;
		}
	}

	public override void OnActivate()
	{
		// Without a prefab there is nothing to show, so the state falls back to the hub.
		if (screen == null)
		{
			Debug.LogWarning("StateInventory.screen prefab is null!");
			StateManager.SetState(StateManager.State.Hub, false);
			return;
		}
		screenObject = Object.Instantiate(screen);
		screenObject.transform.SetParent(base.transform, false);
		screenObject.transform.localPosition = Vector3.zero;
		screenObject.Show();
	}

	public override void OnDeactivate()
	{
		if (screenObject != null)
		{
			Object.Destroy(screenObject.gameObject);
			screenObject = null;
			Local.PlayerProgress.Instance.Save();
		}
	}

	public override void BackButtonClicked()
	{
		// Back is ignored while any BaseWindow is open, so closing a window does not also leave
		// the screen.
		if (UI.BaseWindow.AllWindows.Count == 0)
		{
			screenObject.BlockGUI();
			StateManager.SetState(StateManager.State.Hub, false);
		}
	}
}
