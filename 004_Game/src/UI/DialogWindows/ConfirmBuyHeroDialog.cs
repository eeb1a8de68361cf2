/*
 * Sets the texts of a confirmation for buying a locked hero slot; the confirm and cancel handling
 * comes from ConfirmDialog.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
  public class ConfirmBuyHeroDialog : ConfirmDialog
  {
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    private Text confirmTitleText;
    [SerializeField]
    private Text confirmDescrText;
    [SerializeField]
    private Text costText;

    public void Show(int cost)
    {
      Localizer.LocalizeAndShow(this.titleText, "confirm purchase");
      Localizer.LocalizeAndShow(this.confirmTitleText, "locked slot confirm title");
      Localizer.LocalizeAndShow(this.confirmDescrText, "locked slot confirm descr");
      // The confirm button's label is its first child Text, filled with the cost as a parameter.
      Localizer.LocalizeAndShow(this.confirmButton.GetComponentInChildren<Text>(), "locked slot button", cost);
      this.costText.text = cost.ToString();
    }
  }
}
