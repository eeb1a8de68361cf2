/*
 * Defines two dialog modes in NativeDialogModes, with the explicit values 0 and 1.
 */
#region DATA
namespace NativeDialogModes
{
	public enum eModes {
		WEBVIEW_DIALOG_MODE			= 0,
		FAST_APP_SWITCH_SHARE_DIALOG  = 1
	}
}
#endregion
