/*
 * Fills in a coin reward window with a localized description, an "ok" button label and the coin
 * amount as plain digits.
 */
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

public class RewardCoins : MonoBehaviour
{
	public RewardCoins()
	{
	}

	public void Show(int coins, string tagText)
	{
		// Both null and empty keys fall back to "new gold"; any other key is used as given.
		tagText = (string.IsNullOrEmpty(tagText) ? "new gold" : tagText);
		Localization.Localizer.LocalizeAndShow(this.windowDescription, tagText, new object[0]);
		Localization.Localizer.LocalizeAndShow(this.windowButton, "ok", new object[0]);
		this.coinsText.text = coins.ToString();
	}

	[SerializeField]
	private Text windowDescription;

	[SerializeField]
	private Text windowButton;

	[SerializeField]
	private Text coinsText;

	private const string localizationDescCoins = "new gold";

	private const string localizationButton = "ok";
}
