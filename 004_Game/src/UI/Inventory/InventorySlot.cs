/*
 * Single inventory cell. Build fills it from an item's settings, or as an empty cell when the item
 * is null, shows the equipped plate when the player has the item equipped, and remembers the
 * owning screen and the cell index. A click, real or simulated, asks that screen to select the
 * index.
 */
using Game.Settings;
using Local;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Inventory
{
	public sealed class InventorySlot : EquipmentSlotWithLevel, IPointerClickHandler
	{
		[System.NonSerialized]
		private InventoryScreen screen;

		[System.NonSerialized]
		private int index;

		[SerializeField]
		private Image toner;

		[SerializeField]
		private GameObject equippedPlate;

		public Image ItemIcon
		{
			get
			{
				return itemIcon;
			}
		}

		public void Build(InventoryScreen screen, ItemProgress item, int index)
		{
			if (item != null)
			{
				base.Build(item.Settings, false, -1, false);
				if (equippedPlate != null)
				{
					equippedPlate.SetActive(PlayerProgress.Instance.IsItemEquipped(item));
				}
			}
			else
			{
				base.Build(null, true, -1, false);
				if (equippedPlate != null)
				{
					equippedPlate.SetActive(false);
				}
			}

			this.index = index;
			this.screen = screen;

			if (toner != null)
			{
				// The toner is shown only on filled cells; SetTonerActive can override this
				// afterwards.
				toner.gameObject.SetActive(!isEmpty);
			}
		}

		public void SetTonerActive(bool active)
		{
			if (toner != null)
			{
				toner.gameObject.SetActive(active);
			}
		}

		public void SimulateClick()
		{
			// Empty cells, cells not yet built and negative indices ignore clicks, so no sound
			// plays either.
			if (!isEmpty && screen != null && index > -1)
			{
				screen.SelectItem(index);
                SoundClick.Play();
			}
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
            SimulateClick();
		}
	}
}
