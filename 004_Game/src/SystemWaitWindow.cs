/*
 * Reference-counted wait dialog: each Show increments a counter and each Hide decrements it. The
 * platform window is shown on the first Show, only retitled by nested ones, and hidden when the
 * count reaches zero. Instance creates and initializes the Android subclass on first access.
 */
using Elsarex.Framework;
using System.Collections;
using UnityEngine;

public abstract class SystemWaitWindow
{
    private int showCounter = 0;
    private bool isShowed = false;
    private static SystemWaitWindow instance = null;

    public static SystemWaitWindow Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SystemWaitWindowAndroid();
                instance.Init();
            }
            return instance;
        }
    }

    public bool IsShowed
    {
        get { return this.isShowed; }
    }

    public void Show(string title, string message)
    {
        // Extra Hide calls can push the count below zero; the next Show resets it to 0 and shows
        // the window again.
        if (this.showCounter <= 0)
        {
            this.showCounter = 0;
            this.ShowInternal(title, message);
        }
        else
            this.ChangeInternal(title, message);

        ++this.showCounter;
        this.isShowed = true;
    }

    public void Hide(bool forceHide = false)
    {
        --this.showCounter;

        if (this.showCounter <= 0)
        {
            // Without forceHide the window closes about a second later, and only if no Show has
            // raised the count in the meantime. isShowed stays true until then.
            if (forceHide)
            {
                this.HideInternal();
                this.isShowed = false;
            }
            else
                Coroutiner.StartCoroutine(this.DelayHide(1));
        }
    }

    protected IEnumerator DelayHide(float delayInSeconds)
    {
        while (delayInSeconds >= 0)
        {
            delayInSeconds -= Time.unscaledDeltaTime;
            yield return null;
        }

        if (this.showCounter <= 0)
        {
            this.HideInternal();
            this.isShowed = false;
        }
    }

    protected abstract void Init();
    protected abstract void ShowInternal(string title, string message);
    protected abstract void ChangeInternal(string title, string message);
    protected abstract void HideInternal();
}
