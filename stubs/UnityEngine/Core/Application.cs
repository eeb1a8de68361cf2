// Stand-in for Unity's Application, RuntimePlatform and SystemLanguage (UnityEngine): an Android player's paths and flags, log handlers, Quit (read by EngineLoop.Run) and recorded level loads.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static volatile bool s_QuitRequested;
        private static LogCallback s_RegisteredCallback;
        private static int s_LoadedLevel;

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        // Unity 5's single log handler: a new registration replaces the previous one.
        public static void RegisterLogCallback(LogCallback handler)
        {
            s_RegisteredCallback = handler;
        }

        internal static bool HasLogHandlers
        {
            get { return logMessageReceived != null || logMessageReceivedThreaded != null || s_RegisteredCallback != null; }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback callback = s_RegisteredCallback;
            if (callback != null) callback(condition, stackTrace, type);
            callback = logMessageReceived;
            if (callback != null) callback(condition, stackTrace, type);
            callback = logMessageReceivedThreaded;
            if (callback != null) callback(condition, stackTrace, type);
        }

        // UNITY_PERSISTENT_DATA_PATH if set, else a folder under the user's local application data.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    Assembly entry = Assembly.GetEntryAssembly();
                    string product = entry != null ? entry.GetName().Name : "Game";
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityStandIn", product);
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
        }

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static bool isMobilePlatform { get { return true; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                switch (code)
                {
                    case "iv":
                    case "en": return SystemLanguage.English;
                    case "ru": return SystemLanguage.Russian;
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "uk": return SystemLanguage.Ukrainian;
                    case "pl": return SystemLanguage.Polish;
                    case "tr": return SystemLanguage.Turkish;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "zh": return SystemLanguage.Chinese;
                    case "nl": return SystemLanguage.Dutch;
                    case "cs": return SystemLanguage.Czech;
                    case "sv": return SystemLanguage.Swedish;
                    case "fi": return SystemLanguage.Finnish;
                    case "da": return SystemLanguage.Danish;
                    case "nb":
                    case "no": return SystemLanguage.Norwegian;
                    case "ar": return SystemLanguage.Arabic;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            Debug.Log("[Application] OpenURL: " + url);
        }

        // Asks EngineLoop.Run to stop after the current frame.
        public static void Quit()
        {
            s_QuitRequested = true;
        }

        // Scenes are not written: a level load is only recorded here.
        public static int loadedLevel { get { return s_LoadedLevel; } }

        public static void LoadLevel(int index)
        {
            s_LoadedLevel = index;
        }

        // Done once allowSceneActivation is true (Unity holds progress at 0.9 until then).
        public static AsyncOperation LoadLevelAsync(int index)
        {
            AsyncOperation operation = null;
            operation = new AsyncOperation(() =>
            {
                if (!operation.allowSceneActivation) return false;
                s_LoadedLevel = index;
                return true;
            });
            return operation;
        }

        internal static void ResetState()
        {
            s_QuitRequested = false;
            s_LoadedLevel = 0;
        }
    }
}
