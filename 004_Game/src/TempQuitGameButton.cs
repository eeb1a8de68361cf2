/*
 * On click, asks ClientProgress to sync progress with the cloud, then calls Application.Quit.
 */
using HAPClient.Progress;

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// TEMP gui
/// </summary>
public sealed class TempQuitGameButton : MonoBehaviour, IPointerClickHandler
{
	void IPointerClickHandler.OnPointerClick (PointerEventData eventData) 
	{
        ClientProgress.Instance.SyncProgressWithCloud();
		Application.Quit();
	}
}
