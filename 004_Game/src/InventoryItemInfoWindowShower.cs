/*
 * Opens an inventory item info window when this object is clicked. It uses the base and local item
 * data stored earlier by SetItem.
 */
using Localization;
using System;
using UI.Inventory;
using UI;
using Local;

using UnityEngine;
using UnityEngine.EventSystems;

public class InventoryItemInfoWindowShower : MonoBehaviour, IPointerClickHandler
{
	[NonSerialized]
	Game.Settings.ItemSettings baseItem;

	[NonSerialized]
	Local.ItemProgress localItem;

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
    {
        // A click does nothing until at least one of the two items has been set. Either one may
        // still be null when it is passed to Build.
        if (baseItem != null || localItem != null)
        {
            InventoryItemInfoWindow window = GameObject.Instantiate(WindowPrefabs.Instance.inventoryItemInfoWindow) as InventoryItemInfoWindow;
            window.Build(baseItem, localItem);
        }
	}

	public void SetItem (Game.Settings.ItemSettings itemBase, Local.ItemProgress itemLocal) {
        baseItem = itemBase;
        localItem = itemLocal;
    }
}
