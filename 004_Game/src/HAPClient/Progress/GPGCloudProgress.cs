/*
 * Keeps player progress in a Google Play saved game: the cloud copy is loaded when it holds more
 * played time than the local one, and otherwise the local copy is written up. Each cloud operation
 * is a chain of callbacks. SaveToCloud or SynchronizeCloudData opens a saved game, either by name
 * or through the selection UI. SavedGameOpened then either commits the local progress or reads the
 * stored bytes, and SavedGameLoaded passes those bytes to ProcessCloudData. The shared m_Saving
 * flag picks the write or read path and must be set before the open starts; m_CloudStatusCheck
 * turns one read into a check that only stores the cloud JSON.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using GooglePlayGames.BasicApi.SavedGame;
using Local;
using Socials;

namespace HAPClient.Progress
{
    public class GPGCloudProgress: AbstractSingletonBehaviour<GPGCloudProgress, GPGCloudProgress>
    {
        /// <summary>
        /// Maximum number of slots the Play Games selection UI lists, both when picking a game to
        /// load and when picking one to save.
        /// </summary>
        private const uint MAX_NUM_OF_SAVED_GAMES_TO_SHOW = 4;
        /// <summary>
        /// Prefix for a generated slot name, used only when saving to a selected entry that has no
        /// filename.
        /// </summary>
        private const string NEW_SAVED_GAME_PREFIX = "hap_";

        /// <summary>
        /// True while a save is in flight, so SavedGameOpened commits instead of reading;
        /// SaveToCloud sets it and SynchronizeCloudData clears it.
        /// </summary>
        private bool m_Saving;
        /// <summary>
        /// Slot used for autosave and automatic loading; it is replaced by the filename of
        /// whichever game is opened for loading, so later autosaves write back to that slot.
        /// </summary>
        private string m_AutosaveName;
        /// <summary>
        /// Cover image for the next commit; while it is null, commits carry no cover image.
        /// </summary>
        private Texture2D m_ScreenImage;
        /// <summary>
        /// Raw JSON of the last cloud save read; null when the slot held no data or the read
        /// failed.
        /// </summary>
        private string m_ExtGameProgress;
        /// <summary>
        /// When true, the next successful read only stores the cloud JSON; ProcessCloudData resets
        /// it only when data was actually read, so after an empty result it still applies to the
        /// next read.
        /// </summary>
        private bool m_CloudStatusCheck;

        public bool IsInitialized { get; private set; }

        private GPGCloudProgress()
        {
            m_AutosaveName = "hap_autosave";
        }

        public void Initialize()
        {
            if (IsInitialized) return;
        }

        private byte[] ToBytes(string json)
        {
            // ProcessCloudData decodes with the same Encoding.Default, so the bytes round-trip
            // only because both sides use that encoding.
            return System.Text.Encoding.Default.GetBytes(json);
        }


        private void CaptureScreenshot()
        {
            // ReadPixels copies from the active render target, so the texture holds whatever was
            // rendered at the moment of the call.
            m_ScreenImage = new Texture2D(Screen.width, Screen.height);
            m_ScreenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            // Apply commits the read pixels before the texture is encoded to PNG in
            // SavedGameOpened.
            m_ScreenImage.Apply();

            Log("Captured screen: " + m_ScreenImage);
        }

        public void AutosaveProgress()
        {
            // Goes through SaveToCloud, so nothing happens unless the user is authenticated, and
            // it always writes to the named slot rather than opening the selection UI.
            SaveToCloud(m_AutosaveName);
        }

        /// <summary> Проверяет состояние сохраненки на сервере Google play гугла и сравнивает по времени игры с сохраняемой на текущем девайсе сохранкой.
        /// !ВАЖНО!: Вызывать после того, как сохранка из сервера была загружена в m_ExtGameProgress! </summary>
        public bool OlderGameStateExistsInCloud()
        {
            // Null means nothing was read from the cloud, so there is nothing to compare and the
            // answer is false.
            if(m_ExtGameProgress != null)
            {
                try
                {
                    // The stored text is one JSON object; wrapping it in brackets makes it parse
                    // as a one-element array, so index 0 is that object, e.g. {"playedTime":120}
                    // becomes [{"playedTime":120}].
                    var saveSlot = Newtonsoft.Json.Linq.JArray.Parse("[" + m_ExtGameProgress + "]");

                    // A missing or non-numeric playedTime makes this cast throw, which lands in
                    // the catch below.
                    double playedTimeInCloud = (double)(saveSlot[0]["playedTime"]);
                    // The comparison is strict: cloud 300 against local 300 gives false, so a tie
                    // keeps the local copy and leads to an upload.
                    bool exists = playedTimeInCloud > PlayerProgress.Instance.PlayedTime;

                    return exists;
                }
                catch (Exception e)
                {
                    // Any parse failure counts as "no newer cloud copy", which in ProcessCloudData
                    // means the local progress is uploaded over the unreadable cloud data.
                    Log("No such element: " + e, true);
                    return false;
                }
            }

            return false;
        }

        /// <summary> Processes the loaded cloud data:
        /// 1) If the cloud data has more played time than the local one, it's loaded and the progress is synchronized.
        /// 2) Otherwise the local data is saved up to the cloud.
        /// 3) If no cloud data is present, nothing is saved. </summary>
        private void ProcessCloudData(byte[] data)
        {
            // The slot exists but is empty: the old JSON is dropped and nothing is loaded or
            // saved.
            if (data == null)
            {
                Log("No data saved to the cloud yet...");
				m_ExtGameProgress = null;
            }
            else
            {
                m_ExtGameProgress = System.Text.Encoding.Default.GetString(data);

                // Check-only pass from CheckForOlderGameStateInCloud: the JSON is kept for a later
                // OlderGameStateExistsInCloud call, and nothing is loaded or saved.
                if(m_CloudStatusCheck)
                {
                    m_CloudStatusCheck = false;
                    return;
                }

                if (OlderGameStateExistsInCloud())
                {
                    // The cloud copy wins: it is first written as the local profile and then
                    // reloaded, so the profile load reads the cloud data; the order of these two
                    // calls matters.
                    ManagerCaller.Instance.SaveProfile(m_ExtGameProgress);
                    ManagerCaller.Instance.LoadProfile();

                    ClientProgress.Instance.SyncProgress();

                    // If the restored progress has the tutorial done, the running tutorial is
                    // skipped and its panel hidden so the screen matches the loaded state.
                    if (PlayerProgress.Instance.Tutorial.IsComplete)
                    {
                        Log("Set local tutorial steps completed.");

                        TutorialBase.Skip();
                        TutorialPanel.Hide();
                    }

                    StateManager.SetState(StateManager.State.Hub, true);

                }
                else
                {
                    // Local progress is at least as far along, or the cloud JSON could not be
                    // read, so it is uploaded to the autosave slot.
                    AutosaveProgress();
                }
            }
        }

        public void CheckForOlderGameStateInCloud()
        {
            // Must be set before the read starts, because ProcessCloudData consumes the flag when
            // the data arrives.
            m_CloudStatusCheck = true;
            SynchronizeCloudData();
        }

        public void SynchronizeCloudData(bool isDebugOption = false)
        {
            // With m_Saving cleared, SavedGameOpened reads the slot instead of committing to it.
            m_Saving = false;

            // The debug path lets the user pick a slot, offering delete but not create; the normal
            // path opens the autosave slot, allows a cached copy, and resolves conflicts by
            // keeping the version with the longest playtime.
            if (isDebugOption)
            {
                ((GooglePlayGames.PlayGamesPlatform) Social.Active).SavedGame.ShowSelectSavedGameUI("Select a saved game to load",
                    MAX_NUM_OF_SAVED_GAMES_TO_SHOW, false, true, SavedGameSelected);
            }
            else
            {
                ((GooglePlayGames.PlayGamesPlatform) Social.Active).SavedGame.OpenWithAutomaticConflictResolution(m_AutosaveName,
                    GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
            }
        }

        /// <summary> Saves the game state into the specified file. </summary>
        private void SaveToCloud(string filename)
        {
            // Without authentication the Play Games platform is not used; the save is skipped with
            // only a warning, and m_Saving keeps its previous value.
            if (SocialController.Instance.Authenticated)
            {
                Log("Saving progress to the cloud...");
                // Set before the open so the select and open callbacks take the write path.
                m_Saving = true;

                // A null filename shows the selection UI with both create and delete offered.
                if(filename == null)
                {
                    //Display built-in GPG UI for saved games handling
                    ((GooglePlayGames.PlayGamesPlatform) Social.Active).SavedGame.ShowSelectSavedGameUI("Save game progress",
                        MAX_NUM_OF_SAVED_GAMES_TO_SHOW, true, true, SavedGameSelected);
                }    
                else
                {
                    ((GooglePlayGames.PlayGamesPlatform) Social.Active).SavedGame.OpenWithAutomaticConflictResolution(filename,
                        GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
                }
            }
            else
            {
                Log("Current user is not authenticated.", true);
            }
        }

        private void SavedGameSelected(GooglePlayGames.BasicApi.SavedGame.SelectUIStatus status, ISavedGameMetadata game)
        {
            if (status == GooglePlayGames.BasicApi.SavedGame.SelectUIStatus.SavedGameSelected)
            {
                // Any other status, such as a cancelled selection, only logs below.
                string filename = game.Filename;
                Log("Opening saved game " + game);

                if(m_Saving)
                {
                    // Only when saving does an empty filename get a name made of the prefix and
                    // DateTime.Now.ToBinary(); when loading, the name is passed on unchanged.
                    bool isNameValid = filename != null && filename.Length > 0;
                    if (!isNameValid)
                    {
                        filename = NEW_SAVED_GAME_PREFIX + DateTime.Now.ToBinary();
                    }
                }

                ((GooglePlayGames.PlayGamesPlatform) Social.Active).SavedGame.OpenWithAutomaticConflictResolution(filename,
                    GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
            }
            else
            {
                Log("Error selecting save game: " + status, true);
            }
        }

        private void SavedGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, ISavedGameMetadata game)
        {
            if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
            {
                if(m_Saving)
                {
                    // Encoded only if a screenshot was captured.
                    byte[] pngData = m_ScreenImage != null ? m_ScreenImage.EncodeToPNG(): null;
                    // The saved bytes are the progress JSON from ManagerCaller, encoded with
                    // Encoding.Default.
                    byte[] savedData = ToBytes(ManagerCaller.GetPlayerProgress());

                    // Metadata playtime comes from TotalPlayingTime, which UseLongestPlaytime
                    // compares, while OlderGameStateExistsInCloud compares the JSON field
                    // playedTime with PlayedTime.
                    SavedGameMetadataUpdate.Builder builder =
                        new SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(PlayerProgress.Instance.TotalPlayingTime).WithUpdatedDescription("Saved Game at " + DateTime.Now);
                    if (pngData != null)
                    {
                        Log("Save image of length " + pngData.Length);
                        builder = builder.WithUpdatedPngCoverImage(pngData);
                    }
                    else
                    {
                        Log("No image available for metadata");
                    }

                    SavedGameMetadataUpdate updatedMetadata = builder.Build();
                    ((GooglePlayGames.PlayGamesPlatform) Social.Active).SavedGame.CommitUpdate(game, updatedMetadata,
                        savedData, SavedGameWritten);
                }
                else
                {
                    // Opening a slot for loading makes it the autosave target.
                    m_AutosaveName = game.Filename;
                    ((GooglePlayGames.PlayGamesPlatform) Social.Active).SavedGame.ReadBinaryData(
                        game, SavedGameLoaded);
                }
            }
            else
            {
                // After an open failure the chain stops; m_Saving and m_ExtGameProgress stay as
                // they were.
                Log("Error opening game: " + status, true);
            }
        }

        private void SavedGameLoaded(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] data)
        {
            if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
            {
                Log("SaveGameLoaded, success=" + status);
                ProcessCloudData(data);
            }
            else
            {
                Log("Error reading game: " + status, true);
				// Clearing the stored JSON makes a later OlderGameStateExistsInCloud return false.
				m_ExtGameProgress = null;
            }
        }

        /// <summary>
        /// Callback handler after the game has been committed into the cloud.
        /// </summary>
        private void SavedGameWritten(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, ISavedGameMetadata game)
        {
            if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
            {
                Log("Game " + game.Description + " written");
            }
            else
            {
                Log("Error saving game: " + status, true);
            }
        }

        private void Log(string logMessage, bool warning = false)
        {
            // All messages, warnings included, are logged only in global debug mode.
            if (Constants.BUILD_CONFIG.UseGlobalDebugMode)
            {
                if (!warning)
                {
                    Debug.Log("[GPGCloudProgress]: " + logMessage);
                }
                else
                {
                    Debug.LogWarning("[GPGCloudProgress]: " + logMessage);
                }
            }
        }
    }
}
