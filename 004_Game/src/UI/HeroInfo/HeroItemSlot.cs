/*
 * Shows one equipment slot on the hero info screen, either empty with a placeholder icon for its
 * item type or filled with the item sprite and rarity. Build stores the window, type and index, so
 * a click on any child button asks that window to open the equipment view for this slot, unless
 * BlockGUI has blocked clicks.
 */
using Game.Settings;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Local;

using Elsarex.Framework;

namespace UI.HeroInfo
{
	public class HeroItemSlot : MonoCached
	{
		[NonSerialized]
		private HeroInfoWindow window;
		[NonSerialized]
		private bool isEmpty = true;
		[NonSerialized]
		private int index;
		[NonSerialized]
		private ItemSettings.ItemType type;
		[SerializeField]
		private List<GameObject> equipIcons = new List<GameObject>();
		[SerializeField]
		private List<GameObject> lockedEquipIcons = new List<GameObject>();
		[SerializeField]
		private Image itemIcon;
		[SerializeField]
		private Rarity rarity;

		[SerializeField]
		private GameObject unlockedDetailsGroup;

		private bool areButtonsBlocked;

		private static readonly Vector2 FRAME_SIZE = new Vector2(150, 150);


		public ItemSettings.ItemType Type
		{
			get { return type; }
		}


		public GameObject UnlockedDetails
		{
			get { return unlockedDetailsGroup; }
		}


		protected override void Awake()
		{
			base.Awake();

			// Passing true includes inactive children, so buttons hidden at Awake still get the
			// click handler.
			var buttons = GetComponentsInChildren<Button>(true).ToList();
			buttons.ForEach((button) => {
				button.onClick.AddListener(OnPointerClick);
			});
		}


		public void Build(HeroInfoWindow window, ItemSettings.ItemType type, ItemProgress item, int index)
		{
			this.type = type;
			isEmpty = (item == null) ? true : false;

			this.index = index;
			this.window = window;

			unlockedDetailsGroup.SetActive(true);

			// All placeholder icons are hidden first, so a slot rebuilt from empty to filled shows
			// none.
			equipIcons.ForEach((icon) => {
				icon.SetActive(false);
			});

			rarity.DisableAll();

			if (isEmpty == true)
			{
				equipIcons.ForEach((icon) => {
					// The placeholder is chosen by matching the GameObject's name to the item
					// type's enum name.
					icon.SetActive(type.ToString() == icon.name);
				});

				itemIcon.sprite = null;
				itemIcon.enabled = false;
			}
			else
			{
				itemIcon.enabled = true;
				// Item sprites load from Resources under items/ImageFileName; a missing file logs
				// an error and leaves the icon enabled with no sprite.
				string path = string.Format("{0}/{1}", "items", item.Settings.ImageFileName);
				itemIcon.sprite = Resources.Load<Sprite>(path);

				if (itemIcon.sprite == null)
				{
					Debug.LogError("Build failed : Sprite resource not found");
				}

				if (rarity != null)
				{
					rarity.Build(item.Settings.Rarity);
				}
			}
		}


		public void BuildLocked(ItemSettings.ItemType type)
		{
			lockedEquipIcons.ForEach((icon) => {
				icon.SetActive(type.ToString() == icon.name);
			});
		}


		public void OnPointerClick()
		{
			if (areButtonsBlocked)
			{
				return;
			}

			// Uses Unity's object truth test, so a destroyed window is skipped as well as an unset
			// one.
			if (window)
			{
				window.OpenEquipmentWindow(type, index);
			}
		}


		public void BlockGUI(bool block = true)
		{
			areButtonsBlocked = block;
		}
	}
}
