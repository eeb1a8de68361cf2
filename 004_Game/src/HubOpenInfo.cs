/*
 * Instantiates the player info window prefab on click and plays the click sound. Clicks are
 * ignored during a state switch or while an event window is showing.
 */
using UI;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class HubOpenInfo : MonoBehaviour, IPointerClickHandler {
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
        if (StateManager.IsSwitching || BaseWindow.IsEventWindowShowing())
            return;
        var instance = Object.Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.playerInfo);
        SoundClick.Play();
    }
}
