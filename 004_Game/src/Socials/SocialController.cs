/*
 * A singleton behaviour that, outside the editor, initialises Facebook and reports app activation,
 * and signs in to Google Play Games through Unity's Social API. It does both on Awake and again
 * each time the app resumes. Each sign-in result and its duration go to GameAnalyticsTracker, and
 * achievements are reported as full progress only while signed in. The m_Authenticating flag stops
 * a second sign-in from starting while one is pending.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace Socials
{
    public class SocialController : AbstractSingletonBehaviour<SocialController, SocialController>
    {
        /// <summary>
        /// The empty default delegate lets this event be raised with no subscribers. It fires from
        /// the FB.Init callback, so only on the launch that performs initialisation.
        /// </summary>
        public static event Action OnFacebookInitialized = () =>
        {
        };

        /// <summary>
        /// True from the start of a sign-in until its callback runs.
        /// </summary>
        private bool m_Authenticating;
        private DateTime startSocialLoginTime;

        #region PROPERTIES

        public bool IsInitialized { get; private set; }

        #endregion

        #region PUBLIC

        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }
        }

        public bool Authenticating
        {
            get { return m_Authenticating; }
        }

        public bool Authenticated
        {
            // Social.Active is the Play Games platform once Athenticate has activated it.
            get { return Social.Active.localUser.authenticated; }
        }

        public string SocialUserId
        {
            get { return Social.Active.localUser.id; }
        }

        public string SocialUserName
        {
            get
            {
                return Social.Active.localUser.userName;
            }
        }

        #endregion

        #region MONOBEHAVIOUR

        protected override void Awake()
        {
            base.Awake();

            ActivateApp();

            Athenticate();
        }

        protected override void OnApplicationPause(bool pause)
        {
            base.OnApplicationPause(pause);

            // Runs only on resume, not on pause. Athenticate ignores the call if the user is
            // already signed in.
            if (!pause)
            {
                ActivateApp();

                Athenticate();
            }
        }

        #endregion

        #region PRIVATE

        private void ActivateApp()
        {
            // In the editor, Facebook is never initialised and OnFacebookInitialized never fires.
            if (!Application.isEditor)
            {
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                }
                else 
                {
                    FB.Init(
                        () =>
                        {
                            FB.ActivateApp();

                            FB.GetAppLink(result =>
                                {
                                    // The deep-link result is only logged. It is not acted on.
                                    Debug.Log("Facebook deep link: " + result.RawResult); });

                            OnFacebookInitialized();
                        });
                }
            }
        }

        public void Athenticate()
        {
            // Prevents reinitialising Play Games and stacking callbacks when both Awake and a
            // resume request sign-in.
            if (Authenticated || m_Authenticating)
            {
                Log("Ignoring repeated call to Athenticate().", true);
                return;
            }

            // Enable sabed games to get save/open
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();

            // Устанавливаем конфиг
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
            // Activate the Google Play Games platform
            GooglePlayGames.PlayGamesPlatform.Activate();

            // Set before Authenticate because its callback clears the flag.
            m_Authenticating = true;
            startSocialLoginTime = DateTime.UtcNow;

            Social.localUser.Authenticate((bool success, string error) => {
                m_Authenticating = false;
                if (success)
                {
                    Log("Authentication successful");
                }
                else if (!string.IsNullOrEmpty(error))
                {
                    Log("Failed to sign in to social games platform: " + error, true);
                }

                // Seconds from the start of the sign-in to its callback. For example, a callback
                // 3.5 s after the start reports 3.5.
                var timeTaken = (DateTime.UtcNow - startSocialLoginTime).TotalSeconds;

                var status = success
                    ? GameAnalyticsTracker.SocialLoginStatus.Success
                    : GameAnalyticsTracker.SocialLoginStatus.Fail;
                GameAnalyticsTracker.SocialLogin(status, (float)timeTaken);
            });
        }

        public void UnlockAchievement(string achievementId)
        {
            Log("Area achievement unlocked: " + achievementId);

            if (Authenticated)
            {
                // A progress of 100 unlocks the achievement in the Social API. When the user is
                // not signed in, the unlock is only logged and is not retried later.
                Social.ReportProgress(achievementId, 100.0f,
                    (bool success) =>
                    {
                        if (success)
                        {
                            Log("Successfully unlocked achievement.");
                        }
                        else
                        {
                            Log("Achievement could not be unlocked.", true);
                        }
                    }
                );
            }
            else
            {
                Log("User is not authenticated");
            }
        }

        #endregion

        #region UTILITIES

        private void Log(string logMessage, bool warning = false)
        {
            // Messages, warnings included, appear only when global debug mode is on.
            if (Constants.BUILD_CONFIG.UseGlobalDebugMode)
            {
                if (!warning)
                {
                    Debug.Log("[SocialController]: " + logMessage);
                } else
                {
                    Debug.LogWarning("[SocialController]: " + logMessage);
                }
            }
        }

        #endregion
    }
}
