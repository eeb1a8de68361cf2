/*
 * Loading screen that survives scene loads and shows load progress on a slider. Its Start
 * coroutine runs only when no screen is showing and the Preloader allows the application to start.
 * It waits for the startup flag, loads scene 1 in the background, then waits for Hide before
 * destroying itself. CanHide becomes true once the scene has loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    private Slider slider;
    private static bool canStartLoad = false;

    public static bool IsShowed
    {
        get;
        private set;
    }

    public static bool CanHide
    {
        get;
        private set;
    }

    private static bool isFirstStateLoaded = false;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        slider.value = 0f;
    }

    public static void Hide()
    {
        isFirstStateLoaded = true;
    }

    [RuntimeInitializeOnLoadMethod]
    private static void OnGameStarted()
    {
        // Runs once at application startup, so Start cannot begin loading before it.
        canStartLoad = true;
    }

    IEnumerator Start()
    {
        if (IsShowed || !Preloader.CanStartApplication)
        {
            yield break;
        }

        hide = false;
        IsShowed = true;
        CanHide = false;

        while (!canStartLoad)
        {
            yield return null;
        }

        var progress = Application.LoadLevelAsync(1);
        // Activation is held back at first and released by the threshold check below.
        progress.allowSceneActivation = false;
        while (!progress.isDone)
        {
            yield return null;
            // Unity holds async load progress at 0.9 while activation is off, so the check uses
            // 0.89; a threshold above 0.9 would leave isDone false forever.
            if (progress.progress >= 0.89f)
            {
                progress.allowSceneActivation = true;
            }

            // Blends the slider toward the load progress with factor 0.25 each frame instead of
            // jumping to it.
            slider.normalizedValue = Mathf.LerpClamp(slider.normalizedValue, progress.progress, 0.25f);
        }

        slider.normalizedValue = 1f;
        CanHide = true;
        while (!isFirstStateLoaded)
        {
            yield return null;
        }

        // Waits for the end of the frame after Hide, so the newly loaded state draws once before
        // the screen is removed.
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
        IsShowed = false;
    }

    private static bool hide = false;
}
