/*
 * Fills a coin-pack purchase confirmation with the pack's icon, title, description and amount.
 */
using Game.Settings;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
  public class ConfirmBuyCurrencyDialog : MonoBehaviour
  {
    [SerializeField]
    private Image packIcon;
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    protected Text packAmount;
    [SerializeField]
    private Text description;
    [SerializeField]
    private Text okButtonLabel;

    public void Show(CoinPack packInfo)
    {
      this.packIcon.sprite = GameObjectsImagesUtils.LoadCoinPackIcon(packInfo.ImageFileName);
      Localizer.LocalizeAndShow(this.titleText, "gold_purchase_confirm_title");
      // The pack amount is passed as a parameter into the localized description.
      Localizer.LocalizeAndShow(this.description, "gold_purchase_confirm_description", packInfo.CurrentAmount);
      // The cost's text is passed to the localizer as the key for the button label.
      Localizer.LocalizeAndShow(this.okButtonLabel, packInfo.PackCost.ToString());
      this.packAmount.text = packInfo.CurrentAmount.ToString();
    }
  }
}
