
/*
 * Presents one equipment cell that is empty, filled or locked. Build marks the cell empty or
 * filled (always filled when alwaysDetailed is set), toggles the icon and its shadow and hides the
 * chain. It swaps the detail and empty-info objects through SwitchInfo and, for a filled cell,
 * sets the rarity and loads the sprite from Resources at "items/" plus the image file name.
 * BuildLocked marks the cell empty and locked and shows the chain. Build clears isLocked, so
 * building after BuildLocked unlocks the cell.
 */
namespace UI.Inventory
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	using HAPClient;
	using Game.Settings;
	using Elsarex.Framework;
	using Local = global::Local;

	// Ячейка эквипмента
	public class EquipmentSlot : Elsarex.Framework.MonoCached
	{
		public bool IsLocked { get { return isLocked; } }

		public virtual void Build(ItemSettings item, bool empty, int lockedState = -1, bool forceBuildEmpty = false)
		{
			if (alwaysDetailed) {
				empty = false;
			}

			this.isEmpty = empty;
			isLocked = false;

			// иконка
			itemIcon.gameObject.SetActive (!isEmpty);

			//тень иконки на портале
			var shadow = itemIcon.GetComponentsInChildren<Shadow>();
			// The shadow changes only when exactly one Shadow is found. lockedState 0 with a
			// rarity item enables it, 1 disables it, and the default -1 leaves it unchanged.
			if (shadow != null && shadow.Length == 1)
			{
				if (lockedState == 0 && item != null && item.Rarity != Rarity.None)
				{
					shadow [0].enabled = true;
				}
				else if (lockedState == 1)
				{
					shadow [0].enabled = false;
				}
			}

			// цепи
			if (chainImageObject != null) {
				chainImageObject.SetActive (false);
			}

			//информация о предмете
			SwitchInfo( !isEmpty );
			// forceBuildEmpty lets an empty cell still receive its rarity and sprite even though
			// its icon and detail objects stay hidden.
			if ( isEmpty && !forceBuildEmpty ) return;
			
			// The icon and info objects have already been switched by this point, so a null item
			// leaves them showing detail with no content.
			if ( item == null ) {
				Debug.LogError("EquipmentSlot.Build() failed: item is null");
				return;
			}

			// Индикатор редкости
			rarityIndicator.Build(item.Rarity);

			// Картинка
			string iconPath = string.Format("{0}/{1}", "items", item.ImageFileName);
			itemIcon.sprite = Resources.Load<Sprite>(iconPath);
		}

		public void BuildLocked()
		{
			// isEmpty being true makes SwitchInfo show the empty-info objects and hide the detail
			// ones.
			isEmpty = isLocked = true;

			if (chainImageObject != null) {
				chainImageObject.SetActive (true);
			}

			SwitchInfo( !isEmpty );
		}

		public void SetIconActive(bool active)
		{
			itemIcon.gameObject.SetActive( active );
		}


		protected void SwitchInfo(bool detail)
		{
			// Both arrays must be assigned; only their entries are null-checked.
			for (int i = 0, cnt = this.detailInfo.Length; i < cnt; i++)
			{
				if ( this.detailInfo[i] != null ) this.detailInfo[i].SetActive(detail);
			}

			for(int i = 0, cnt = this.emptyInfo.Length; i < cnt; i++)
			{
				if( this.emptyInfo[i] != null ) this.emptyInfo[i].SetActive(!detail);
			}
		}


		#region Variables 

		[SerializeField]
		UI.Rarity rarityIndicator;
		[SerializeField]
		public GameObject lupaIcon;
		[SerializeField] protected GameObject[] detailInfo;
		[SerializeField] protected GameObject[] emptyInfo;

		[SerializeField] protected bool alwaysDetailed;

		[SerializeField] public Image itemIcon;

		[SerializeField] public GameObject chainImageObject;

		private static readonly Vector2 FRAME_SIZE = new Vector2(90, 90);

		/// <summary>
		/// Both flags start true until Build or BuildLocked runs.
		/// </summary>
		[NonSerialized] protected bool isEmpty = true;
		[NonSerialized] protected bool isLocked = true;

		#endregion 

	}
}
