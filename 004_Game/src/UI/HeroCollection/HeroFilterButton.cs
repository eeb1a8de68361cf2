/*
 * Filter button for one hero class; each click flips isClassEnabled, which starts as true.
 */
using Match3.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.HeroCollection
{
	public class HeroFilterButton : Elsarex.Framework.MonoCached, IPointerClickHandler
	{
		[SerializeField] private HeroClass heroClass;
		[SerializeField] private Image buttonImage;
		[SerializeField] private Sprite buttonEnabled;
		[SerializeField] private Sprite buttonDisabled;
		[SerializeField] private HeroCollectionScreen screen;
		
		[System.NonSerialized] private bool isClassEnabled = true;
		
		public void OnPointerClick(PointerEventData eventData)
		{
			isClassEnabled = !isClassEnabled;
		}
	}
}
