/*
 * Fills a diamond pack reward view in the same way, loading its icon through the coin pack icon
 * loader, passing the rarity on and showing the current amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiamondPackReward : MonoBehaviour
{
	[SerializeField]
	private Image packIcon;

	[SerializeField]
	private UI.Rarity rarityIndicator;

	[SerializeField]
	private Text packCost;

	public void Build(Game.Settings.DiamondPack packInfo)
	{
		packIcon.sprite = GameObjectsImagesUtils.LoadCoinPackIcon(packInfo.ImageFileName);
		rarityIndicator.Build(packInfo.Rarity);
		packCost.text = packInfo.CurrentAmount.ToString();
	}
}
