/*
 * On click, unless a state switch is under way, creates a new language settings window from its
 * prefab. Each click adds another window.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    class SettingsButtonLanguage : MonoBehaviour, IPointerClickHandler
    {
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (StateManager.IsSwitching)
                return;
            Instantiate(WindowPrefabs.Instance.languageSettingsPrefab);
        }
    }
}
