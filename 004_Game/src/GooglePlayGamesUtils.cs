/*
 * Wraps Google Play Games sign-in, achievements and leaderboards in static calls. Activate turns
 * on the platform and signs in, unless a saved PlayerPrefs flag records that the player signed
 * out. The cached isLogged flag gates every other call, so nothing is shown or reported until
 * sign-in succeeds. Achievements are reported by game keys, which a static table maps to Google
 * ids.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GooglePlayGamesUtils
{
    private const string DEFAULT_LEADERBOARD_ID = "<Вставить айдишник лидерборда>";

    // Замапленные айдишники ачивок
    private static Dictionary<string, string> achievementsMapping;
    /// <summary>
    /// Set only by the Authenticate callback and by Logout; it stays false while a sign-in is
    /// pending.
    /// </summary>
    private static bool isLogged = false;
    /// <summary>
    /// PlayerPrefs key: 1 means sign in automatically, 0 means the player signed out; a missing key
    /// reads as 1.
    /// </summary>
    private const string PREFS_AUTOLOGIN = "gpgautolgnflag";

    public static bool IsLogged
    {
        get { return isLogged; }
    }

    static GooglePlayGamesUtils()
    {
        // Keys are the ids the game reports with; ReportAchievement ignores keys that aren't
        // listed.
        achievementsMapping = new Dictionary<string, string>();
        achievementsMapping.Add("friends", "ACHIEVEMENT_ID_FRIENDS");
        achievementsMapping.Add("tutorial_in_run", "ACHIEVEMENT_ID_TUTORIAL_IN_RUN");
        achievementsMapping.Add("give_name", "ACHIEVEMENT_ID_GIVE_NAME");
        achievementsMapping.Add("first_yammy", "ACHIEVEMENT_ID_FIRST_YAMMY");
        achievementsMapping.Add("complete_tutorial", "ACHIEVEMENT_ID_COMPLETE_TUTORIAL");
        achievementsMapping.Add("newbie", "ACHIEVEMENT_ID_NEWBIE");
        achievementsMapping.Add("dilettant", "ACHIEVEMENT_ID_DILETTANT");
        achievementsMapping.Add("runner", "ACHIEVEMENT_ID_RUNNER");
        achievementsMapping.Add("pro_runner", "ACHIEVEMENT_ID_PRO_RUNNER");
        achievementsMapping.Add("forrest_gump", "ACHIEVEMENT_ID_FORREST_GUMP");
        achievementsMapping.Add("unlock_elephanty", "ACHIEVEMENT_ID_UNLOCK_ELEPHANTY");
        achievementsMapping.Add("pandzilla", "ACHIEVEMENT_ID_PANDZILLA");
        achievementsMapping.Add("super_elephant", "ACHIEVEMENT_ID_SUPER_ELEPHANT");
        achievementsMapping.Add("full_fed_panda", "ACHIEVEMENT_ID_FULL_FED_PANDA");
        achievementsMapping.Add("full_fed_elephanty", "ACHIEVEMENT_ID_FULL_FED_ELEPHANTY");
        achievementsMapping.Add("improve_exp_pack1", "ACHIEVEMENT_ID_IMPROVE_EXP_PACK1");
        achievementsMapping.Add("improve_exp_pack10", "ACHIEVEMENT_ID_IMPROVE_EXP_PACK10");
        achievementsMapping.Add("great_deal", "ACHIEVEMENT_ID_GREAT_DEAL");
        achievementsMapping.Add("top_player", "ACHIEVEMENT_ID_TOP_PLAYER");
        achievementsMapping.Add("nice_to_meet_you", "ACHIEVEMENT_ID_NICE_TO_MEET_YOU");
        achievementsMapping.Add("jump_jump", "ACHIEVEMENT_ID_JUMP_JUMP");
        achievementsMapping.Add("throw_up", "ACHIEVEMENT_ID_THROW_UP");
        achievementsMapping.Add("learner", "ACHIEVEMENT_ID_LEARNER");
        achievementsMapping.Add("apprentice", "ACHIEVEMENT_ID_APPRENTICE");
        achievementsMapping.Add("master", "ACHIEVEMENT_ID_MASTER");
        achievementsMapping.Add("grandmaster", "ACHIEVEMENT_ID_GRANDMASTER");
        achievementsMapping.Add("ace_ventura", "ACHIEVEMENT_ID_ACE_VENTURA");
    }

    /// <summary>
    /// Активация. Вместо Logging. Первоначальная инициализация
    /// </summary>
    public static void Activate()
    {
        // Флаг автовхода
        bool autoLogin = PlayerPrefs.GetInt(PREFS_AUTOLOGIN, 1) == 1;

        PlayGamesPlatform.DebugLogEnabled = false;

        PlayGamesPlatform.Activate();

        if (autoLogin)
        {
            Login();
        }
    }

    /// <summary>
    /// Вход в гугл плей
    /// </summary>
    public static void Login()
    {
        // A call after a successful sign-in does nothing; a call while an earlier Authenticate is
        // still pending is not blocked.
        if (isLogged)
        {
            return;
        }

        PlayGamesPlatform.Instance.Authenticate((bool result) =>
        {
            // A failed sign-in leaves the auto-login flag unchanged, so the next Activate tries
            // again.
            isLogged = result;
            if (isLogged)
            {
                PlayerPrefs.SetInt(PREFS_AUTOLOGIN, 1);
            }
        }, false);
    }

    /// <summary>
    /// Выход из гугл плей
    /// </summary>
    public static void Logout()
    {
        if (!isLogged)
        {
            return;
        }

        isLogged = false;
        // Clearing the flag stops Activate from signing in on later launches until Login succeeds
        // again.
        PlayerPrefs.SetInt(PREFS_AUTOLOGIN, 0);
        PlayGamesPlatform.Instance.SignOut();
    }

    /// <summary>
    /// Показать список ачивок
    /// </summary>
    public static void ShowAchievements()
    {
        if (isLogged)
        {
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
    }

    /// <summary>
    /// Показать список лидеров
    /// </summary>
    /// <param name="leaderboardId"></param>
    public static void ShowLeaderboard(string leaderboardId = null)
    {
        if (isLogged)
        {
            if (string.IsNullOrEmpty(leaderboardId))
            {
                // Null or empty ids fall back to the default leaderboard.
                leaderboardId = DEFAULT_LEADERBOARD_ID;
            }

            PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId);
        }
    }

    /// <summary>
    /// Прогресс по лидерборду
    /// </summary>
    /// <param name="scores"></param>
    /// <param name="leaderboardId"></param>
    public static void ReportScores(long scores, string leaderboardId = null)
    {
        if (isLogged)
        {
            if (string.IsNullOrEmpty(leaderboardId))
            {
                leaderboardId = DEFAULT_LEADERBOARD_ID;
            }

            // The result is ignored; a failed report is not retried.
            PlayGamesPlatform.Instance.ReportScore(scores, leaderboardId, (bool result) =>
            {
                // ничего
            });
        }
    }

    /// <summary>
    /// Прогресс по ачивке
    /// </summary>
    /// <param name="iOS_ID"></param>
    /// <param name="percent"></param>
    public static void ReportAchievement(string iOS_ID, double percent)
    {
        // Progress of zero or less is ignored.
        if ((isLogged) && (percent > 0))
        {
            string googleId = string.Empty;
            // Converts a 0..1 fraction into whole steps. 0.256 gives 26; 0.004 rounds to 0 and is
            // raised to 1, so any positive progress counts.
            int percentInt = Mathf.RoundToInt((float)(percent * 100));
            if (percentInt < 1) percentInt = 1;

            if (achievementsMapping.TryGetValue(iOS_ID, out googleId))
            {
                // Increments by the computed steps instead of setting the progress, so repeated
                // reports add up.
                PlayGamesPlatform.Instance.IncrementAchievement(googleId, percentInt, (bool result) =>
                {
                    // ничего
                });
            }
        }
    }

    /// <summary>
    /// Use for debug
    /// </summary>
    public static void DrawDebugGUI()
    {
    }
}
