/*
 * Starts social account authentication when the button is clicked, unless a state switch is in
 * progress.
 */
using UnityEngine.EventSystems;
using Socials;

internal class BindAccountButton : UnityEngine.MonoBehaviour, IPointerClickHandler
{
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (StateManager.IsSwitching)
        {
            return;
        }
        SocialController.Instance.Athenticate();
    }
}
