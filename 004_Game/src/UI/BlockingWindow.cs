/*
 * An overlay window that can hide and overlap other windows, and whose close controls are switched
 * off.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Game.Settings;
using UI.HeroInfo;

namespace UI
{
	public class BlockingWindow : SimpleWindow
	{
		public override bool IsOverlayCanvas
		{
			get { return true; }
		}

		public override bool CanHideOtherWindows
		{
			get { return true; }
		}

		public override bool CanOverlapOtherWindows
		{
			get { return true; }
		}
		
		void Start()
		{
			// On Start, the system close button and every listed close button are turned off, so
			// none of them can close this window.
			SystemButtonCloseAllow = false;
			foreach (var button in closeButtons)
			{
				button.interactable = false;
				DisableUI.SetEnabled(button.gameObject, false, false, false, false, true);
			}
		}
	}
}
