/*
 * Shows a reward item in an equipment slot with a check mark; a checked item's icon turns gray,
 * and a null item leaves the base slot unbuilt while still updating the check mark.
 */
using Game.Settings;
using UI.Inventory;
using UnityEngine;

public sealed class InventorySlotReward : EquipmentSlotWithLevel
{
	[SerializeField]
	private GameObject checkMark;

	public void Build(ItemSettings item, bool isChecked,  int lockedState = -1)
	{
		if (item != null)
		{
			base.Build(item, false, lockedState, false);
		}

		if (checkMark != null)
		{
			checkMark.SetActive(isChecked);
			if (isChecked && itemIcon != null)
			{
				itemIcon.color = Color.gray;
			}
		}
	}
}
