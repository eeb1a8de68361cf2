// Stand-in for the Google Play Games plugin's PlayGamesPlatform, Unity's Social platform for Play
// Games. Play Games services cannot be reached here: sign-in always ends not signed in, and every
// call that needs a signed-in player answers false.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        internal const string NOT_SIGNED_IN = "Not signed in: Google Play Games services are not available";

        private static PlayGamesPlatform sInstance;

        private readonly PlayGamesLocalUser mLocalUser = new PlayGamesLocalUser();
        private readonly ISavedGameClient mSavedGameClient = new NotSignedInSavedGameClient();

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
                }
                return sInstance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            sInstance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return mLocalUser; }
        }

        public ISavedGameClient SavedGame
        {
            get { return mSavedGameClient; }
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (callback != null) callback(false);
        }

        public void SignOut()
        {
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public void ShowAchievementsUI()
        {
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
        }
    }

    // The local player of the Play Games platform: never signed in.
    internal class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get { return false; } }
        public string id { get { return string.Empty; } }
        public string userName { get { return string.Empty; } }

        public void Authenticate(Action<bool, string> callback)
        {
            if (callback != null) callback(false, PlayGamesPlatform.NOT_SIGNED_IN);
        }
    }
}
