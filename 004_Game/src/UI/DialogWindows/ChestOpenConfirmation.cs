/*
 * Fills a chest confirmation popup. Show takes the texts, sprites and a rarity frame from a
 * chest's settings. ShowFullTreasuryWarning reuses the same popup for a full-treasury message,
 * with the sprites passed in. Only Show changes which frames are visible.
 */
using Game.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
  // The UI.Rarity component hides the settings enum inside namespace UI.
  using Rarity = Game.Settings.Rarity;
  public class ChestOpenConfirmation : MonoBehaviour
  {
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    private Text description;
    [SerializeField]
    private Text okButtonLabel;
    [SerializeField]
    private Image chestIconImageBottom;
    [SerializeField]
    private Image chestIconImageTop;
    /// <summary>
    /// Indexed by rarity: 0 Common, 1 Rare, 2 Epic, 3 Legendary. frameAngles follows the same
    /// order, so both arrays need at least four entries.
    /// </summary>
    [SerializeField]
    private Image[] frames;
    [SerializeField]
    private Image[] frameAngles;

    public void Show(TreasureChestSettings chest)
    {
      Localization.Localizer.LocalizeAndShow(this.titleText, "chest_msg_open_title");
      // The description key comes from the chest settings rather than a fixed key.
      Localization.Localizer.LocalizeAndShow(this.description, chest.OpenMessage);
      Localization.Localizer.LocalizeAndShow(this.okButtonLabel, "chest_msg_open_btn");
      this.chestIconImageBottom.sprite = TreasuryController.Instance.GetBottomSpriteOfChest(chest.Id);
      this.chestIconImageTop.sprite = TreasuryController.Instance.GetTopSpriteOfChest(chest.Id);
      this.ShowFrames(chest);
    }

    public void ShowFullTreasuryWarning(Sprite chestSpriteBottom, Sprite chestSpriteTop)
    {
      Localization.Localizer.LocalizeAndShow(this.titleText, "treasury_full_title");
      Localization.Localizer.LocalizeAndShow(this.description, "treasury_full_msg");
      Localization.Localizer.LocalizeAndShow(this.okButtonLabel, "treasury_full_btn");
      this.chestIconImageBottom.sprite = chestSpriteBottom;
      // Frames are left as they were, so a frame from an earlier Show stays visible.
      this.chestIconImageTop.sprite = chestSpriteTop;
    }

    private void ShowFrames(TreasureChestSettings chest)
    {
      // Hiding everything first leaves at most one frame pair active; a rarity outside the four
      // cases leaves every frame hidden.
      this.HideFrames();
      switch (chest.Rarity)
      {
        case Rarity.Common:
          this.frames[0].gameObject.SetActive(true);
          this.frameAngles[0].gameObject.SetActive(true);
          break;
        case Rarity.Rare:
          this.frames[1].gameObject.SetActive(true);
          this.frameAngles[1].gameObject.SetActive(true);
          break;
        case Rarity.Epic:
          this.frames[2].gameObject.SetActive(true);
          this.frameAngles[2].gameObject.SetActive(true);
          break;
        case Rarity.Legendary:
          this.frames[3].gameObject.SetActive(true);
          this.frameAngles[3].gameObject.SetActive(true);
          break;
      }
    }

    private void HideFrames()
    {
      foreach (Image image in this.frames)
        image.gameObject.SetActive(false);
      foreach (Image image in this.frameAngles)
        image.gameObject.SetActive(false);
    }
  }
}
