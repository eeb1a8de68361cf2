/*
 * A pointer-click target on a MonoCached object; its click handler has an empty body.
 */
using Elsarex.Framework;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// TEMP gui
/// </summary>
public class TempSettingsCloseButton : MonoCached, IPointerClickHandler
{
	void IPointerClickHandler.OnPointerClick (PointerEventData eventData) 
	{
	}
}
