/*
 * Opens the game's store page through Application.OpenURL whenever the player clicks the UI
 * element this component sits on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ProgramUpdateURLOpen : MonoBehaviour, IPointerClickHandler {

	#region IPointerClickHandler implementation

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		Application.OpenURL (Constants.AppLinkInStore);
	}

	#endregion
}
