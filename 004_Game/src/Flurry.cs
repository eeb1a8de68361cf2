using UnityEngine;
using System;

/// <summary>
/// Делаем синглтоном, чтобы можно было добавить на сцену.
/// Для вызовов лучше написать еще один класс - обертку, по
/// типу AdBuddizPlugin, в которой делать вызовы к этому и использовать в коде.
/// В случае чего - просто уберется сцена и вызовется NullReferenceException,
/// в худшем случае как метод - DLLNotFoundException.
/// </summary>
public class Flurry : MonoBehaviour
{
    private const string API_KEY = "YOUR_FLURRY_API_KEY";
    private static Flurry instance;

    static Flurry()
    {
    }

    public static void Initialize()
    {
        if(instance == null)
        {
            instance =
                ( new GameObject("FlurryAgent") ).AddComponent<Flurry>();
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Debug.Log("Initialize Flurry...");
#if UNITY_IOS || UNITY_ANDROID
        NativeInit();
#endif
    }

#if UNITY_IOS
    /// <summary>
    /// Инициализация в iOS. Вызывать один раз за сессию. Вызов дополнительный не нужен.
    /// </summary>
    private void NativeInit()
    {
    }
#endif

#if UNITY_ANDROID
    /// <summary>
    /// Инициализация в андроиде. Вызывать один раз за сессию. Вызов дополнительный не нужен.
    /// Зависимости: AndroidUnity.CurrentActivity в AndroidUnity.cs.
    /// </summary>
    private void NativeInit()
    {
        using (AndroidJavaClass flurryAgent = new AndroidJavaClass("com.flurry.android.FlurryAgent"))
        {
            flurryAgent.CallStatic("init", AndroidUnity.CurrentActivity, API_KEY);
            Debug.Log("Flurry Android init done.");
        }
    }
#endif
}
