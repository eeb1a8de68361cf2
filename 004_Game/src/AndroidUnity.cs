/*
 * Gives lazily created, cached handles to the Unity player Java class and its current activity,
 * and reads the Android API level out of the operating-system string that Unity reports.
 */
using UnityEngine;

public class AndroidUnity
{
    private static AndroidJavaClass unityPlayer;
    private static AndroidJavaObject currentActivity;

    public static AndroidJavaClass UnityPlayerClass
    {
        get
        {
            // The handle is created on first read and then reused, so every caller shares one
            // handle.
            if (unityPlayer == null)
            {
                unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            return unityPlayer;
        }
    }

    public static AndroidJavaObject CurrentActivity
    {
        get
        {
            if (currentActivity == null)
            {
                currentActivity = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return currentActivity;
        }
    }

    private static int apiVersion = -1;

    public static int ApiVersion
    {
        get
        {
            // -1 means not parsed yet. If parsing fails the value stays -1, so the next read
            // parses the string again.
            if (apiVersion == -1)
            {
                string str = SystemInfo.operatingSystem;
                // For a string such as "... / API-24 (...)", the text is cut at the next space to
                // leave "API-24", and Remove(0, 4) leaves "24". If there is no "API-", if "API-"
                // is at index 0, or if no space follows, the result is -1.
                int index = str.IndexOf("API-");
                if (index > 0)
                {
                    string api = str.Substring(index);
                    int indexBlank = api.IndexOf(" ");

                    if (indexBlank > 0)
                    {
                        api = api.Substring(0, indexBlank).Remove(0, 4);
                        int level;
                        if (int.TryParse(api, out level))
                        {
                            apiVersion = level;
                        }
                    }
                }
            }
            return apiVersion;
        }
    }
}
