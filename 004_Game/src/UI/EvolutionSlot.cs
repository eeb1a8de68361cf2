/*
 * Shows one slot of an item-type layout. Awake hides all five indicator objects. Build then shows
 * the lock when the inventory has no entry at slotIndex; otherwise it shows the frame plus the
 * weapon, armor or special indicator for the type stored there.
 */
using UnityEngine;
using Game;
using Game.Common;
using Game.Settings;
using HAPClient;

namespace UI
{
	public class EvolutionSlot : MonoBehaviour
	{
		[SerializeField]
		private int slotIndex;

		[Header("Slot types")]

		[SerializeField]
		private GameObject frame;

		[SerializeField]
		private GameObject armor;

		[SerializeField]
		private GameObject weapon;

		[SerializeField]
		private GameObject item;

		[SerializeField]
		private GameObject locked;


		private void Awake()
		{
			frame.SetActive (false);
			armor.SetActive (false);
			weapon.SetActive (false);
			item.SetActive (false);
			locked.SetActive (false);
		}

		public void Build(ItemSettings.ItemType[] inventory)
		{
			// Example: with 2 entries and slotIndex 2, 1 < 2, so the slot is locked.
			if (inventory.Length - 1 < slotIndex) {
				locked.SetActive (true);
				return;
			}

			// Build only turns objects on, so the hidden starting state comes from Awake. A None
			// entry shows the frame alone.
			frame.SetActive (true);

			switch(inventory[slotIndex])
			{
			case ItemSettings.ItemType.None: break;
			case ItemSettings.ItemType.Weapon: weapon.SetActive (true); break;
			case ItemSettings.ItemType.Armor: armor.SetActive (true); break;
			case ItemSettings.ItemType.Special: item.SetActive (true); break;
			}
		}
	}
}
