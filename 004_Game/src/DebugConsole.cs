/*
 * Draws an in-game debug overlay with Unity's immediate-mode GUI. It collects every message Unity
 * logs and shows them in a scrollable, color-coded list, with a network status page and any
 * registered custom consoles as further pages. The static constructor creates the host GameObject
 * only when the build config enables the developer menu, and Initialize exists only to trigger
 * that constructor. Messages arrive through a threaded callback and are appended to a shared list
 * under a lock, and OnGUI reads that list under the same lock. Opening the console disables the
 * current EventSystem and its input modules; closing it re-enables them and closes every custom
 * console.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Elsarex.Framework;
using UnityEngine;
using UnityEngine.EventSystems;

// ReSharper disable once CheckNamespace

/// <summary>
/// Debug console attached to UI of the game
/// </summary>
public class DebugConsole : MonoCached {
    /// <summary>
    /// Reads a cached flag; setting it also writes the flag to PlayerPrefs and saves at once, so
    /// the choice survives restarts and is read back by the static constructor.
    /// </summary>
    public static bool IsEnabled {
        get { return cachedIsEnabled; }
        set {
            cachedIsEnabled = value;
            PlayerPrefs.SetInt("dgbMenuEnbld", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Extra console pages, each offered as a button beside Net debug; OnGUI keeps the selected one
    /// as an index into this list and resets that index when it runs past the end or the entry can
    /// no longer show.
    /// </summary>
    public static List<IDebugConsole> customConsoles = new List<IDebugConsole>();
    /// <summary>
    /// Defaults to true, so the console counts as enabled until the stored preference is read.
    /// </summary>
    private static bool cachedIsEnabled = true;

    private const string FONT_NAME = "UbuntuMono-R";

    private GUIStyle logStyle;
    private Font logFont;

    private bool showDebug;
    private Texture2D backgroundTexture;
    private Vector2 scrollPosition = Vector2.zero;

    private bool showNetDebug;

    private EventSystem lastEventSystem;

    private bool touched;
    private Vector2 lastTouch;

    /// <summary>
    /// Virtual canvas size in which all layout is done; OnGUI scales GUI.matrix from these units to
    /// the real screen.
    /// </summary>
    private float width = 576f;
    private float height = 1024f;

    /// <summary>
    /// Changed by the log callback to flag an exception on the toggle button, and restored whenever
    /// the console is toggled.
    /// </summary>
    private Color consoleButtonTextColor = Color.white;
    private string consoleButtonTitle = "Debug";

    /// <summary>
    /// -1 means no custom console page is open; otherwise it is an index into customConsoles.
    /// </summary>
    private int customConsoleIndex = -1;

    /// <summary>
    /// Counters shown in the footer bar; the log callback increments them and Clear log resets
    /// them, both under the logs lock.
    /// </summary>
    private int warningsCount;
    private int errorsCount;
    private int exceptionsCount;
    private class LogInfo
    {
        public string messsage = string.Empty;
        public Color color = Color.white;
    }
    /// <summary>
    /// Every received message in arrival order; the log callback thread and OnGUI both use it, so
    /// each access is wrapped in lock (logs).
    /// </summary>
    private List<LogInfo> logs = new List<LogInfo>();

    /// <summary>
    /// Creates the console and the cheats menu, only in a build with the developer menu.
    /// </summary>
    static DebugConsole() {
        // Outside developer-menu builds nothing is created, and IsEnabled keeps its default.
        if (!Constants.BUILD_CONFIG.UseDeveloperMenu) {
            return;
        }
        // A missing key reads as 1, so the console stays enabled until it is turned off.
        cachedIsEnabled = PlayerPrefs.GetInt("dgbMenuEnbld", 1) == 1;
        // AddComponent runs Awake, which hooks the log callback and keeps the object across scene
        // loads.
        new GameObject("DebugConsole").AddComponent<DebugConsole>();
        new CheatsMenu();
    }

    /// <summary>
    /// Method to set at initial bootstrapping stage
    /// </summary>
    public static void Initialize() {
        // Выполнено намеренно ничего не делаем в этом методе
        // метод предназначен только для срабатывания статического конструктора этого класса
    }

    /// <summary>
    /// Ignores null and duplicates, so registering the same console twice still yields one button.
    /// </summary>
    internal static void AddCustomConsole(IDebugConsole console) {
        if (console != null && !customConsoles.Contains(console)) {
            customConsoles.Add(console);
        }
    }

    internal static void RemoveCustomConsole(IDebugConsole console) {
        if (console != null) {
            customConsoles.Remove(console);
        }
    }

    protected override void Awake() {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        // The threaded variant can deliver messages from any thread, hence the lock in the
        // handler.
        Application.logMessageReceivedThreaded += Application_logMessageReceived;
        // A 1x1 black texture at 85% opacity serves as the background of every console box;
        // OnDestroy frees it.
        backgroundTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        backgroundTexture.SetPixel(0, 0, new Color(0f, 0f, 0f, 0.85f));
        backgroundTexture.Apply(false);
        // If this font resource is missing, logStyle keeps the skin's label font.
        logFont = Resources.Load<Font>(FONT_NAME);
    }

    protected virtual void OnDestroy() {
        if (backgroundTexture != null) {
            DestroyImmediate(backgroundTexture);
            backgroundTexture = null;
        }
    }

    /// <summary>
    /// Expands each tab to spaces up to the next column that is a multiple of four, counting
    /// columns from the last newline. Example: "ab\tc" puts "ab" at column 2, the tab adds two
    /// spaces to reach column 4, then "c" follows, giving "ab  c".
    /// </summary>
    string ReplaseTabs(string log)
    {
        int tabcount = 0;
        StringBuilder res = new StringBuilder();
        foreach (char chr in log)
        {
            if (chr == '\n')
            {
                res.Append('\n');
                tabcount = 0;
                continue;
            }
            if (chr == '\t')
            {
                // The do-while appends at least one space, so a tab already at column 4 adds a
                // full four spaces.
                do
                {
                    res.Append(' ');
                    ++tabcount;
                } while (tabcount % 4 != 0);
            }
            else
            {
                res.Append(chr);
                ++tabcount;
            }
        }
        return res.ToString();
    }

    /// <summary>
    /// Runs on whichever thread logged the message; tab expansion happens before the lock because
    /// it touches only the local string.
    /// </summary>
    private void Application_logMessageReceived(string log, string stackTrace, LogType type) {
        Color color = Color.white;
        log = ReplaseTabs(log);
        lock (logs) {
            switch (type) {
                case LogType.Warning:
                    color = Color.yellow;
                    warningsCount += 1;
                    break;
                case LogType.Error:
                    color = Color.red;
                    // Error, exception and assert entries carry their stack trace appended to the
                    // message text.
                    log += " stack trace: " + stackTrace;
                    errorsCount += 1;
                    break;
                case LogType.Exception:
                    color = new Color(1f, 0.5f, 0.5f);
                    log += " stack trace: " + stackTrace;
                    // Exceptions also recolor and retitle the toggle button so they show while the
                    // console is closed.
                    consoleButtonTextColor = Color.yellow;
                    consoleButtonTitle = "Debug\n+EXCEPTION!";
                    exceptionsCount += 1;
                    break;
                case LogType.Assert:
                    color = Color.blue;
                    log += " stack trace: " + stackTrace;
                    break;
                default:
                    color = Color.white;
                    break;
            }

            logs.Add(new LogInfo { messsage = log, color = color });
        }

        // apply shift up if on touch
        if (!touched) {
            // Unless the user is dragging the list, float.MaxValue makes the next scroll view
            // clamp to the bottom, so the newest entry stays visible.
            scrollPosition.y = float.MaxValue;
        }
    }

    /// <summary>
    /// Builds day_month_year__hour_minute_second from local time, with no zero padding.
    /// </summary>
    private string FileNameDateTimeNow() {
        DateTime now = DateTime.Now;
        return string.Format("{0}_{1}_{2}__{3}_{4}_{5}", now.Day, now.Month, now.Year, now.Hour, now.Minute, now.Second);
    }

    /// <summary>
    /// Coroutine that posts the text as UTF-8 bytes and polls isDone once per frame. It then logs
    /// the response text and error, as an error if the request reported one, and that line also
    /// lands in this console through the log callback.
    /// </summary>
    private IEnumerator SendLogToServer(string log) {
        string serverAddress = "http://logs.example:60080";

        using (var wwwSender = new WWW(serverAddress, Encoding.UTF8.GetBytes(log))) {
            while (!wwwSender.isDone) {
                yield return null;
            }

            string response = "LogReceiver response: " + wwwSender.text + " error: " + wwwSender.error;

            if (string.IsNullOrEmpty(wwwSender.error)) {
                Debug.Log(response);
            } else {
                Debug.LogError(response);
            }
        }
    }

    /// <summary>
    /// Unity may call this several times per frame. Each call rebuilds the whole overlay: the main
    /// area (log list, net debug or a custom console), the counter footer on the log page, and the
    /// bottom button bar.
    /// </summary>
    private void OnGUI() {
        if (customConsoleIndex > -1) {
            // This reset runs even while the console is disabled.
            if (customConsoleIndex >= customConsoles.Count || customConsoles[customConsoleIndex] == null || !customConsoles[customConsoleIndex].CanShow) {
                customConsoleIndex = -1;
            }
        }

        // When disabled, nothing is drawn, not even the toggle button.
        if (!IsEnabled) {
            return;
        }

        bool customConsoleClosedAndReset = false;

        // Scales layout units to pixels; a 1080x1920 screen gives 1080/576 = 1.875 and 1920/1024 =
        // 1.875 on the two axes.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3((float) Screen.width / width, (float) Screen.height / height, 1f));
        if (showDebug) {
            // Manual drag scrolling: pressing the mouse or touch starts a drag, each later call
            // adds the vertical movement in canvas units to the scroll offset, and releasing ends
            // the drag. While touched is set, new logs do not force the list to the bottom.
            if (touched) {
                if (Input.GetMouseButtonUp(0)) {
                    touched = false;
                } else {
                    var mousePos = Input.mousePosition;
                    mousePos.x *= width / Screen.width;
                    mousePos.y *= height / Screen.height;
                    scrollPosition.y += (mousePos.y - lastTouch.y);
                    lastTouch = mousePos;
                }
            } else {
                if (Input.GetMouseButtonDown(0)) {
                    touched = true;
                    lastTouch = Input.mousePosition;
                    lastTouch.x *= width / Screen.width;
                    lastTouch.y *= height / Screen.height;
                }
            }
            // These flags record which GUILayout scopes are open, so the catch block can close
            // exactly those if drawing throws partway through.
            var logScrollView = false;
            var consoleAreaFromOK = false;
            try {
                var consoleAreaStyle = GUI.skin.box;
                consoleAreaStyle.normal.background = backgroundTexture;

                // On the log page the main area leaves 100 units at the bottom for the footer and
                // the button bar; other pages leave only 50 units for the button bar.
                GUILayout.BeginArea(new Rect(0, 0, width, height - (customConsoleIndex < 0 && !showNetDebug ? 100f : 50f)), new GUIContent(), consoleAreaStyle);
                consoleAreaFromOK = true;

                if (customConsoleIndex > -1) {
                    // Colors are saved before DrawUI and restored after it, so a custom console's
                    // changes do not tint the rest of the overlay. A true result from DrawUI
                    // closes the console as if the toggle button were pressed.
                    var guiColor = GUI.color;
                    var guiBackgroundColor = GUI.backgroundColor;
                    var guiContentColor = GUI.contentColor;

                    customConsoleClosedAndReset = customConsoles[customConsoleIndex].DrawUI();

                    GUI.contentColor = guiContentColor;
                    GUI.backgroundColor = guiBackgroundColor;
                    GUI.color = guiColor;
                } else if (!showNetDebug) {
                    // Built lazily here because GUI.skin can only be read inside OnGUI.
                    if (logStyle == null) {
                        logStyle = new GUIStyle(GUI.skin.label);
                        logStyle.wordWrap = true;
                        if (logFont != null) {
                            logStyle.font = logFont;
                        }
                    }
                    GUILayout.BeginHorizontal();
                    // Renders all entries as HTML with each entry in its own color, wraps that
                    // with device, platform and version in a LogData, serializes it to JSON and
                    // posts it from a coroutine.
                    if (GUILayout.Button("Send log", GUILayout.Height(height / 20f))) {
                        var htmlLog = new StringBuilder();
                        htmlLog.AppendLine("<html><body style=\"background-color:#202020;font-family:consolas;\">");
                        lock (logs) {
                            foreach (var log in logs) {
                                htmlLog.AppendLine(string.Format("<font color=\"#{1}\">{0}</font><br/>", log.messsage, ColorUtility.ToHtmlStringRGB(log.color)));
                            }
                        }
                        htmlLog.AppendLine("</body></html>");
                        string htmlText = htmlLog.ToString();

                        var logData = new Protocol.LogData("[" + Constants.DeviceName + "_" + SystemInfo.deviceType + "]", Constants.PlatformName, Constants.BUILD_CONFIG.ClientVersionFull,
                            DateTime.UtcNow, htmlText);
                        var jsonText = Newtonsoft.Json.JsonConvert.SerializeObject(logData);
                        Coroutiner.StartCoroutine(SendLogToServer(jsonText));
                    }
                    // The counters are reset together with the list under the same lock.
                    if (GUILayout.Button("Clear log", GUILayout.Height(height / 20f))) {
                        lock (logs) {
                            logs.Clear();
                            warningsCount = 0;
                            errorsCount = 0;
                            exceptionsCount = 0;
                        }
                    }
                    GUILayout.EndHorizontal();
                    // The scroll view is the main area minus the button row of height/20 = 51.2
                    // units, so on the log page it is 1024 - 100 - 51.2 = 872.8 units tall.
                    scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(width), GUILayout.Height(height - (customConsoleIndex < 0 && !showNetDebug ? 100f : 50f) - height / 20f));
                    logScrollView = true;
                    var prevColor = GUI.color;
                    var prevLogColor = Color.black;
                    lock (logs) {
                        // Only the newest 500 entries are drawn; with 1200 logs the loop starts at
                        // index 700.
                        for (int i = Mathf.Max(0, logs.Count - 500), count = logs.Count; i < count; i++) {
                            var log = logs[i];
                            // prev color for visualising of same logs (for example, logs from updates)
                            GUI.color = log.color != prevLogColor ? log.color : log.color * new Color(0.85f, 0.85f, 0.85f, 1f);
                            prevLogColor = log.color != prevLogColor ? log.color : Color.black;
                            // Each label gets an explicit height from CalcHeight of its text plus
                            // one newline at full width, so wrapped messages get room for an extra
                            // line.
                            GUILayout.Label(log.messsage, logStyle, GUILayout.Height(logStyle.CalcHeight(new GUIContent(log.messsage + "\n"), width)));
                        }
                    }
                    GUI.color = prevColor;
                    logScrollView = false;
                    GUILayout.EndScrollView();
                } else {
                    // Net debug page: lists the player ids, the session token, and the addresses
                    // and states of the progress and PvP clients.
                    GUI.color = Color.white;
                    GUILayout.Label("DebugMode: " + false, logStyle);
                    GUILayout.Space(10);
                    GUILayout.Label("Player id: " + HAPClient.ClientCredentialsStorage.PlayerId, logStyle);
                    // The active id is shown, in yellow, only when an auth session exists for a
                    // player other than the stored one.
                    if (HAPClient.ClientAuth.AuthData != null && HAPClient.ClientAuth.AuthData.PlayerId != HAPClient.ClientCredentialsStorage.PlayerId) {
                        var prevColor = GUI.contentColor;
                        GUI.contentColor = Color.yellow;
                        GUILayout.Label("Active player id: " + HAPClient.ClientAuth.AuthData.PlayerId, logStyle);
                        GUI.contentColor = prevColor;
                    }
                    GUILayout.Label("Session token: " + (HAPClient.ClientAuth.AuthData == null ? "null" : HAPClient.ClientAuth.AuthData.Token), logStyle);
                    GUILayout.Space(10);
                    GUILayout.Label("Authorization address: http://auth.example/auth.php", logStyle);
                    GUILayout.Space(10);
                    GUILayout.Label("Progress address: " + (string.IsNullOrEmpty(HAPClient.Progress.ClientProgress.Instance.Host) ? "unknown" : HAPClient.Progress.ClientProgress.Instance.Host + ":" + HAPClient.Progress.ClientProgress.Instance.Port), logStyle);
                    GUILayout.Label("Progress status: " + HAPClient.Progress.ClientProgress.Instance.State, logStyle);
                    GUILayout.Space(10);
                    GUILayout.Label("PvP address: " + (string.IsNullOrEmpty(HAPClient.PvP.ClientPvP.Instance.Host) ? "unknown" : HAPClient.PvP.ClientPvP.Instance.Host + ":" + HAPClient.PvP.ClientPvP.Instance.Port), logStyle);
                    GUILayout.Label("PvP status: " + HAPClient.PvP.ClientPvP.Instance.State, logStyle);
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button("Reset PlayerPrefs", GUILayout.MinHeight(50))) {
                        PlayerPrefs.DeleteAll();
                        PlayerPrefs.Save();
                        StateManager.Reset();
                        // After wiping prefs and resetting state, the area is closed and OnGUI
                        // returns at once, which skips the button bar for this call.
                        GUILayout.EndArea();
                        return;
                    }
                    if (GUILayout.Button("Reset session", GUILayout.MinHeight(50))) {
                        HAPClient.ClientAuth.AuthData = null;
                        HAPClient.Progress.ClientProgress.Instance.Disconnect(true, true);
                    }
                }

                // The flag is cleared before EndArea, so an exception thrown inside EndArea does
                // not end the area a second time in the catch.
                consoleAreaFromOK = false;
                GUILayout.EndArea();
                // Footer with the warning, error and exception counts, each tinted when above
                // zero; it appears only on the log page.
                if (customConsoleIndex < 0 && !showNetDebug) {
                    GUILayout.BeginArea(new Rect(0, height - 100f, width, 50f), new GUIContent(), consoleAreaStyle);
                    consoleAreaFromOK = true;
                    GUILayout.BeginHorizontal();
                    var prevColor = GUI.color;
                    GUI.color = warningsCount > 0 ? Color.yellow : Color.white;
                    GUILayout.Box("Warnings: " + warningsCount);
                    GUI.color = errorsCount > 0 ? Color.red : Color.white;
                    GUILayout.Box("Errors: " + errorsCount);
                    GUI.color = exceptionsCount > 0 ? new Color(1f, 0.5f, 0.5f) : Color.white;
                    GUILayout.Box("Exceptions: " + exceptionsCount);
                    GUI.color = prevColor;
                    GUILayout.EndHorizontal();
                    consoleAreaFromOK = false;
                    GUILayout.EndArea();
                }

            } catch {
                // unity clear the stack. we couldn't complite scope
                if (logScrollView) {
                    // Closing the scopes that are still open keeps begin and end calls balanced,
                    // so the button bar below still draws after a failure.
                    GUILayout.EndScrollView();
                }
                if (consoleAreaFromOK) {
                    GUILayout.EndArea();
                }
            }
        }


        // section with the button
        if (showDebug) {
            // The button bar is drawn over the bottom 50 units on every call while enabled; its
            // dark background appears only while the console is open.
            var displayRectAreaStyle = GUI.skin.box;
            displayRectAreaStyle.normal.background = backgroundTexture;
            GUILayout.BeginArea(new Rect(0, height - 50f, width, 50f), new GUIContent(), displayRectAreaStyle);
        } else {
            GUILayout.BeginArea(new Rect(0, height - 50f, width, 50f), new GUIContent());
        }
        GUILayout.BeginHorizontal();

        var consoleDisclosureStyle = new GUIStyle(GUI.skin.button);
        consoleDisclosureStyle.normal.textColor = consoleButtonTextColor;
        if (GUILayout.Button(consoleButtonTitle, consoleDisclosureStyle, GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(false), GUILayout.MinWidth(150f)) || customConsoleClosedAndReset) {
            // add condition if active net debug or custom console (standalone or in case of touch on standalone)
            if ((showNetDebug || customConsoleIndex > -1) && !customConsoleClosedAndReset) {
                showNetDebug = false;
                customConsoleIndex = -1;
            } else {
                showDebug = !showDebug;
                showNetDebug = false;
                customConsoleIndex = -1;
                consoleButtonTitle = "Debug";
                consoleButtonTextColor = Color.white;
                // Falls back to the last EventSystem seen when EventSystem.current is null, so the
                // one disabled on opening can be re-enabled on closing.
                EventSystem evts = EventSystem.current ?? lastEventSystem;
                if (evts != null) {
                    lastEventSystem = evts;
                    // While the console is open, the EventSystem and all its input modules are
                    // disabled, so taps do not reach the game UI.
                    evts.enabled = !showDebug;
                    foreach (BaseInputModule ev in evts.GetComponents<BaseInputModule>()) {
                        ev.enabled = !showDebug;
                    }
                }
                touched = false; // skip all touches until draged log view again
                scrollPosition.y = float.MaxValue; // For some reasons it not works out of list event. So we use this always
                if (!showDebug) {
                    // Closing the console closes every custom console, walking from the end of the
                    // list.
                    for (var i = customConsoles.Count - 1; i > -1; i--) {
                        try
                        {
                            customConsoles[i].Close();
                        } catch (Exception e) {
                            // don't know why this crash; keep closing the rest
                            UnityEngine.Debug.LogException(e);
                        }
                    }
                }
            }
        }
        if (showDebug) {
            // Page buttons appear only while the console is open; selecting one sets the page flag
            // or index, which the main area reads on the next call.
            if (GUILayout.Button("Net debug", consoleDisclosureStyle, GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(false), GUILayout.MinWidth(150f))) {
                showNetDebug = true;
                customConsoleIndex = -1;
            }
            for (int i = 0, count = customConsoles.Count; i < count; i++) {
                // Custom consoles that cannot show get no button.
                if (customConsoles[i].CanShow && GUILayout.Button(customConsoles[i].Title, consoleDisclosureStyle, GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(false), GUILayout.MinWidth(150f))) {
                    customConsoleIndex = i;
                    showNetDebug = false;
                }
            }
        }

      
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }
}
