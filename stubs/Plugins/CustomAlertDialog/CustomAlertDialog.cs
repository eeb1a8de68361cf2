// Stand-in for the native alert-dialog plugin (CustomAlertDialog). There is no screen here: the
// dialog is written to the log and closes at once through its only button, "OK".
using System;

public static class CustomAlertDialog
{
    public static void Show(string title, string message, Action<string> onButtonClick)
    {
        UnityEngine.Debug.Log("[CustomAlertDialog] " + title + ": " + message);
        if (onButtonClick != null) onButtonClick("OK");
    }
}
