/*
 * Opens a new settings window on click, except while a state switch is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HubSettingsButton : MonoBehaviour, IPointerClickHandler
{
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (StateManager.IsSwitching) 
            return;

        Instantiate(UI.WindowPrefabs.Instance.settingsPrefab);
    }
}
