/*
 * Drives the hero-collection tutorials as one coroutine. Start asks NeedShow for the next pending
 * tutorial and locks the back button, tagged objects, page swiping and hero taps. It then runs the
 * matching step coroutine and asks NeedShow again until it returns None, and only then unlocks.
 * Each tutorial's completion is kept in PlayerPrefs under its enum name with value 2, read by
 * IsShowed and written by Showed, so the order of checks in NeedShow decides which tutorial runs
 * first. Step coroutines guide the player by highlighting targets with TutorialHighlight, showing
 * TutorialPanel text, and polling window singletons such as HeroInfoWindow and EquipmentWindow
 * frame by frame.
 */
using Game.Settings;
using Local;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.EventSystems;

public sealed class TutorialHeroes : TutorialBase
{
    /// <summary>
    /// Members are turned into PlayerPrefs keys through ToString, so renaming one loses its stored
    /// completion state; None (-1) is treated as already shown.
    /// </summary>
    public enum TutorialType
    {
        None = -1,
        EquipItem,
        SwipePages,
        SecondHero,
        SecondSlot,
        SetsInfo
    }

    /// <summary>
    /// PlayerPrefs keys behind IsHeroJustRewarded and IsSlotJustRewared.
    /// </summary>
    private const string PREFS_TUTORIAL_SECOND_HERO_REWARDED = "tutrlScndHrRwrd";
    private const string PREFS_TUTORIAL_SECOND_HERO_SLOT_REWARDED = "tutrlScndHrSltRwrd";

    [SerializeField]
    private HeroCollectionScreen ui;
    [SerializeField]
    private TutorialFinger fingerPrefab;

    [SerializeField]
    private string equipItemHero1 = "tut equip item hero 1";
    [SerializeField]
    private string equipItemHero2 = "tut equip item hero 2";

    [SerializeField]
    private string equipItemSlot1 = "tut equip item slot 1";
    [SerializeField]
    private string equipItemSlot2 = "tut equip item slot 2";
    /// <summary>
    /// Text pages handed to TutorialPanel.ShowBottom by the step coroutines.
    /// </summary>
    [SerializeField]
    private List<string> equipItemHero;
    [SerializeField]
    private List<string> equipItemSlot;

    [SerializeField]
    private string equipItemSlotInWindow1 = "tut equip item slot wnd 1";
    [SerializeField]
    private string equipItemSlotInWindow2 = "tut equip item slot wnd 2";
    [SerializeField]
    private List<string> equipItemSlotInWindow;

    [SerializeField]
    private string secondHeroSlot1 = "tut second hero 1";
    [SerializeField]
    private string secondHeroSlot2 = "tut second hero 2";
    [SerializeField]
    private List<string> secondHeroSlot;

    [SerializeField]
    private string setInfo = "tut set info 1";
    [SerializeField]
    private List<string> setInfoTutorial;

    /// <summary>
    /// When true, Start exits before any tutorial runs; NonSerialized keeps it out of Unity
    /// serialization.
    /// </summary>
    [NonSerialized]
    public static bool SkipTutorial;
    /// <summary>
    /// Settings Id searched by GetFirstHero and GetFirstHeroIcon; TutorialSecondHero prefers this
    /// hero outside second-slot mode.
    /// </summary>
    public const int FirstHeroId = 507;

    /// <summary>
    /// True is stored as 1 and false as 2; only 1 reads as true, so a key that was never written
    /// (default 0) also reads false.
    /// </summary>
    public static bool IsSlotJustRewared
    {
        get { return PlayerPrefs.GetInt(PREFS_TUTORIAL_SECOND_HERO_SLOT_REWARDED, 0) == 1; }
        set { PlayerPrefs.SetInt(PREFS_TUTORIAL_SECOND_HERO_SLOT_REWARDED, value ? 1 : 2); }
    }

    /// <summary>
    /// Same encoding as IsSlotJustRewared; NeedShow requires this to be true before it offers
    /// SecondHero, and TutorialSecondHero clears it once the hero is placed.
    /// </summary>
    public static bool IsHeroJustRewarded
    {
        get { return PlayerPrefs.GetInt(PREFS_TUTORIAL_SECOND_HERO_REWARDED, 0) == 1; }
        set { PlayerPrefs.SetInt(PREFS_TUTORIAL_SECOND_HERO_REWARDED, value ? 1 : 2); }
    }

    /// <summary>
    /// Marks every enum value as shown; Showed ignores None, so one key is written per real
    /// tutorial.
    /// </summary>
    private static void Skip()
    {
        foreach (TutorialType value in Enum.GetValues(typeof(TutorialType)))
        {
            Showed(value);
        }
    }

    /// <summary>
    /// Returns the first pending tutorial in a fixed priority. It returns nothing until the heroes
    /// collection is unlocked. Then EquipItem if an unlocked slot holds an item, SecondHero if more
    /// than one hero exists and the reward flag is set, SecondSlot if the squad has several places
    /// with one empty and SecondHero is done, and finally SetsInfo once area index 1 is completed.
    /// SwipePages is never returned. Example: EquipItem shown, two heroes, flag set and SecondHero
    /// not shown gives SecondHero.
    /// </summary>
    public static TutorialType NeedShow
    {
        get
        {
            PlayerProgress playerProgress = PlayerProgress.Instance;
            if (!playerProgress.Info.HeroesCollection)
            {
                return TutorialType.None;
            }
            if (!IsShowed(TutorialType.EquipItem) && playerProgress.Inventory.UnlockedSlots.Any(slot => slot != null && slot.Item != null))
            {
                return TutorialType.EquipItem;
            }
            IEnumerable<HeroProgress> heroes = playerProgress.HeroesInSquadAndCollection;
            if (!IsShowed(TutorialType.SecondHero) && heroes.Count() > 1 && IsHeroJustRewarded)
            {
                return TutorialType.SecondHero;
            }
            // SecondSlot is offered only after SecondHero is marked shown, so the two always run
            // in that order.
            if (playerProgress.Squad.Heroes.Length > 1 && playerProgress.Squad.Heroes.Any(hero => hero == null))
            {
                if (!IsShowed(TutorialType.SecondSlot) && IsShowed(TutorialType.SecondHero))
                {
                    return TutorialType.SecondSlot;
                }
            }

            if (!IsShowed(TutorialType.SetsInfo) && AreaSystem.Instance.GetByIndex(1).IsCompletedArea)
            {
                return TutorialType.SetsInfo;
            }
            return TutorialType.None;
        }
    }

    /// <summary>
    /// Linear search by settings Id; returns null when the first hero is not in the sequence.
    /// </summary>
    private static HeroProgress GetFirstHero(IEnumerable<HeroProgress> heroes)
    {
        foreach (HeroProgress hero in heroes)
        {
            if (hero.Settings.Id == FirstHeroId)
            {
                return hero;
            }
        }
        return null;
    }

    /// <summary>
    /// Same search over collection icons, skipping icons whose SelfHero is null.
    /// </summary>
    private static HeroCollectionIconBase GetFirstHeroIcon(List<HeroCollectionIconBase> heroes)
    {
        foreach (HeroCollectionIconBase hero in heroes)
        {
            if (hero.SelfHero != null && hero.SelfHero.Id == FirstHeroId)
            {
                return hero;
            }
        }
        return null;
    }

    /// <summary>
    /// A tutorial counts as shown only when its key holds exactly 2.
    /// </summary>
    public static bool IsShowed(TutorialType type)
    {
        return type == TutorialType.None || (PlayerPrefs.GetInt(type.ToString(), 0) == 2);
    }

    /// <summary>
    /// Writes 2 under the enum name and saves at once, so completion survives a quit right after
    /// the step.
    /// </summary>
    public static void Showed(TutorialType type)
    {
        if (type != TutorialType.None)
        {
            PlayerPrefs.SetInt(type.ToString(), 2);
            PlayerPrefs.Save();
            Debug.Log("Trigger showed: " + type);
        }
    }

    /// <summary>
    /// Same result as Showed, but skips the write and save when the key already holds 2.
    /// </summary>
    public static void SetTriggerIfNeeded(TutorialType trigger)
    {
        if (!IsShowed(trigger))
        {
            Showed(trigger);
        }
    }

    /// <summary>
    /// Runs as a Unity coroutine when the component starts. NeedShow is re-evaluated after each
    /// step, so a step that returns without marking itself shown is selected again on the next
    /// pass.
    /// </summary>
    public IEnumerator Start()
    {
        var tutorial = NeedShow;

        if (tutorial == TutorialType.None || SkipTutorial)
        {
            yield break;
        }

        // Input stays locked for the whole sequence; TapOnHeroEnabled is static, so every
        // HeroCollectionScreen sees the change.
        BlockGUI(true);
        ui.SwipePagesEnabled = false;
        HeroCollectionScreen.TapOnHeroEnabled = false;

        do
        {
            switch (tutorial)
            {
                case TutorialType.EquipItem:
                    yield return StartCoroutine(TutorialEquipItem());
                    break;
                case TutorialType.SwipePages:
                    yield return StartCoroutine(TutorialSwipePages());
                    break;
                case TutorialType.SecondHero:
                    yield return StartCoroutine(TutorialSecondHero());
                    break;
                case TutorialType.SecondSlot:
                    yield return StartCoroutine(TutorialSecondSlot());
                    break;
                case TutorialType.SetsInfo:
                    yield return StartCoroutine(TutorialSetsInfo());
                    break;
                default:
                    yield return null;
                    break;
            }
            tutorial = NeedShow;
        }
        while (tutorial != TutorialType.None);

        BlockGUI(false);
        ui.SwipePagesEnabled = true;
        HeroCollectionScreen.TapOnHeroEnabled = true;
    }

    /// <summary>
    /// True disables the screen's back button and every object tagged ObjectToLock, and false
    /// re-enables them; FindGameObjectsWithTag returns only active objects, so objects inactive at
    /// the call are not touched.
    /// </summary>
    private void BlockGUI(bool enable)
    {
        DisableUI.SetEnabled(ui.BackButton.gameObject, !enable, false, false, false, true);

        GameObject[] objArray = GameObject.FindGameObjectsWithTag("ObjectToLock");
        for (int i = 0; i < objArray.Length; i++)
        {
            DisableUI.SetEnabled(objArray[i].gameObject, !enable, false, false, false, true);
        }
    }

    /// <summary>
    /// Looks for a hero with a slot type that some unequipped item matches, where the item's class
    /// and minimum level also fit the hero. It then guides three taps: the hero icon, the matching
    /// slot in HeroInfoWindow, and the first item in EquipmentWindow. Squad heroes are searched
    /// before the whole collection.
    /// </summary>
    private IEnumerator TutorialEquipItem()
    {
        List<ItemProgress> allItems = PlayerProgress.Instance.Inventory.UnlockedSlots
            .Where(slot => slot.Item != null)
            .Select(slot => slot.Item)
            .ToList();

        //поиск первого свободного слота среди всех доступных предметов
        HeroCollectionIconBase icon = null;
        // After the loops, itemType keeps the slot type of the match and is used later to pick the
        // HeroItemSlot.
        ItemSettings.ItemType itemType = ItemSettings.ItemType.None;
        bool found = false;
        foreach (HeroProgress hero in PlayerProgress.Instance.Squad.Heroes)
        {
            if (found)
            {
                break;
            }
            if (hero == null)
            {
                continue;
            }
            for (int slot = 0, size = hero.GetItemsCount(); slot < size && !found; slot++)
            {
                itemType = hero.Settings.Inventory[slot];
                foreach (ItemProgress item in allItems)
                {
                    // The class test needs every class bit of the hero to be set in the item: item
                    // class 0b011 fits hero class 0b001 but not 0b100.
                    if (item.Settings.Type == itemType &&
                        (item.Settings.Class & hero.Settings.Class) == hero.Settings.Class
                        && item.Settings.MinLvl <= hero.CurrentLevel
                        && !PlayerProgress.Instance.IsItemEquipped(item))
                    {
                        // Only heroes that have a squad icon count; a fitting hero without one
                        // leaves found false and the search goes on.
                        foreach (var iconObj in ui.SquadIcons)
                        {
                            if (iconObj.SelfHeroLocal == hero)
                            {
                                icon = iconObj;
                                found = true;
                                break;
                            }
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }
            }
        }
        // Second pass over all heroes, matched against collection icons; it breaks at once if the
        // squad pass already found a target.
        foreach (HeroProgress hero in PlayerProgress.Instance.AllHeroes)
        {
            if (found)
            {
                break;
            }
            if (hero == null)
            {
                continue;
            }
            for (int slot = 0, size = hero.GetItemsCount(); slot < size && !found; slot++)
            {
                itemType = hero.Settings.Inventory[slot];
                foreach (ItemProgress item in allItems)
                {
                    if (item.Settings.Type == itemType && (item.Settings.Class & hero.Settings.Class) == hero.Settings.Class
                         && item.Settings.MinLvl <= hero.CurrentLevel && !PlayerProgress.Instance.IsItemEquipped(item))
                    {
                        foreach (var iconObj in ui.CollectionIcons)
                        {
                            if (iconObj.SelfHeroLocal == hero)
                            {
                                icon = iconObj;
                                found = true;
                                break;
                            }
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }
            }
        }

        // No fitting hero and item pair: the tutorial is marked shown so NeedShow stops choosing
        // it.
        if (icon == null)
        {
            Showed(TutorialType.EquipItem);
            yield break;
        }

        List<GameAnalyticsTracker.TutorialSteps> analyticsSteps =
            new List<GameAnalyticsTracker.TutorialSteps>
            {
                GameAnalyticsTracker.TutorialSteps.TutorialStep28
            };
        // Dismissing the panel resets the highlight. The highlight then fades out, and its onEnd
        // hides the panel and, 0.65 s later, opens hero info by briefly re-enabling the static tap
        // flag around TryShowHeroInfo.
        TutorialPanel.ShowBottom(icon.gameObject, () => { TutorialHighlight.Instance.Reset(); }, equipItemHero, analyticsSteps);
        bool canShowNext = false;
        TutorialHighlight.Instance.Highlight(icon.gameObject, UIHelper.FindRootCanvas(icon.gameObject), () =>
        {
            TutorialPanel.Hide();
            Coroutiner.InvokeAfterDelay(0.65f, () =>
            {
                canShowNext = true;
                HeroCollectionScreen.TapOnHeroEnabled = true;
                ui.TryShowHeroInfo(icon.transform as RectTransform);
                HeroCollectionScreen.TapOnHeroEnabled = false;
            });
        });

        // Waits until the info window exists and the delayed callback has set canShowNext.
        while (HeroInfoWindow.Instance == null || !canShowNext)
        {
            yield return null;
        }

        HeroItemSlot itemSlot = null;
        // If several active slots share the type, the last one wins.
        foreach (var slot in HeroInfoWindow.Instance.EquipmentSlots)
        {
            if (slot != null && slot.gameObject.activeSelf && slot.Type == itemType)
            {
                itemSlot = slot;
            }
        }
        if (itemSlot == null)
        {
            Debug.LogErrorF("UI косячное, нет кнопки слота героя типа {0}", itemType);
            yield break;
        }

        bool equipWindowEnd = false;
        // System clicks stay blocked until the equipment window has closed.
        StateManager.BlockSystemClick = true;
        TutorialHighlight.Instance.Highlight(itemSlot.gameObject, UIHelper.FindRootCanvas(itemSlot.gameObject), () =>
        {
            TutorialPanel.Hide();
            Coroutiner.InvokeAfterDelay(0.65f, () =>
            {
                itemSlot.OnPointerClick();
                equipWindowEnd = true;
            });
        });

        analyticsSteps = new List<GameAnalyticsTracker.TutorialSteps>
            {
                GameAnalyticsTracker.TutorialSteps.TutorialStep28
            };
        TutorialPanel.ShowBottom(itemSlot.gameObject, () => { TutorialHighlight.Instance.Reset(); }, equipItemSlot, analyticsSteps);

        // Leaves once the window exists or the delayed slot click has run.
        while (EquipmentWindow.Instance == null && !equipWindowEnd)
        {
            yield return null;
        }

        EquipmentWindow.Instance.BlockGui(true);

        analyticsSteps = new List<GameAnalyticsTracker.TutorialSteps>
            {
                GameAnalyticsTracker.TutorialSteps.TutorialStep30
            };
        EquipmentWindowSlot itemSlotInEquipmentWindow = EquipmentWindow.Instance == null ? null : EquipmentWindow.Instance.FirstSlotElementUI;
        if (itemSlotInEquipmentWindow != null)
        {

            // On dismissal, analytics step 31 is sent and every IPointerClickHandler under the
            // first slot gets a synthetic click from the current EventSystem.
            TutorialPanel.ShowBottom(itemSlotInEquipmentWindow.gameObject,
                () =>
                {
                    TutorialPanel.Hide(() =>
                    {
                        GameAnalyticsTracker.TutorialStep(GameAnalyticsTracker.TutorialSteps.TutorialStep31);
                        foreach (var t in itemSlotInEquipmentWindow.gameObject.GetComponentsInChildren<IPointerClickHandler>())
                        {
                            t.OnPointerClick(new PointerEventData(EventSystem.current));
                        }
                    });
                }, equipItemSlotInWindow, analyticsSteps);
        }

        // Completion is stored only after the equipment window closes; the step then also waits
        // for the hero info window to close before Start continues.
        while (EquipmentWindow.Instance != null)
        {
            yield return null;
        }
        Showed(TutorialType.EquipItem);
        StateManager.BlockSystemClick = false;
        while (HeroInfoWindow.Instance != null)
        {
            yield return null;
        }
    }

    private IEnumerator TutorialSwipePages()
    {
        while (true)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Teaches dragging a collection hero into a squad place. Normal mode targets the hero with
    /// FirstHeroId and the place of the lowest-level squad hero. Second-slot mode applies when
    /// SecondHero is already shown, as when called from TutorialSecondSlot, and uses the first
    /// listed hero and the first empty place. A finger shows the drag. If the place was occupied
    /// and now holds the chosen hero, a text panel appears and SecondHero is marked done.
    /// </summary>
    private IEnumerator TutorialSecondHero()
    {
        PlayerProgress player = PlayerProgress.Instance;
        var heroes = PlayerProgress.Instance.AllHeroes.ToList();
        bool secondSlotMode = IsShowed(TutorialType.SecondHero);
        // Leaves without any effect when there is no hero or the squad has more than two places.
        if (heroes.Count < 1 || player.Squad.Heroes.Length > 2)
        {
            yield break;
        }
        // heroes[0] is used when the first hero is absent.
        var hero = secondSlotMode ? heroes[0] : GetFirstHero(heroes);
        if (hero == null)
        {
            hero = heroes[0];
        }

        HeroCollectionIconBase icon = secondSlotMode ? null : GetFirstHeroIcon(ui.CollectionIcons.ToList());
        if (icon == null)
        {
            foreach (var heroIcon in ui.CollectionIcons)
            {
                if (heroIcon.SelfHeroLocal == hero)
                {
                    icon = heroIcon;
                    break;
                }
            }
        }

        if (icon == null)
        {
            yield break;
        }

        int slot = -1;
        if (secondSlotMode)
        {
            // Second-slot mode takes the first empty squad place.
            for (int i = 0, size = PlayerProgress.Instance.Squad.Heroes.Length; i < size; i++)
            {
                if (PlayerProgress.Instance.Squad.Heroes[i] == null)
                {
                    slot = i;
                    break;
                }
            }
        }
        // Used in normal mode or when no place is empty: picks the place of the lowest-level hero,
        // earliest index on ties; levels 5, 3, 3 give slot 1.
        if (slot < 0)
        {
            int lvl = int.MaxValue;
            for (int i = 0, size = PlayerProgress.Instance.Squad.Heroes.Length; i < size; i++)
            {
                var h = PlayerProgress.Instance.Squad.Heroes[i];
                if (h != null && h.CurrentLevel < lvl)
                {
                    slot = i;
                    lvl = h.CurrentLevel;
                }
            }
        }

        if (slot < 0)
        {
            yield break;
        }

        var slotIcon = ui.SquadIcons.ElementAt(slot);
        // True when the target place already shows a hero; this decides below whether the
        // explanation panel appears.
        var replaceHero = !(slotIcon.SelfHeroLocal == null);

        // Swiping is allowed only for ShowHeroInCollection to page to the hero; when that returns
        // true the coroutine waits one second.
        ui.SwipePagesEnabled = true;
        if (ui.ShowHeroInCollection(hero.Settings))
        {
            ui.SwipePagesEnabled = false;
            yield return new WaitForSeconds(1f);
        }
        ui.SwipePagesEnabled = false;

        // Loops until the pointer has stayed up through a 0.5 s check; needWait records whether
        // the player was holding on the first pass.
        bool needWait;
        bool waitAgain;
        do
        {
            needWait = false;
            waitAgain = false;
            while (Input.GetMouseButton(0))
            {
                needWait = true;
                yield return null;
            }
            if (needWait)
            {
                yield return new WaitForSeconds(0.5f);
                waitAgain = Input.GetMouseButton(0);
            }
        }
        while (waitAgain);

        // The finger hint runs if the player was not holding, or the hero is still outside the
        // squad after the hold; it hides at the next press, and the step goes on 0.5 s after
        // release.
        if (!needWait || !Local.PlayerProgress.Instance.Squad.Heroes.Contains(hero))
        {
            var finger = Instantiate(fingerPrefab);
            finger.transform.SetParent(UIHelper.FindRootCanvas(icon.gameObject).transform, false);
            finger.Drag(icon.transform.position, slotIcon.transform.position, 1f, 0.3f, true);
            while (!Input.GetMouseButtonDown(0))
            {
                yield return null;
            }
            finger.Hide(true);

            while (!Input.GetMouseButtonUp(0))
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);
        }

        if (!replaceHero || slotIcon.SelfHeroLocal == hero)
        {
            if (replaceHero)
            {
                bool end = false;
                // The flag and completion are saved before waiting for the panel, so the step
                // counts even if the panel is never dismissed.
                TutorialPanel.ShowBottom(slotIcon.gameObject, () => { TutorialPanel.Hide(() => { end = true; }); }, secondHeroSlot, null, false);
                IsHeroJustRewarded = false;
                Showed(TutorialType.SecondHero);

                while (!end)
                {
                    yield return null;
                }
            }    
        }    
    }

    /// <summary>
    /// Repeats the drag lesson while the squad has an empty place and any hero exists, then clears
    /// the slot reward flag and marks SecondSlot shown.
    /// </summary>
    private IEnumerator TutorialSecondSlot()
    {
        while (PlayerProgress.Instance.Squad.Heroes.Any(hero => hero == null)
            && PlayerProgress.Instance.AllHeroes.Any(hero => hero != null))
        {
            yield return StartCoroutine(TutorialSecondHero());
        }
        IsSlotJustRewared = false;
        Showed(TutorialType.SecondSlot);
    }

    /// <summary>
    /// Waits for any state switch to finish, then shows the set-info pages unanchored with system
    /// clicks blocked, and marks SetsInfo shown once the panel's hide callback has run.
    /// </summary>
    private IEnumerator TutorialSetsInfo()
    {
        while (StateManager.IsSwitching)
        {
            yield return null;
        }
        bool showed = false;
        StateManager.BlockSystemClick = true;
        TutorialPanel.ShowBottom(() => { TutorialPanel.Hide(() => { showed = true; }); }, setInfoTutorial, null);
        while (!showed)
        {
            yield return null;
        }
        Showed(TutorialType.SetsInfo);
        StateManager.BlockSystemClick = false;
    }
}
