/*
 * Fills in a diamond reward window with a localized description, an "ok" button label and the
 * diamond count as plain digits.
 */
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

public class RewardDiamonds : MonoBehaviour
{
	public RewardDiamonds()
	{
	}

	public void Show(int diamonds, string tagText)
	{
		// A null or empty key falls back to "new gold"; anything else is localized as given.
		tagText = (string.IsNullOrEmpty(tagText) ? "new gold" : tagText);
		Localization.Localizer.LocalizeAndShow(this.windowDescription, tagText, new object[0]);
		Localization.Localizer.LocalizeAndShow(this.windowButton, "ok", new object[0]);
		this.diamondsText.text = diamonds.ToString();
	}

	[SerializeField]
	private Text windowDescription;

	[SerializeField]
	private Text windowButton;

	[SerializeField]
	private Text diamondsText;

	private const string localizationDescDiamonds = "new gold";

	private const string localizationButton = "ok";
}
