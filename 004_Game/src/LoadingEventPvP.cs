/*
 * Drives the event PvP screen shown before a battle and after a win or loss. Awake fills the event
 * texts from EventsController's last started event and chooses the mode from StateManager's state.
 * In the loading state it shows the enemy squad and a countdown and reports the battle start to
 * analytics. In the win or lose state it shows a plain continue panel. Awake then disables the
 * component, and LoadingComplete stores the close callback and enables it again. Only after that
 * does Update react to taps or Escape and Start run the countdown. A tap, Escape or the countdown
 * ending calls CloseLoading, which invokes the callback.
 */
using System;
using System.Collections;
using System.Linq;
using Game.Settings;
using UnityEngine;
using UnityEngine.UI;
using Local;
using Localization;
using Match3.Common;

public class LoadingEventPvP : MonoBehaviour
{
    private const int DEFAULT_HERO_ID = 105;      
    /// <summary>
    /// Countdown length in seconds before the battle closes this screen on its own.
    /// </summary>
    private const float BATTLE_START_TIMING = 10f;
    /// <summary>
    /// How often, in seconds, the countdown label is refreshed.
    /// </summary>
    private const float WAIT_INTERVAL = 0.5f;

    [SerializeField]
    private Text title;
    [SerializeField]
    private Text description;
    [SerializeField]
    private Text botName;
    [SerializeField]
    private Text heroName;
    [SerializeField]
    private Text replica;
    [SerializeField]
    private Image heroIcon;
    [SerializeField]
    private Text enemyHealth;
    [SerializeField]
    private HeroCollectionIcon[] slots;
    [SerializeField]
    private Text timerLabel;
    [SerializeField]
    private GameObject continuePanelWithTimer;
    [SerializeField]
    private GameObject continuePanel;
    [SerializeField]
    private Text loadingText;
    [SerializeField]
    private string loadingLockKey = "loading bar";
    [SerializeField]
    private string tapToContinueLockKey = "tap to cont";

    /// <summary>
    /// Wall-clock moment at which the countdown ends; set when the countdown starts.
    /// </summary>
    private DateTime gameStartTime = new DateTime();

    private Action onClose;
    private bool isNeedTimer;

    public void LoadingComplete(Action onClose)
    {
        // Unity's overloaded equality makes this true for a destroyed component, so a late call
        // after destruction does nothing.
        if (this == null)
        {
            return;
        }
        this.onClose = onClose;
        // Turning the component on lets Update handle input; Unity also defers Start until this
        // point, so the countdown begins only after loading completes.
        enabled = true;
    }

    private void Awake()
    {
        EventSettings eventInfo = GameEvent.EventsController.Instance.LastStartedEventInfo;
        if (eventInfo == null)
        {
            // Without event info nothing is filled, and the component stays enabled.
            return;
        }
        Localizer.LocalizeAndShow(title, eventInfo.TitleLocalizationKey);
        Localizer.LocalizeAndShow(description, eventInfo.DescriptionLocalizationKey);
        SetUpReplica(eventInfo);
        // The name text written by SetUpReplica is split onto lines at each space, and a line
        // break is appended when there is none; for example, a two-word name becomes two lines and
        // a one-word name gets an empty second line.
        heroName.text = heroName.text.Replace(' ', '\n');
        if (heroName.text.IndexOf('\n') < 0)
        {
            heroName.text += '\n';
        }

        switch (StateManager.CurrentState)
        {
            case StateManager.State.LoadingEventPVP:
                SetEnemySquad();
                isNeedTimer = true;
                SetTimer(BATTLE_START_TIMING);
                GameAnalyticsTracker.StartEventBattle(eventInfo.EventId);
                break;
            case StateManager.State.WinEventPVP:
                isNeedTimer = false;
                break;
            case StateManager.State.LoseEventPVP:
                isNeedTimer = false;
                break;
        }
        
        continuePanelWithTimer.SetActive(isNeedTimer);
        continuePanel.SetActive(!isNeedTimer);
        // Keeps Update from closing the screen before LoadingComplete provides a callback.
        enabled = false;
    }

    private void Start()
    {
        if (isNeedTimer)
        {
            StartCoroutine(TimerCoroutine());
        }
        else if (StateManager.CurrentState == StateManager.State.LoseEventPVP)
        {
            // Only the loss screen relabels the loading text to the tap-to-continue key.
            Localizer.LocalizeAndShow(loadingText, tapToContinueLockKey);
        }
    }

    private IEnumerator TimerCoroutine()
    {
        // Remaining time is recomputed from the wall clock on each pass, so slow frames do not
        // stretch the countdown.
        gameStartTime = DateTime.UtcNow.AddSeconds(BATTLE_START_TIMING);
        SetTimer(BATTLE_START_TIMING);
        double secondsToStart = BATTLE_START_TIMING;
        do
        {
            SetTimer(secondsToStart);
            yield return new WaitForSeconds(WAIT_INTERVAL);
            secondsToStart = (gameStartTime - DateTime.UtcNow).TotalSeconds;
        } while(secondsToStart.CompareTo(0d) > 0);
        SetTimer(0d);
        CloseLoading();
    }

    private void SetTimer(double timer)
    {
        // Shows only whole seconds, truncated: 9.6 seconds displays as 00:09 and 10 as 00:10.
        timerLabel.text = string.Format("00:{0:00}", (int)timer);
    }

    private void Update()
    {
        // A left click or tap always closes; Escape closes only once the tutorial is partially
        // completed.
        if (Input.GetMouseButtonDown(0) 
            || (Input.GetKeyDown(KeyCode.Escape) && TutorialBase.IsTutorialPartiallyCompleted()))
        {
            CloseLoading();
        }
    }

    private void CloseLoading()
    {
        // The callback is copied to a local before the null check and the call.
        var temp = onClose;
        if (temp != null)
        {
            temp();
        }
    }

    /// <summary>
    /// Fills the slots in order with the enemy's non-null heroes, skipping null slots, and builds
    /// every slot after the last hero as locked. Example with heroes A, null, B and four slots:
    /// slot 0 gets A, the null hero is skipped, slot 1 gets B, and slots 2 and 3 are locked. Heroes
    /// beyond the slot count are not shown. An empty hero array leaves all slots untouched.
    /// </summary>
    private void SetEnemySquad()
    {
        PlayerProgress enemySquad = GameEvent.EventsController.Instance.EnemyProgress;
        if (enemySquad == null)
        {
            return;
        }
        Localizer.LocalizeAndShow(botName, enemySquad.Name);
        enemyHealth.text = GameEvent.EventsController.Instance.EnemyHealth.ToString();
        HeroProgress[] heroes = enemySquad.Squad.Heroes;
        int heroIdx = 0;
        int slotIdx = 0;
        int heroesLen = heroes.Length;
        int slotsLen = slots.Length;
        while (heroIdx < heroesLen && slotIdx < slotsLen)
        {
            while (heroes[heroIdx] == null)
            {
                // Trailing null heroes end the fill: all remaining slots are locked and the method
                // returns.
                if (++heroIdx >= heroesLen)
                {
                    while (slotIdx < slotsLen)
                    {
                        var lockedSlot = slots[slotIdx++];
                        if (lockedSlot != null)
                        {
                            lockedSlot.BuildLocked();
                        }
                    }
                    return;
                }
            }
            while (slots[slotIdx] == null)
            {
                if (++slotIdx >= slotsLen)
                {
                    return;
                }
            }
            slots[slotIdx].BuildForHero(heroes[heroIdx], heroes[heroIdx].Settings);
            // After placing the last hero, the rest of the slots are locked. The indices then move
            // past the ends, which stops the outer loop.
            if (heroIdx + 1 >= heroesLen)
            {
                ++slotIdx;
                while (slotIdx < slotsLen)
                {
                    var lockedSlot = slots[slotIdx++];
                    if (lockedSlot != null)
                    {
                        lockedSlot.BuildLocked();
                    }
                }
            }
            ++heroIdx;
            ++slotIdx;
        }
    }

    /// <summary>
    /// Looks for a hero whose class is accepted by heroClass.Contains. It tries the player's squad
    /// first, then all of the player's heroes, then every hero definition, and returns the first
    /// match. It returns null if none is found.
    /// </summary>
    private HeroSettings GetVulnerableForEnemyHero(HeroClass heroClass)
    {
        // 1st attempt
        foreach (var temp in PlayerProgress.Instance.Squad.Heroes)
        {
            if (temp != null && heroClass.Contains(temp.Settings.Class))
            {
                return temp.Settings;
            }
        }
        // 2nd attempt
        foreach (var temp in PlayerProgress.Instance.AllHeroes)
        {
            if (temp != null && heroClass.Contains(temp.Settings.Class))
            {
                return temp.Settings;
            }
        }
        // 3rd attempt
        foreach (var temp in HeroSettings.AllInstances)
        {
            if (heroClass.Contains(temp.Class))
            {
                return temp;
            }
        }
        return null;
    }
    
    private void SetUpReplica(EventSettings eventInfo)
    {
        // The replica always uses the hero with the fixed id; if no such hero exists, the icon and
        // name keep their current content.
        var hero = HeroSettings.AllInstances.FirstOrDefault(h => h.Id == DEFAULT_HERO_ID);

        if (hero != null)
        {
            heroIcon.sprite = GameObjectsImagesUtils.LoadHeroIcon(hero);
        }
        if (hero != null)
        {
            Localizer.LocalizeAndShow(heroName, hero.ItemName);
        }
        // The replica line comes from the event's own localization key, whatever hero was found.
        Localizer.LocalizeAndShow(replica, eventInfo.VulnerableDescrLocKey);
    }
}
