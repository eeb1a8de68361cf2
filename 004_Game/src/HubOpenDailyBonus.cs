/*
 * Instantiates the daily bonus window prefab on click and plays the click sound. Clicks are
 * ignored during a state switch or while an event window is showing.
 */
using UI;
using UnityEngine;
using UnityEngine.EventSystems;

public sealed class HubOpenDailyBonus : MonoBehaviour, IPointerClickHandler
{
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (StateManager.IsSwitching || BaseWindow.IsEventWindowShowing())
            return;
        var instance = Object.Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.dailyBonus);
        SoundClick.Play();
    }
}
