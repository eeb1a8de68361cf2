/*
 * Sets the title, description and button labels of the load-progress confirmation, all from fixed
 * localization keys.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
  public class ConfirmLoadGameStateDialog : MonoBehaviour
  {
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    private Text description;
    [SerializeField]
    private Text okButtonLabel;
    [SerializeField]
    private Text cancelButtonLabel;

    public void Show()
    {
      Localizer.LocalizeAndShow(this.titleText, "gpgs_load_progress_title");
      Localizer.LocalizeAndShow(this.description, "gpgs_load_progress_descr");
      // The buttons use the generic yes and no keys.
      Localizer.LocalizeAndShow(this.okButtonLabel, "yes");
      Localizer.LocalizeAndShow(this.cancelButtonLabel, "no");
    }
  }
}
