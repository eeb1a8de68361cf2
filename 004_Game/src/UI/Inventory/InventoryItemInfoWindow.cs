/*
 * A confirm dialog showing an item's details: class flags, rarity frame, type icon, localized name
 * and description, image and effect info, plus optional hero portraits used in a transition. Build
 * accepts settings, progress or both, and falls back to the progress record's settings when only
 * progress is given. While a treasury chest animation plays, the window cannot hide other windows,
 * and Build schedules hiding the current state after hideAfterAnimDelay. The other public methods
 * adjust the toner, the close button, the confirm button for portal use, and the button label.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Game.Settings;
using Local;
using Match3.Common;
using HAPClient;
using Match3;
using Localization;
using HAPClient.Progress;
using Game;
using UI.HeroInfo;
using Elsarex.Framework;
using UI.DialogWindows;

namespace UI.Inventory
{
	public class InventoryItemInfoWindow : ConfirmDialog
	{
		[SerializeField]
		protected Text titleText;

		[SerializeField]
		private List<HeroCollectionScreen.HeroClassFlags> flags;

		[SerializeField]
		private Rarity rarityFrame;

		[SerializeField]
		private List<Image> typeIcons;

		[SerializeField]
		private Image itemIcon;

		[SerializeField]
		private Text effectValueText;

		[SerializeField]
		private Image effectImage;

		[SerializeField]
		private Text itemDescriptionText;

		[SerializeField]
		private Canvas windowCanvas;

		[SerializeField]
		private GameObject closeButtonPanel;

		[SerializeField]
		private Text confirmButtonLabel;

		[SerializeField]
		private Image itemTransitionImage;

		[SerializeField]
		private Image heroTransitionImage;

		[SerializeField]
		private Image heroTransitionImage1;

		[SerializeField]
		private Image heroTransitionImage2;

		[SerializeField]
		private float hideAfterAnimDelay = 1.5f;

		[NonSerialized]
		private ItemSettings itemBase;

		[NonSerialized]
		private ItemProgress itemLocal;

		#region State management
		
		public override bool CanOverlapOtherWindows
		{
			get { return true; }
		}

		public override bool CanHideOtherWindows
		{
			// Uses TreasuryChestSlot's static animation flag, so the answer can change between
			// calls.
			get { return !TreasuryChestSlot.isAnimPlaying; }
		}

		protected override void DoAwake ()
		{
			base.DoAwake ();
		}
		
		#endregion
		
		#region Build
		public void Build(ItemSettings baseItem, ItemProgress localItem, HeroProgress hero = null)
		{
			// The delayed hide starts before the arguments are checked, so it still runs when
			// Build returns early.
			if (TreasuryChestSlot.isAnimPlaying == true)
				StartCoroutine (HideWindowsWithDelay ());

			this.itemBase = baseItem;
			this.itemLocal = localItem;

			// With both arguments null, nothing is rebuilt and the window keeps its previous
			// content.
			if (itemBase == null && itemLocal == null)
				return;

			if (itemBase == null && itemLocal.Settings != null) this.itemBase = itemLocal.Settings;// в редких случаях передаётся только локальный итем

			// Every flag is reset first so flags from an earlier item do not remain.
			flags.ForEach(flag => 
			            { 
				flag.SetHeroClass(HeroClass.None);
			});

			int idx = 0;
			// Walks the HeroClass values in enum order, skipping None and All, and fills flags
			// from index 0 for each class the item lists. Classes beyond flags.Count are dropped.
			// Example: an item with two classes and three flags sets flags 0 and 1, and flag 2
			// stays None.
			foreach(HeroClass classType in Enum.GetValues(typeof(HeroClass)))
			{
				switch(classType)
				{
				case HeroClass.None:
				case HeroClass.All: break;
				default: if(this.itemBase.Class.Contains(classType) && idx < flags.Count)
						flags[idx++].SetHeroClass(classType); break;
				}
			}
			
			rarityFrame.Build(this.itemBase.Rarity);
			
			typeIcons.ForEach(icon => 
			            { 
				icon.enabled = false;
			});
			
			int iconIdx = 0;
			// Weapon maps to icon 0, Armor to 1, Special and Soul to 2, and anything else to 0. An
			// index past the list leaves every icon hidden.
			switch(this.itemBase.Type)
			{
			case ItemSettings.ItemType.Weapon: iconIdx = 0;break;
			case ItemSettings.ItemType.Armor: iconIdx = 1;break;
			case ItemSettings.ItemType.Special: 
			case ItemSettings.ItemType.Soul: iconIdx = 2;break;
			default:iconIdx=0; break;
			}
			
			if(iconIdx < typeIcons.Count)
				typeIcons[iconIdx].enabled = true;
			
			Localizer.LocalizeAndShow(titleText, this.itemBase.ItemName);
			Localizer.LocalizeAndShow(itemDescriptionText, this.itemBase.Description);
			if ( confirmButtonLabel != null ) {
				Localizer.LocalizeAndShow ( confirmButtonLabel, "ok" );
			}
			
			itemIcon.sprite = GameObjectsImagesUtils.LoadItemImage(this.itemBase);


			if (itemTransitionImage != null) {
				// The transition image copies the sprite that was just loaded, so the two always
				// match.
				itemTransitionImage.sprite = itemIcon.sprite;
			}

			if (hero != null) 
			{
				// Outside the Portal state, the three hero images lose their Canvas components
				// before the portraits are set.
				if (StateManager.CurrentState != StateManager.State.Portal) {
					ClearCanvasComponent(heroTransitionImage);
					ClearCanvasComponent(heroTransitionImage1);
					ClearCanvasComponent(heroTransitionImage2);
				}
				HeroPortrait.SetUpIcon (heroTransitionImage, hero.Settings, hero);
				HeroPortrait.SetUpIcon (heroTransitionImage1, hero.Settings, hero);
				HeroPortrait.SetUpIcon (heroTransitionImage2, hero.Settings, hero);
			}
			
			// Effect info uses the progress record exactly as passed, not the resolved settings.
			ItemUtility.SetItemEffectInfo(effectImage, effectValueText, localItem);
		}

		IEnumerator HideWindowsWithDelay()
		{
			yield return new UnityEngine.WaitForSeconds (hideAfterAnimDelay);
			HideCurrentState ();
		}

		void ClearCanvasComponent(Image clearedImage)
		{
			if (clearedImage != null) {
				var canvas = clearedImage.GetComponent<Canvas>();
				if (canvas != null)
				{
					// Unity's Destroy takes effect at the end of the frame, so the Canvas still
					// exists for the rest of this call.
					Destroy(canvas);
				}
			}
		}
		#endregion

		public void HideToner()
		{
			if (Toner != null) {
				Toner.IsEnabled = false;
			}
		}

		public void HideCloseButton()
		{
			if (closeButtonPanel != null) {
				closeButtonPanel.SetActive(false);
			}
		}

		/// <summary>
		/// Turns the toner back on and re-enables the confirm button, its Animator, and the first
		/// Image found on it or its children.
		/// </summary>
		public void PrepareForPortal()
		{
			if (Toner != null) {
				Toner.IsEnabled = true;
			}

			if (confirmButton != null) {
				DisableUI.SetEnabled( confirmButton.gameObject, true );

				var animator = confirmButton.gameObject.GetComponent<Animator>();
				if (animator != null) {
					animator.enabled = true;
				}

				var image = confirmButton.gameObject.GetComponentInChildren<Image>();
				if (image != null) {
					DisableUI.SetEnabled( image.gameObject, true );
				}
			}
		}

		public void SetConfirmButtonText(string newText)
		{
			if (confirmButtonLabel != null) {
				confirmButtonLabel.text = newText;
			}
		}
	}
}
