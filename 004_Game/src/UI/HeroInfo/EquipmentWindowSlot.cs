/*
 * Shows one row of the equipment list. Build fills the row from an ItemSlotInfo: base slot
 * visuals, lock state and reason text, name, effect info, and owner details. Start connects the
 * icon and equip buttons, which call back into the window that built the row. Clicking equip on an
 * unlocked row passes the item to AddOrRemoveItem and closes the window; a locked row opens an
 * info dialog.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.Settings;
using Localization;

namespace UI.HeroInfo
{
	public class EquipmentWindowSlot : UI.Inventory.EquipmentSlot
	{
		[NonSerialized]
		private EquipmentWindow window;

		[NonSerialized]
		private EquipmentWindow.ItemSlotInfo item;

		[NonSerialized]
		private bool isEquipped;


		[SerializeField]
		private Text unlockLevelText;

		[SerializeField]
		private Text buttonText;

		[SerializeField]
		private Text nameText;

		[SerializeField]
		private Button iconButton;

		[SerializeField]
		private Button equipButton;

		[SerializeField]
		private Image bonusIcon;

		[SerializeField]
		private Text bonusText;

		[SerializeField]
		private Text ownerPlaceText;

		[SerializeField]
		private Text ownerNameText;

		[SerializeField]
		private Image ownerAvatarImage;

		[SerializeField]
		private GameObject[] unlockedObjects;

		[SerializeField]
		private GameObject[] lockedObjects;


		public void Build(EquipmentWindow window, EquipmentWindow.ItemSlotInfo item, bool isLockedByLevel, bool isLockedByPage)
		{
			if (item == null)
			{
				Debug.LogError("Build failed : Argument 'item' is null");
				return;
			}

			// Window and item are stored even when the inherited isEmpty flag then causes an early
			// return, which leaves all texts unchanged.
			base.Build(item.Item.Settings, false);

			this.window = window;

			this.item = item;
			isEquipped = item.IsEquipped;
			if (isEmpty)
			{
				return;
			}

			isLocked = isLockedByLevel || isLockedByPage;
			if(isLocked)
			{
				this.BuildLocked();
			}

			// If both locks apply, the level requirement text is shown.
			if (isLockedByLevel)
			{
				// The shown level is one above MinLvl; for example, MinLvl 4 is displayed as 5.
				Localizer.LocalizeAndShow(unlockLevelText, "requires level", item.Item.Settings.MinLvl + 1);
			}
			else if(isLockedByPage)
			{
				Localizer.LocalizeAndShow(unlockLevelText, "requires unlock page");
			}
			else
			{
				Localizer.LocalizeAndShow(unlockLevelText, item.Item.Settings.Description);
			}

			Localizer.LocalizeAndShow(nameText, item.Item.Settings.ItemName);
			SetLocked(isLocked);
			if(buttonText != null)
			{
				// The label appears only on an unlocked, equipped row; otherwise the label's
				// parent object is hidden.
				if(!isLocked && isEquipped)
				{
					Localizer.LocalizeAndShow(buttonText, "put off item");
				}
				else
				{
					buttonText.transform.parent.gameObject.SetActive(false);
				}
			}

			Inventory.ItemUtility.SetItemEffectInfo(bonusIcon, bonusText, item.Item);

			// Setup Owner Info
			if (item.Owner != null)
			{
				Localizer.LocalizeAndShow(ownerNameText, item.Owner.Settings.ItemName);
				Localizer.LocalizeAndShow(ownerPlaceText, item.IsOwnerInSquad ? "squad_hero" : "collection_hero");
				ownerAvatarImage.sprite = GameObjectsImagesUtils.LoadHeroIcon(item.Owner);
			}
		}


		private void OnIconClick()
		{
			if (window)
			{
				window.OpenEquipmentItemWindow(item.Item, isLocked);
			}
		}

		private void OnEquipButtonClick()
		{
			// A locked row opens an info dialog and does not change equipment.
			if (isLocked)
			{
				UnityEngine.Object.Instantiate<SimpleWindow>(WindowPrefabs.Instance.equipmentLockedInfoWindowDialog);
				return;
			}

			if (window && !isLocked)
			{
				window.AddOrRemoveItem(item);
				// The window closes right after the change, so its row views are never refreshed.
				window.Close();
			}
		}

		private void Start()
		{
			if (iconButton != null)
			{
				iconButton.onClick.AddListener(OnIconClick);
			}

			// iconButton is optional, but equipButton must be assigned.
			equipButton.onClick.AddListener(OnEquipButtonClick);
		}

		/// <summary>
		/// Each object is shown in one state and hidden in the other: unlockedObjects are active
		/// when unlocked, and lockedObjects are active when locked.
		/// </summary>
		private void SetLocked(bool locked)
		{
			for (int i = 0, count = unlockedObjects.Length; i < count; ++i)
			{
				unlockedObjects[i].SetActive(!locked);
			}

			for (int i = 0, count = lockedObjects.Length; i < count; ++i)
			{
				lockedObjects[i].SetActive(locked);
			}
		}
	}
}
