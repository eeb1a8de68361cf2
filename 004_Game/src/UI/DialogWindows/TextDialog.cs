/*
 * A confirm dialog that can overlap other windows and sets its title, body and button either from
 * raw strings or from localization keys.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UI.DialogWindows;

namespace UI.DialogWindows
{
	public class TextDialog : ConfirmDialog
	{
		public override bool CanOverlapOtherWindows
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The button text is optional in the prefab, so it is written only when assigned; the
		/// default label is "OK".
		/// </summary>
		public virtual void Show(string title, string text, string button = "OK")
		{
			this.titleText.text = title;
			this.dialogText.text = text;
			if (this.buttonText != null)
			{
				this.buttonText.text = button;
			}
		}

		/// <summary>
		/// A null or empty button key leaves the button's current text as it is, while the title
		/// and body are always localized.
		/// </summary>
		public virtual void LocalizeAndShow(string titleLocKey, string textLocKey, string buttonLocKey = null)
		{
			Localization.Localizer.LocalizeAndShow(this.titleText, titleLocKey);
			Localization.Localizer.LocalizeAndShow(this.dialogText, textLocKey);
			if (!string.IsNullOrEmpty(buttonLocKey))
			{
				Localization.Localizer.LocalizeAndShow(this.buttonText, buttonLocKey);
			}
		}

		[SerializeField]
		private Text titleText;

		[SerializeField]
		private Text dialogText;

		[SerializeField]
		private Text buttonText;
	}
}
