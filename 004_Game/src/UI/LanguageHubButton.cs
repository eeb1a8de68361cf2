/*
 * Hub button that switches the game language and then sets the state manager to the hub state.
 * Clicks are ignored while a state switch is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UI.DialogWindows;
using Localization;
using InApps;

namespace UI
{
    class LanguageHubButton : MonoBehaviour, IPointerClickHandler
    {
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (StateManager.IsSwitching)
                return;
            // The language code is the name of the currently selected UI object, so each button
            // must be named with a code the localizer accepts, such as EN or RU.
            var language = EventSystem.current.currentSelectedGameObject.name;
            SetLanguage(language);
        }
        public void SetLanguage(string language)
        {
            Localizer.Instance.SetLanguage(language);
            StateManager.SetState(StateManager.State.Hub, true);
        }

    }
}
