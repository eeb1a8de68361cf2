/*
 * A rating prompt gated by PlayerPrefs. Wins are counted until a rating is stored for the current
 * client version, and NeedShow becomes true after more than nine wins with no rating stored. The
 * rate button stays disabled until at least one star is picked. Rating saves the version and opens
 * the store for high ratings, and the follow-up dialog appears when this window is destroyed.
 * Closing without rating resets the win count to zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    public sealed class RateMeDialog : SimpleWindow
    {
        const string PREFS_VERSION = "ratemever";
        const string PREFS_WINS = "ratemewins";

        const int RATE_MIN_VALUE_TO_GO_REAL_STORE = 4;

        [SerializeField]
        RateMeStars stars;

        [SerializeField]
        Button rateButton;

        [SerializeField]
        private SimpleWindow pleasureDialogPrefab;

        bool showPleasure = false;

        /// <summary>
        /// For example, ten wins with no stored version makes this true; a stored version makes it
        /// false whatever the win count.
        /// </summary>
        public static bool NeedShow { get { return !PlayerPrefs.HasKey(PREFS_VERSION) && PlayerPrefs.GetInt(PREFS_WINS, 0) > 9; } }

        public static void Victory()
        {
            if (PlayerPrefs.HasKey(PREFS_VERSION))
            {
                var version = Constants.BUILD_CONFIG.ClientVersion;
                var oldversion = PlayerPrefs.GetString(PREFS_VERSION, string.Empty);
                // A new client version clears the stored rating and restarts the count at 1 for
                // this win, so the prompt returns after nine more wins.
                if (version != (Version)oldversion)
                {
                    PlayerPrefs.DeleteKey(PREFS_VERSION);
                    PlayerPrefs.SetInt(PREFS_WINS, 1);
                }
            }
            else
            {
                PlayerPrefs.SetInt(PREFS_WINS, PlayerPrefs.GetInt(PREFS_WINS, 0) + 1);
            }
            PlayerPrefs.Save();
        }

        protected override void DoAwake()
        {
            base.DoAwake();


            stars.onChange += OnStarsChanged;

            rateButton.onClick.AddListener(Rate);

            DisableUI.SetEnabled(rateButton.gameObject, false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (showPleasure)
            {
                Instantiate(pleasureDialogPrefab);
            }
            else
            {
                PlayerPrefs.SetInt(PREFS_WINS, 0);
            }
        }

        void OnStarsChanged(int stars)
        {
            // Toggles only when the state actually differs; for example, going from 2 stars to 3
            // does nothing.
            if(rateButton.interactable != stars > 0)
            {
                DisableUI.SetEnabled(rateButton.gameObject, stars > 0);
            }
        }

        void Rate()
        {
            PlayerPrefs.SetString(PREFS_VERSION, (string)Constants.BUILD_CONFIG.ClientVersion);
            PlayerPrefs.Save();

            // Four or more stars open the store link. Lower ratings still store the version, so
            // the prompt is not shown again for this version.
            if (stars.Count >= RATE_MIN_VALUE_TO_GO_REAL_STORE)
            {
                Application.OpenURL(Constants.AppLinkInStore);
            }
            showPleasure = true;
            Close();
        }
    }
}
