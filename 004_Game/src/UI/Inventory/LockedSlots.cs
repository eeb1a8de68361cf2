/*
 * A locked block of inventory slots whose button asks the assigned InventoryScreen to buy slots.
 * Inventory must be set before the first click, because the listener added in Start reads it at
 * click time. ShowUnlocking only sets the animator's "Unlocked" flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UI.Inventory
{
	public class LockedSlots : MonoBehaviour
	{
		public event UnityAction StartUnlocking = () => { };
		public event UnityAction Unlocked = () => { };
		[SerializeField]
		private int index;

		private Button buySlotsButton;
		private Animator animator;
		public bool IsUnlockingAllowed
		{
			get;
			set;
		}

		public InventoryScreen Inventory
		{
			get;
			set;
		}

		public Game.Settings.ItemSettings Item
		{
			get;
			set;
		}
       
		public int Index
		{
			get
			{
				return index;
			}
		}

		private void Awake()
		{
			buySlotsButton = GetComponent<Button>();
			animator = GetComponent<Animator>();
		}

		public void ShowUnlocking()
		{
			animator.SetBool("Unlocked", true);
		}

		private void Start()
		{
			// Unlocking is allowed from Start onward; whatever sets it to false must run after
			// Start.
			IsUnlockingAllowed = true;
			buySlotsButton.onClick.AddListener(() => Inventory.BuySlotsInternal());
		}
	}
}
