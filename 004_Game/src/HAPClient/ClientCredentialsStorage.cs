/*
 * Holds the player id in a static property and copies every change into PlayerPrefs, so
 * RestoreDataFromLocalStorage can load it again later.
 */
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using UnityEngine;


namespace HAPClient
{
    internal static class ClientCredentialsStorage
    {
        public const string PREFS_PLAYER_ID = "HAPServerPlayerId";

        /// <summary>
        /// Stays null until UpdatePlayerId or RestoreDataFromLocalStorage runs.
        /// </summary>
        public static string PlayerId { get; private set; } = null; 

        public static bool HasPlayerId
        {
            get
            {
                return !string.IsNullOrEmpty(PlayerId);
            }
        }

        public static void ResetPlayerId()
        {
            // An empty string rather than null clears the saved pref and makes HasPlayerId false.
            UpdatePlayerId(string.Empty);
        }

        internal static void UpdatePlayerId(string id)
        {
            PlayerId = id;

            PlayerPrefs.SetString(PREFS_PLAYER_ID, id);
            PlayerPrefs.Save();
        }

        internal static void RestoreDataFromLocalStorage()
        {
            UpdatePlayerId(PlayerPrefs.GetString(PREFS_PLAYER_ID, string.Empty));
        }
    }
}
