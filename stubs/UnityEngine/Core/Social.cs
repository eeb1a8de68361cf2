// Stand-in for Unity's Social API (UnityEngine, UnityEngine.SocialPlatforms): the active social platform (settable; PlayGamesPlatform replaces it) and a default platform whose user never signs in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }

    // The platform in force until another is set: not signed in, and reports fail.
    internal sealed class LocalPlatform : ISocialPlatform
    {
        private sealed class LocalUser : ILocalUser
        {
            public string userName { get { return string.Empty; } }
            public string id { get { return "0"; } }
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool, string> callback)
            {
                if (callback != null) callback(false, "No social platform on this device.");
            }
        }

        private readonly LocalUser m_User = new LocalUser();

        public ILocalUser localUser { get { return m_User; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public void ShowAchievementsUI()
        {
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform s_Active;

        public static ISocialPlatform Active
        {
            get { return s_Active ?? (s_Active = new LocalPlatform()); }
            set { s_Active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}
