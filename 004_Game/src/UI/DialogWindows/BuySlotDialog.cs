/*
 * Configures the shared buy dialog for unlocking either a hero squad slot or a treasury slot,
 * choosing the sprite, product id and text keys before handing them to GeneralSetup.
 */
using Game.Common;
using Game.Settings;
using Local;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
  public class BuySlotDialog : BaseBuyDialog
  {
    [SerializeField]
    private Sprite chestSlotSprite;
    [SerializeField]
    private Sprite heroSlotSprite;
    [SerializeField]
    private Text buttonSlotPrice;

    public void SetupForHeroSlot(int index, int price)
    {
      int squadSize = PlayerProgress.Instance.Squad.Heroes.Length;
      // A non-positive index means the slot right after the current squad. Example: with a squad
      // of 3, index 5 gives slotIndex 5, isFree false and key "unlock squad slot desc6_open",
      // while index 0 gives slotIndex 3, isFree true and key "unlock squad slot desc4".
      int slotIndex = index > 0 ? index : squadSize;
      bool isFree = squadSize >= slotIndex;
      string slotSku = SingletonBehaviour<SquadSettings>.Instance.GetSlotSku(slotIndex);
      string titleId = "unlock squad slot title";
      string descriptionId = "unlock squad slot desc" + (slotIndex + 1) + (isFree ? string.Empty : "_open");
      this.buttonSlotPrice.text = price.ToString();
      this.SetImageSprite(this.heroSlotSprite);
      this.GeneralSetup(slotSku, isFree, titleId, descriptionId);
    }

    public void SetupForTreasurySlot()
    {
      this.SetImageSprite(this.chestSlotSprite);
      this.GeneralSetup(SingletonBehaviour<PlayerSettings>.Instance.TreasurySlotProductId, true, "treasury_slot_unlock_title", "treasury_slot_unlock_descr");
    }

    private void SetImageSprite(Sprite sprite)
    {
      if (!(this.image != null))
        return;
      this.image.sprite = sprite;
    }
  }
}
