/*
 * Base dialog with optional confirm and cancel buttons whose clicks invoke the public Confirm and
 * Cancel delegates. The buttons are wired during DoAwake and added to ButtonsToBlock.
 */
using Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.DialogWindows
{
  public class ConfirmDialog : SimpleWindow
  {
    [SerializeField]
    protected Button confirmButton;
    [SerializeField]
    protected Button cancelButton;
    [SerializeField]
    protected Image image;
    /// <summary>
    /// Both delegates start as empty lambdas, so a click with no subscribers does nothing instead
    /// of failing on null.
    /// </summary>
    public UnityEngine.Events.UnityAction Cancel = new UnityEngine.Events.UnityAction(() => { });
    public UnityEngine.Events.UnityAction Confirm = new UnityEngine.Events.UnityAction(() => { });

    protected override void DoAwake()
    {
      base.DoAwake();
      this.InitButtons();
    }

    protected virtual void InitButtons()
    {
      // Either button may be unassigned; a missing one is neither wired nor added to
      // ButtonsToBlock.
      if (this.confirmButton != null && (bool) this.confirmButton)
      {
        this.confirmButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnConfirmClick));
        this.ButtonsToBlock.Add(this.confirmButton.gameObject);
      }
      if (!(this.cancelButton != null) || !(bool) this.cancelButton)
        return;
      this.cancelButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnCancelClick));
      this.ButtonsToBlock.Add(this.cancelButton.gameObject);
    }

    protected virtual void OnConfirmClick()
    {
      this.Confirm.Invoke();
    }

    public virtual void OnCancelClick()
    {
      this.Cancel.Invoke();
    }
  }
}
