/*
 * An equipment slot that also shows the item's minimum level.
 */
using Game.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Inventory
{
	public class EquipmentSlotWithLevel : EquipmentSlot
	{
		[SerializeField] private Text minLevelText;

		public override void Build(ItemSettings item, bool empty, int lockedState = -1, bool forceBuildEmpty = false)
		{
			base.Build(item, empty, lockedState, forceBuildEmpty);

			// With no item, the level label keeps its previous text.
			if(item == null)
			{
				return;
			}

			if (minLevelText != null)
			{
				// MinLvl counts from zero, so 0 shows as "1".
				minLevelText.text = (item.MinLvl + 1).ToString();
			}
		}
	}
}
