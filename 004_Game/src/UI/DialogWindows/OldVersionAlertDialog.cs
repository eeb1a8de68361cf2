using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    /// <summary>
    /// Window with notification about old version of the game
    /// </summary>
    public class OldVersionAlertDialog : SimpleWindow
    {
        protected override void DoAwake()
        {
            base.DoAwake();

            Debug.Log("Update alert window showed");

            DisableUI.SetEnabled(closeButtons[0].gameObject, false);
        }
    }
}
