/*
 * Opens a battle settings window from a prefab when clicked, as long as a session exists and is
 * not over. In a battle state it registers as a back-button listener, and Clicked opens the window
 * or closes the one it already holds.
 */
using Game.Battle;
using Game.Common;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// TEMP gui
/// </summary>
public class TempBattleSettingsButton : MonoBehaviour, IPointerClickHandler, StateBattle.IBackButtonListener
{
	private SimpleWindow window;

	private void Start()
	{
		if (StateManager.Current is StateBattle)
		{
			(StateManager.Current as StateBattle).AddBackButtonListener(50, this);
		}
	}

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData) 
	{
		if (Session.Instance != null && !Session.Instance.IsOver)
		{
			window = Instantiate(WindowPrefabs.Instance.battleSettingsPrefab);
		}
	}

    public void Clicked()
    {
        if (Session.Instance.IsOver) return;

        // Unity's equality treats a destroyed window as null, so once the window has closed the
        // next call opens a new one.
        if (window == null)
        {
            window = Instantiate(WindowPrefabs.Instance.battleSettingsPrefab);
        }
        else
        {
            window.Close();
        }
    }
}
