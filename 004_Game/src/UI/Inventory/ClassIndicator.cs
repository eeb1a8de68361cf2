/*
 * Toggles class flag images. It can hide them all, or enable only the image whose GameObject name
 * equals the given class name; with no match, all stay hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


namespace UI.Inventory
{
	public sealed class  ClassIndicator : MonoBehaviour  {
		
		[SerializeField]
		private List<Image> flags;
		
		public void HideAllClasses()
		{
			flags.ForEach(item => item.enabled = false);
		}
		
		public void ShowClass(string className)
		{
			flags.ForEach(item => item.enabled = className == item.name);
		}
	}
}
