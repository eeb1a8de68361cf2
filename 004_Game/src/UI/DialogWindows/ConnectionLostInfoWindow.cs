/*
 * Shows no-connection or connection-lost messages in one window type, and lets callers close it
 * when it is on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
  public class ConnectionLostInfoWindow : SimpleWindow
  {
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    private Text descrText;
    [SerializeField]
    private Text buttonText;

    public override bool CanOverlapOtherWindows
    {
      get
      {
        // May overlap only when no window in AllWindows is a waiting-for-connection or
        // connection-lost window, so these notices do not stack.
        return !((IEnumerable<BaseWindow>) BaseWindow.AllWindows).Any<BaseWindow>((Func<BaseWindow, bool>) (win => win is WaitingForConnectionWindow || win is ConnectionLostInfoWindow));
      }
    }

    public void ShowNoConnection()
    {
      Localizer.LocalizeAndShow(this.titleText, "no connection");
      Localizer.LocalizeAndShow(this.descrText, "no connection decr");
      Localizer.LocalizeAndShow(this.buttonText, "retry");
    }

    public void ShowConnectionLostSorry(bool isEventBattle = false)
    {
      Localizer.LocalizeAndShow(this.titleText, "connection lost in game");
      // Event battles get their own description key; the title and button stay the same.
      Localizer.LocalizeAndShow(this.descrText, !isEventBattle ? "connection lost in game descr" : "connection lost in game descr event");
      Localizer.LocalizeAndShow(this.buttonText, "ok");
    }

    public static void CloseActiveNoConnectionWindow()
    {
      // Does nothing unless the top window is of this type; instances lower down stay open.
      if (!(BaseWindow.TopWindow() is ConnectionLostInfoWindow))
        return;
      BaseWindow.TopWindow().Close();
    }
  }
}
