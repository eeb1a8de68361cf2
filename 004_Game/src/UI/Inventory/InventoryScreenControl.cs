/*
 * Forwards pointer clicks on this object to subscribers as the screen position of the click. It
 * shows or hides the object by toggling the enabled flag of the Graphic found on it in Awake, and
 * reports hidden when there is none.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Inventory
{
	public class InventoryScreenControl : MonoBehaviour, IPointerClickHandler
	{
		public event Action<Vector3> OnClick = a => { };

		private Graphic graphic;

		public bool IsVisible
		{
			get
			{
				return graphic != null ? graphic.enabled : false;
			}

			set
			{
				if (graphic != null)
				{
					graphic.enabled = value;
				}
			}
		}

		private void Awake()
		{
			graphic = GetComponent<Graphic>();
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			if (OnClick != null)
			{
				OnClick((Vector3)eventData.position);
			}
		}
	}
}
