/*
 * A confirm dialog that blocks its GUI when it wakes, can unblock it after a delay, and closes
 * itself on any StateManager End event. DoAwake starts the delay coroutine and subscribes to all
 * states, and OnDestroy unsubscribes. It may overlap other windows only while no waiting or
 * connection-lost window is in BaseWindow.AllWindows.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace UI.DialogWindows
{
  public class WaitingForConnectionWindow : ConfirmDialog, StateManager.ISubscriber
  {
    [SerializeField]
    private UnityEngine.UI.Button goToHubButton = null;

    public override bool CanOverlapOtherWindows { get { return BaseWindow.AllWindows.Any(win => win is WaitingForConnectionWindow || win is ConnectionLostInfoWindow) == false; } }

    /// <summary>
    /// Negative means no delay is set yet, and the coroutine waits until a caller sets zero or
    /// more.
    /// </summary>
    private float timer = -1.0f;

    public float AutoEnableExitButtonTimer { get { return timer; } set { timer = value; } }

    protected override void DoAwake()
    {
      SystemButtonCloseAllow = false;
      base.DoAwake();
      Debug.Log("Waiting for connection window showed");
      BlockGui(true);
      Coroutiner.StartCoroutine(AutoEnableExitButton());
      StateManager.Subscribe(this, StateManager.State.All);
    }

    protected override void OnDestroy()
    {
      StateManager.UnSubscribe(this, StateManager.State.All);
      base.OnDestroy();
    }

    IEnumerator AutoEnableExitButton()
    {
      // Checks every frame; the this != null test ends the wait if the window is destroyed first.
      while (AutoEnableExitButtonTimer < 0.0f && this != null)
      {
        yield return null;
      }
      if (this == null)
      {
        yield break;
      }
      // Copied once, so later changes do not affect the countdown; a value of 3.0 unblocks after
      // about three seconds of frame time.
      var time = AutoEnableExitButtonTimer;
      while (time > 0.0f)
      {
        time -= Time.deltaTime;
        yield return null;
      }
      if (this != null)
      {
        BlockGui(false);
      }
    }

    public override void Close()
    {
      base.Close();
      Debug.Log("Waiting for connection window closed");
    }

    /// <summary>
    /// Returns false without changing anything if goToHubButton is unassigned.
    /// </summary>
    public bool SetEnabledExitButton(bool isEnabled)
    {
      if (goToHubButton != null)
      {
        BlockGui(!isEnabled);
        return true;
      }
      return false;
    }

    public void ChangeButtonVisible(bool visible)
    {
      if (confirmButton != null && confirmButton)
      {
        confirmButton.gameObject.SetActive(visible);
      }
      if (cancelButton != null && cancelButton)
      {
        cancelButton.gameObject.SetActive(visible);
      }
    }

    void Elsarex.Framework.ISubscriber<StateChangeData, StateManager.State>.Event(StateChangeData eventData, StateManager.State eventId)
    {
      // Events other than End are ignored.
      if (eventData.Event == StateManager.StateEvent.End)
      {
        this.Close();
      }
    }
  }
}
