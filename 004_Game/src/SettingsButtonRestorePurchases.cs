/*
 * Destroys its own game object as soon as it wakes, and on destroy detaches its handler from the
 * store's restore event. The handler marks the restore as done, closes any open waiting window,
 * and shows a text dialog with a localized title and body chosen by the result.
 */
using InApps;
using Localization;
using System.Collections;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button script for purchase restoration. The button removes itself when created.
/// </summary>
public class SettingsButtonRestorePurchases : MonoBehaviour
{
    private WaitingForConnectionWindow waitWindow;
    private bool restoreDone = false;

    private void Awake()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    private IEnumerator WaitWindowTimeout(float timeout)
    {
        while (timeout > 0 && waitWindow != null)
        {
            timeout -= Time.deltaTime;
            yield return null;
        }

        if (waitWindow != null)
        {
            waitWindow.ChangeButtonVisible(true);
        }
    }

    private void OnDestroy()
    {
    	InApps.Store.OnPurchesesRestored -= Store_OnPurchesesRestored;
    }

    private void Store_OnPurchesesRestored(bool success)
    {
        restoreDone = true;
        
        if (waitWindow != null)
        {
            waitWindow.Close();
            waitWindow = null;
        }

        // Success selects the _ok pair of localization keys and failure the _error pair. The
        // button label stays a literal OK.
        string title = success ? "restore_inapp_title_ok" : "restore_inapp_title_error";
        string text = success ? "restore_inapp_text_ok" : "restore_inapp_text_error";
        var dlg = Instantiate(UI.WindowPrefabs.Instance.textDialogPrefab);
        dlg.Show(Localizer.Instance.Localize(title), Localizer.Instance.Localize(text), "OK");
    }
}
