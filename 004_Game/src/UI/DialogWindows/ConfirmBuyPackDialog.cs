/*
 * Fills a bundle-pack purchase confirmation from a bank item's big-pack name and cost.
 */
using Game.Settings;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
  public class ConfirmBuyPackDialog : MonoBehaviour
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

    public void Show(BankItemSettings packInfo)
    {
      // Uses a fixed icon name whichever pack is shown.
      this.packIcon.sprite = GameObjectsImagesUtils.LoadCoinPackIcon("pack01");
      // The pack name is localized first, then inserted as a parameter into the title and
      // description templates.
      Localizer.LocalizeAndShow(this.titleText, "get pack title", Localizer.Instance.Localize(packInfo.BigPackName));
      Localizer.LocalizeAndShow(this.description, "get pack descr", Localizer.Instance.Localize(packInfo.BigPackName));
      Localizer.LocalizeAndShow(this.okButtonLabel, packInfo.BigPackCost.ToString());
    }
  }
}
