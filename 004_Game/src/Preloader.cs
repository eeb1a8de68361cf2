/*
 * Runs as a persistent singleton that checks the package signature, clears downloaded configs
 * after a client version change, and starts the game's services. It registers interface wrappers,
 * spawns the prefabs from Resources "preload", and starts a never-ending per-frame update
 * coroutine. It also listens for Configs.OnReload and applies new configs only once the hub can be
 * reloaded. Until then it retries every frame and may show an update alert once.
 * IsWaitingForConfigsReloadNow stays true from a reload request until ReloadConfigs clears it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Settings;
using Game;
using Game.Common;
using Game.Battle.Visual;
using UI;
using UI.DialogWindows;
using Match3;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Game.Utils;
using InApps;
using Local;
using Localization;
using Random = UnityEngine.Random;
using WaitForEndOfFrame = UnityEngine.WaitForEndOfFrame;
using Socials;
using HAPClient;
using HAPClient.Progress;
using Analytics;
using LocalNotifications;
using UnityEngine.EventSystems;
using Ads;

/// <summary>
/// This class will contains game's preloads and performs it in future.
/// </summary>
public sealed class Preloader : SingletonMonoBehaviour<Preloader>
{
    /// <summary>
    /// PlayerPrefs key that holds the full client version from the previous run.
    /// </summary>
    private const string PREFS_LAST_CLIENT_VERSION = "lstclntvrsnchk";

    /// <summary>
    /// Shared by Preloader and GameCore: both add the names of the prefabs they instantiate. The
    /// capacity of 10 is only an initial size.
    /// </summary>
    private static List<string> corePrefabs = new List<string>(10);

    public bool IsWaitingForConfigsReloadNow { get; private set; }
    /// <summary>
    /// False only when the signature check returns false. If the check throws, startup continues
    /// and this becomes true.
    /// </summary>
    public static bool CanStartApplication { get; private set; }

    public static List<string> CorePrefabs { get { return corePrefabs; } }

    protected override void Awake()
    {
        try
        {
            // Outside Android the Java calls can throw. The catch below logs the error and lets
            // startup go on.
            if (!GameCore.IsGamePackageValid)
            {
                // No EventSystem exists this early, so one is created here for the dialog to
                // receive input. Closing the dialog quits the application.
                new GameObject("EventSystem").AddComponent<EventSystem>().gameObject.AddComponent<StandaloneInputModule>();
                var dialog = Instantiate(WindowPrefabs.Instance.textDialogPrefab);
                dialog.Closed += () => { Debug.LogWarning("Close application."); Application.Quit(); }; 
                dialog.Show("ERROR", "APK is modified! Game will be closed.", "OK");
                dialog.OverrideWindowSortingOrder(9999);
                CanStartApplication = false;
                // Returning here skips base.Awake, DontDestroyOnLoad and all service setup.
                return;
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorF("Error while check APK signature: {0}", e);
        }

        SecureInt.SetGarbage(new List<string> {"SECURE_INT_GARBAGE_1", "SECURE_INT_GARBAGE_2", "SECURE_INT_GARBAGE_3", "SECURE_INT_GARBAGE_4"});

        CanStartApplication = true;
        base.Awake();
        DontDestroyOnLoad(gameObject);

        Screen.fullScreen = false;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

		DebugConsole.Initialize();

        // On first launch the stored value is empty and never matches, so downloaded configs are
        // also deleted then.
        string lastClientVersion = PlayerPrefs.GetString(PREFS_LAST_CLIENT_VERSION, string.Empty);
        string currentClientVersion = Constants.BUILD_CONFIG.ClientVersionFull;
        if (currentClientVersion != lastClientVersion)
        {
            Debug.LogWarningF("Client version updated from {0} to {1}. Reset to client configs.", lastClientVersion, currentClientVersion);
            Configs.DeleteDownloadedConfigs();
            // The version is saved right away, so the reset happens once per version change.
            PlayerPrefs.SetString(PREFS_LAST_CLIENT_VERSION, currentClientVersion);
            PlayerPrefs.Save();
        }

        IsWaitingForConfigsReloadNow = false;
        Application.targetFrameRate = 60;

        SocialController.Instance.Initialize();
        AdsController.Instance.Initialize();

        Input.multiTouchEnabled = false;
        Input.simulateMouseWithTouches = true;

        // From here on, every config reload request goes through Configs_OnReload.
        Configs.OnReload += Configs_OnReload;

        SetGameInterface();

        InstantiateGameCorePrefabs();


        ClientProgress.Instance.Ping();
        GPGCloudProgress.Instance.Initialize();

         Store.Init();

        HeroesSquadUI.CreateBuffers();

        RunesPool.LoadAllPrefabs();
        // The squad's ability visuals are cached only when progress and a squad already exist.
        if (PlayerProgress.Instance != null && PlayerProgress.Instance.Squad != null) HeroesSquadUI.CacheAbilitiesVisuals(PlayerProgress.Instance.Squad.Heroes, false);

        GameAnalyticsTracker.StartGame();

        LocalNotificationsController.Instance.Initialize();

        // A failure in push setup is logged and does not stop analytics from being set up below.
        try
        {
            InitializePushNotifications();
        }
        catch (Exception pushInitException)
        {
            Debug.LogErrorF("Exception while initialize push notifications service: {0}", pushInitException);
        }

        AnalyticsController.Instance.Initialize();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Releases the buffers created by HeroesSquadUI.CreateBuffers in Awake.
        HeroesSquadUI.DestroyBuffers();
    }

    private void InitializePushNotifications()
    {
    }

    /// <summary>
    /// Same priority sorting as GameCore, but it loads from Resources/preload and adds the names to
    /// the same static list.
    /// </summary>
    private void InstantiateGameCorePrefabs()
    {
        var corePrefabs = Resources.LoadAll<GameObject>("preload");
        Array.Sort(corePrefabs, (GameObject x, GameObject y) => { return GetPriorityOfPrefab(x).CompareTo(GetPriorityOfPrefab(y)); });
        foreach (var prefab in corePrefabs)
        {
            var go = Instantiate(prefab);
            go.transform.SetParent(transform, false);
            Preloader.corePrefabs.Add(prefab.name);
        }
    }

    private int GetPriorityOfPrefab(GameObject prefab)
    {
        if (prefab.GetComponent<LoaderCaller>() != null) return 0;
        if (prefab.GetComponent<ManagerCaller>() != null) return 1;
        if (prefab.GetComponent<AreaLoader>() != null) return 3;
        return 4;
    }

    private void SetGameInterface()
    {
        Interface.Register<IPlayerPrefs>(new GameInterface.PlayerPrefsWrapper());
        Interface.Register<IDebug>(new GameInterface.DebugWrapper());
        // Registers the DebugWrapper already stored for IDebug under IMoveLog as well. If IDebug
        // held another type, the cast would register null.
        Interface.Register<IMoveLog>(Interface.Get<IDebug>() as GameInterface.DebugWrapper);
        Interface.Register<IWWW>(new HttpRequestFactory());
        Interface.Register<ITime>(new GameInterface.TimeWrapper());
        Interface.Register<IStore>(new GameInterface.StoreWrapper());
        Coroutiner.StartCoroutine(UpdateGameCoroutines());
    }

    /// <summary>
    /// Each frame it updates the lives timer when not in battle, runs Coroutiner.Update after the
    /// frame's yield, and runs EndOfFrame after rendering. The loop never exits.
    /// </summary>
    IEnumerator UpdateGameCoroutines()
    {
        while (true)
        {
            if (PlayerProgress.Instance != null && StateManager.CurrentState != StateManager.State.Battle) PlayerProgress.Instance.UpdateLifesTimer();
            yield return null;
            Match3.Game.Utils.Coroutiner.Update();
            yield return new WaitForEndOfFrame();
            Match3.Game.Utils.Coroutiner.EndOfFrame();
        }
    }

    /// <summary>
    /// Static handle to the pending retry routine, so a newer reload request can stop an older one.
    /// </summary>
    static IEnumerator currentConfigsReloadCoroutine = null;

    void Configs_OnReload()
    {
        if (currentConfigsReloadCoroutine != null)
        {
            Coroutiner.StopCoroutine(currentConfigsReloadCoroutine);
            currentConfigsReloadCoroutine = null;
        }
        // The flag is set before the reload attempt and cleared at the end of ReloadConfigs.
        IsWaitingForConfigsReloadNow = true;
        if (TryReloadHub())
        {
            ReloadConfigs();
        }
        else
        {
            // The enumerator is stored as it starts, so the next Configs_OnReload can stop it.
            Coroutiner.StartCoroutine(currentConfigsReloadCoroutine = TryReloadRoutine());
        }
    }

    /// <summary>
    /// Waits until a current state exists, then tries the hub reload once per frame. The update
    /// alert is shown at most once per run, and only when no tutorial, window or state switch is in
    /// the way. Closing the alert requests the Hub state; while that switch runs, TryReloadHub
    /// returns true and the loop ends.
    /// </summary>
    IEnumerator TryReloadRoutine()
    {
        bool alert = false;
        while (StateManager.Current == null)
        {
            yield return null;
        }
        while (!TryReloadHub())
        {
            if (!alert && !StateManager.IsSwitching && !StateManager.Current.IsShowingTutorial && PlayerProgress.Instance.Tutorial.IsComplete && !TutorialPanel.IsShowed && StateManager.Current.IsCanShowUpdateAlert && !BaseWindow.AllWindows.Any() && WindowPrefabs.Instance != null)
            {
                bool showAlert = true;
                // Win and lose screens never show the alert. Reward screens show it only after
                // their rewards are displayed. Every other state allows it.
                switch (StateManager.CurrentState)
                {
                    case StateManager.State.WinPvE:
                    case StateManager.State.LosePvE:
                    case StateManager.State.WinPvP:
                    case StateManager.State.LosePvP:
                    case StateManager.State.LoseEventPVP:
                    case StateManager.State.WinEventPVP:
                        showAlert = false;
                        break;

                    case StateManager.State.BattleReward:
                    case StateManager.State.BattleRewardPvP:
                    case StateManager.State.BattleRewardEventPvP:
                        var reward = StateManager.Current as StateBattleReward;
                        showAlert = reward != null && reward.RewardScreen.IsRewardsShowed;
                        break;
                }

                if (showAlert)
                {
                    // Set before the dialog is created, so a failure here is not retried in later
                    // frames.
                    alert = true;
                    try
                    {
                        var dialog = Instantiate(WindowPrefabs.Instance.updateAlert);
                        dialog.Closed += () => { StateManager.SetState(StateManager.State.Hub, false); };
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarningF("Exception while try to show update-alert: {0}", e);
                    }
                }
            }

            yield return new WaitForEndOfFrame();
        }
        ReloadConfigs();
        currentConfigsReloadCoroutine = null;

    }

    /// <summary>
    /// During a state switch it returns true only if the target is Hub or LoadingPvP, and it starts
    /// no new switch. When idle in the Hub with no tutorial, open windows or treasury operation, it
    /// forces a Hub reload and returns true. Otherwise it returns false.
    /// </summary>
    bool TryReloadHub()
    {
        if (StateManager.IsSwitching)
        {
            return StateManager.SwithingTo == StateManager.State.Hub || StateManager.SwithingTo == StateManager.State.LoadingPvP;
        }
        else if (StateManager.CurrentState == StateManager.State.Hub && !StateManager.Current.IsShowingTutorial && !BaseWindow.AllWindows.Any() && !TreasuryController.Instance.IsLastOperationInProgress)
        {
            StateManager.SetState(StateManager.State.Hub, true);
            return true;
        }
        return false;
    }

    void ReloadConfigs()
    {
        // Progress is saved before the databases are re-read.
        PlayerProgress.Instance.Save();
        List<string> configsToLoad = new List<string>();
        // Base configs and event configs are read in a single ReadDB call, base configs first.
        configsToLoad.AddRange(Configs.BaseConfigs);
        configsToLoad.AddRange(Configs.Events);
        Loader.ReadDB(configsToLoad.ToArray());

        InstancesSystem.Instance.Load(Configs.Instances);
        AreaSystem.Instance.Load(Configs.Area);

        Localizer.Instance.Reload();
        Store.RequestSkuDetails();

        ManagerCaller.Instance.LoadProfile();

        Debug.Log("New configs are applied");

        // Event configs changed, so event progress is requested again and the treasury cache is
        // dropped before its status is refreshed.
        ClientProgress.Instance.RequestProgressOfAllEvents(); // because event configs are reloaded
        TreasuryController.Instance.InvalidateTreasuryCache();
        TreasuryController.Instance.RequestTreasuryStatus();

        // The flag is cleared before the chest stars are updated and ad constraints are loaded.
        IsWaitingForConfigsReloadNow = false;
        AreaSystem.Instance.UpdateStarsForChests();
        AdsController.Instance.LoadConstrains();
    }
}
