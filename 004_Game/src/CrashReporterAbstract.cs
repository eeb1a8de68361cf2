/*
 * Provides one shared crash reporter that forwards Unity errors and exceptions to a native Android
 * reporter. Instance creates the Android implementation on first access (a dummy one on other
 * platforms and in the editor) and keeps it in a static
 * field. Callers then invoke Initialize, which loads the Java classes, starts the reporting
 * session and registers LogCallBack. From then on, every logged Error or Exception except
 * failed-connection messages is sent with its stack trace to the Java side.
 */
using System;
using UnityEngine;

public abstract class CrashReporterAbstract
{// https://www.bugsense.com/dashboard

    private static CrashReporterAbstract instance;

    protected CrashReporterAbstract() { }

    public static CrashReporterAbstract Instance{
		get{
			if(instance == null)	//об задачи не делать Singleton, т.к. класс вспомогательный и поэтому должен "выжить" после смены/reload сцен.
				 instance = Application.platform == RuntimePlatform.Android ? (CrashReporterAbstract)new CrashReporterAndroid() : new CrashReporterDummy();
			return instance;
		}
	}

    public abstract void Initialize();
}

public class CrashReporterDummy : CrashReporterAbstract
{
    public override void Initialize()
    {
        Debug.LogWarning("CrashReporter не поддерживается этой платформой.");
    }
}

public class CrashReporterAndroid : CrashReporterAbstract
{
    const string API_KEY = "YOUR_MINT_API_KEY"; // на продакшен!!
    bool inited = false;

    static AndroidJavaClass bugSenseHandler;
    static AndroidJavaClass crashReporterJava;

    public CrashReporterAndroid() { }

    public override void Initialize()
    {
        // The flag makes repeat calls do nothing, so the session and the log callback are set up
        // only once per instance.
        if (inited) return;
        inited = true;

        bugSenseHandler = new AndroidJavaClass("com.splunk.mint.Mint");
        if (bugSenseHandler == null) Debug.LogWarning("CrashReporterAndroid: Не удалось получить класс com.splunk.mint.Mint");
        else
        {
            crashReporterJava = new AndroidJavaClass("com.elsarex.utils.CrashReporter");
            if (crashReporterJava == null) Debug.LogWarning("CrashReporterAndroid: crashReporterJava == null");

            bugSenseHandler.CallStatic("initAndStartSession", AndroidUnity.CurrentActivity, API_KEY);
        }

        Application.RegisterLogCallback(LogCallBack);
    }

    ~CrashReporterAndroid()
    {
        if (bugSenseHandler != null)
        {
            bugSenseHandler.Dispose();
            bugSenseHandler = null;
        }

        if (crashReporterJava != null)
        {
            crashReporterJava.Dispose();
            crashReporterJava = null;
        }
    }

    static void LogCallBack(string logString, string stackTrace, LogType logType)
    {
        // Returns early until Initialize has loaded both Java classes and an activity exists, so
        // anything logged before setup is dropped.
        if (bugSenseHandler == null || AndroidUnity.CurrentActivity == null || crashReporterJava == null) return;

        if (logType == LogType.Exception ||
            logType == LogType.Error)
        {
            // Failed-connection messages are filtered out, so lost-network errors are not sent to
            // the Java side.
            if (!logString.Contains("java.net.ConnectException: failed to connect to "))
            {
                // Example: an Error logged as "x" gives the description "Error : x".
                string description = string.Concat(logType, " : ", logString);
                crashReporterJava.CallStatic("sendException", description, stackTrace, AndroidUnity.CurrentActivity);
            }
        }
    }

}
