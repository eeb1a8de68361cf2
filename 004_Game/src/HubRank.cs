/*
 * Displays a player's rank: a localized title, the grade number, and one set of grade images taken
 * from rankImages, which are flattened into titleImages on first use. It follows the player passed
 * to SetPlayer, or else PlayerProgress.Instance, and Update re-renders whenever GradesCollected
 * changes, reusing the flags from the last render. In offline or online event battles, a player
 * other than the local one is shown as a bot flag instead, and the other children are destroyed.
 * BuildForRating renders a rank for a given grade count without a real player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game;
using Game.Battle;
using Game.Common;
using Game.Settings;
using Local;

public class HubRank : MonoBehaviour {
    [SerializeField] private Text gradeLabel;
    [SerializeField] private RankImages[] rankImages;
    [SerializeField] private Text rankText;
    [SerializeField] private Image botFlag;
    [SerializeField] private BotFlag[] botFlagsInfo;

    /// <summary>
    /// Flat list of every grade's image set, in rankImages order and then grade order.
    /// CurrentGradeIcon indexes into it.
    /// </summary>
    private List<TitleImages> titleImages = new List<TitleImages>();

    private PlayerProgress player;
    private bool isInited;
    /// <summary>
    /// Once set, UpdateState skips the normal rank rendering, since the children it would use were
    /// destroyed.
    /// </summary>
    private bool isBuiltAsBotFlag;

    /// <summary>
    /// These three fields hold the arguments and grade count of the latest render, which Update
    /// replays.
    /// </summary>
    private bool lastOnAwake;
    private bool lastCheckLastLevelUp;
    private int lastGradesCollected;

    [Serializable]
    private struct BotFlag {
        [SerializeField] public BotFlagType flagType;
        [SerializeField] public Sprite sprite;
    }

    [Serializable]
    private struct RankImages {
        [SerializeField] public GradeImages[] grades;

        [Serializable]
        public struct GradeImages {
            [SerializeField] public Image[] images;
        }
    }

    private struct TitleImages {
        public Image[] images;
    }

    /// <summary>
    /// Builds a throwaway bot PlayerProgress and adds TargetGlory to its Glory once per grade, so
    /// its title and icon follow PlayerProgress's own rules. The label shows the grade count plus
    /// one; for example, 2 collected shows 3.
    /// </summary>
    public void BuildForRating(int gradesCollected) {
        var tempPlayer = new PlayerProgress(0, 0, 0, 0, 0, 0,
            "Bot", new SquadProgress(new HeroProgress[0]), new InventoryProgress(new InventorySlot[0]),
            new HashSet<HeroProgress>(), new HashSet<int>(),
            SingletonBehaviour<PlayerSettings>.Instance.MaxLifes,
            DateTime.UtcNow, DateTime.UtcNow, 0, 0);
        
        for (var i = 0; i < gradesCollected; i++)
            tempPlayer.Glory += tempPlayer.TargetGlory;
        
        if (rankText != null)
            Localizer.LocalizeAndShow(rankText, "playerTitle " + tempPlayer.CurrentTitle);

        if (gradeLabel != null)
        {
            gradeLabel.text = (gradesCollected + 1).ToString();
        }
        
        if (titleImages != null && titleImages.Count > 0)
        {
            // The clamp maps out-of-range icon indexes to the first or last image set.
            SetTitleImages(titleImages[Mathf.Clamp(tempPlayer.CurrentGradeIcon, 0, titleImages.Count - 1)]);
        }
    }

    /// <summary>
    /// isInited makes a later Awake skip its own render, for example when the object is activated
    /// after SetPlayer.
    /// </summary>
    public void SetPlayer(PlayerProgress player, bool checkLastLevelUp = false)
    {
        this.player = player;
        UpdateState(false, checkLastLevelUp);
        isInited = true;
    }
    
    public void SetPlayerTitle(int title) {
        Localizer.LocalizeAndShow(rankText, "playerTitle " + title);
    }

    /// <summary>
    /// Falls back to the local player when no player was assigned.
    /// </summary>
    private PlayerProgress Player {
        get { return player ?? PlayerProgress.Instance; }
    }

    private void Awake() {
        if (!isInited)
        {
            UpdateState(true, false);
        }
    }

    private void Update()
    {
        // Polls every frame and re-renders only when the collected grade count moved.
        if (Player != null && Player.GradesCollected != lastGradesCollected)
            UpdateState(lastOnAwake, lastCheckLastLevelUp);
    }

    private void Initialize() {

        rankImages.AsEnumerable().SelectMany(rank => rank.grades).ToList()
                .ForEach(grade => titleImages.Add(new TitleImages { images = grade.images }));
    }

    private void UpdateState(bool onAwake, bool checkLastLevelUp) {
        lastOnAwake = onAwake;
        lastCheckLastLevelUp = checkLastLevelUp;
       
        if (titleImages.Count < 1)
            Initialize();

        if (Player == null || transform == null)
            return;

        // The bot flag path applies only in GameOffline or GameOnlineEvent sessions, only for a
        // player other than the local one, and only when a botFlag image is assigned.
        if (SingletonBehaviour<Session>.Instance != null)
            if (SingletonBehaviour<Session>.Instance is GameOffline || SingletonBehaviour<Session>.Instance is Game.Battle.GameOnlineEvent)
                if (Player != Local.PlayerProgress.Instance && botFlag != null) {
                    // Destroys direct children other than the flag; deeper descendants go with
                    // their parents.
                    var children = transform.GetComponentsInChildren<Transform>(true);
                    foreach (var child in children.Where(child => child != null && child.parent == transform && child != botFlag.transform))
                        Destroy(child.gameObject);

                    // Brigants is replaced in both branches: online events use the first battle's
                    // flag of the last started event, and offline games use the current battle's
                    // player flag.
                    var flag = BotFlagType.Brigants;
                    if(SingletonBehaviour<Session>.Instance is Game.Battle.GameOnlineEvent)
                        flag = GameEvent.EventsController.Instance.LastStartedEventInfo.Battles.First().Flag;
                    else
                        flag = SingletonBehaviour<InstancesSystem>.Instance.CurrentBattleInfo.Player.Flag;

                    
                    // On a struct array, FirstOrDefault yields a default BotFlag with a null
                    // sprite when nothing matches, so the flag stays hidden.
                    var botFlagInfo = botFlagsInfo.FirstOrDefault(i => i.flagType == flag);

                    if (botFlagInfo.sprite != null)
                    {
                        botFlag.sprite = botFlagInfo.sprite;
                        botFlag.gameObject.SetActive(true);
                    }

                    if (gradeLabel != null)
                    {
                        gradeLabel.enabled = false;
                    }

                    isBuiltAsBotFlag = true;
                    return;
                }

        if (!isBuiltAsBotFlag) {
            var finalGradeWasCollected = Player.GradesCollected;
            lastGradesCollected = finalGradeWasCollected;
            // With checkLastLevelUp, the label shows the grades gained in the last level-up
            // instead; for example, Grade 7 after PreviousGrade 5 gives 2, shown as 3.
            // lastGradesCollected still keeps the real count for Update.
            if(checkLastLevelUp && Player.LastLevelUpInfo != null)
                finalGradeWasCollected = Player.Grade - Player.LastLevelUpInfo.PreviousGrade;
            
            if (rankText != null) {
                Localizer.LocalizeAndShow(rankText, "playerTitle " + Player.CurrentTitle);
            }
            
            if (gradeLabel != null)
            {
                gradeLabel.enabled = true;
                gradeLabel.text = (finalGradeWasCollected + 1).ToString();
            }

            if (titleImages != null && titleImages.Count > 0)
            {
                SetTitleImages(titleImages[Mathf.Clamp(Player.CurrentGradeIcon, 0, titleImages.Count - 1)]);
            }

            // Outside Awake the bot flag object is destroyed; during Awake it is kept.
            if (botFlag != null && !onAwake)
                Destroy(botFlag.gameObject);
        }
    }

    /// <summary>
    /// Hides every Image in this hierarchy, inactive ones included, then activates the chosen set.
    /// A null or empty set returns before anything is hidden.
    /// </summary>
    private void SetTitleImages(TitleImages titleImages)
    {
        if (titleImages.images == null || titleImages.images.Length < 1)
            return;
        
        var images = GetComponentsInChildren<Image>(true);

        foreach(var i in images)
            if(i != null)
                i.gameObject.SetActive(false);

        foreach (var i in titleImages.images)
            if(i != null)
                i.gameObject.SetActive(true);
    }
}
