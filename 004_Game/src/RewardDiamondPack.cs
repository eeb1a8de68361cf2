/*
 * Fills in the window shown after buying a diamond pack, using the same description key, button
 * key, rarity indicator and icon steps as the coin pack window.
 */
using Game.Settings;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

public class RewardDiamondPack : MonoBehaviour
{
	public RewardDiamondPack()
	{
	}

	public void Show(Sprite packIcon, Rarity rarity)
	{
		Localization.Localizer.LocalizeAndShow(this.windowDescription, "coins pack bought descr", new object[0]);
		Localization.Localizer.LocalizeAndShow(this.windowButton, "ok", new object[0]);
		// The rarity indicator draws the rarity first, then the icon shows the supplied pack
		// sprite.
		this.rarityIndicator.Build(rarity);
		this.itemIcon.sprite = packIcon;
	}

	[SerializeField]
	private UI.Rarity rarityIndicator;

	[SerializeField]
	private Image itemIcon;

	[SerializeField]
	private Text windowDescription;

	[SerializeField]
	private Text windowButton;

	private const string localizationDescBoughtDiamondsPack = "coins pack bought descr";

	private const string localizationButton = "ok";
}
