/*
 * Fills a pack reward view from pack settings: the icon is loaded by file name, the rarity is
 * shown on the indicator, and the cost label is set to the pack's name.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Settings;

public class SlotPackReward : MonoBehaviour
{
    [SerializeField]
    private Image packIcon;
    [SerializeField]
    private UI.Rarity rarityIndicator;
    [SerializeField]
    private Text packCost;

	public void Build(SlotPack packInfo)
    {
        packIcon.sprite = GameObjectsImagesUtils.LoadCoinPackIcon(packInfo.ImageFileName);
        rarityIndicator.Build(packInfo.Rarity);
        packCost.text = packInfo.PackName;
    }
}
