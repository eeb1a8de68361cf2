/*
 * Android backend of the wait dialog that forwards to static methods of a Java class through
 * AndroidJavaClass. Showing and retitling use the same Java call.
 */
using UnityEngine;

public class SystemWaitWindowAndroid : SystemWaitWindow
{
    private AndroidJavaClass waitScreen;

    protected override void ShowInternal(string title, string message)
    {
        if (this.waitScreen != null)
            this.waitScreen.CallStatic("ShowWaitFrame", title, message);
    }

    protected override void ChangeInternal(string title, string message)
    {
        if (this.waitScreen != null)
            this.waitScreen.CallStatic("ShowWaitFrame", title, message);
    }

    protected override void HideInternal()
    {
        if (this.waitScreen != null)
            this.waitScreen.CallStatic("HideWaitFrame");
    }

    protected override void Init()
    {
        this.waitScreen = new AndroidJavaClass("com.elsarex.utils.SystemWaitScreen");

        // Passes the current activity and a build-config debug flag. The null checks matter only
        // before Init has run, since new never yields null.
        if (this.waitScreen != null)
            this.waitScreen.CallStatic("Init", AndroidUnity.CurrentActivity, Constants.BUILD_CONFIG.UseGlobalDebugMode);
    }
}
