/*
 * Shows one player's PvP squad card: rank, name, a winstreak damage bonus and a row of hero slots
 * with class flags. Awake, or the first Build, creates one icon per configured slot and starts
 * them all locked. Build then fills in rank, name and winstreak, and for a non-null player fills
 * each slot from the squad. A static field carries the local player's winstreak damage from a
 * pre-battle build to the battle-end build. Clicking a slot that holds one of the local player's
 * heroes opens a hero info window, unless DisableSquadClick was called.
 */
using System;
using System.Collections.Generic;
using UI;
using UI.DialogWindows;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.UI;
using Match3.Common;

public sealed class SquadPvP : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
{
    [SerializeField]
    private HeroCollectionSquadIcon slotPrefab;

    [SerializeField]
    private Slot[] slots;

    [SerializeField]
    private HubRank rank;

    [SerializeField]
    private Text playerName;

    [SerializeField]
    private Text winstrick;

    [SerializeField]
    private GameObject axesIcon;

    private HeroCollectionSquadIcon[] heroSlots;
    private HeroInfoWindow heroInfoWindow;
    /// <summary>
    /// Cleared by DisableSquadClick; nothing in this class sets it back to true.
    /// </summary>
    private bool enableSquadClick = true;

    [Serializable]
    private struct Slot
    {
        [SerializeField]
        public Transform root;

        [SerializeField]
        public Flag[] flags;

        [Serializable]
        public struct Flag
        {
            [SerializeField]
            public GameObject gameObject;

            [SerializeField]
            public HeroClass @class;
        }
    }

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        // This guard lets Build call Initialize safely even if Build runs before Awake; the icons
        // are created only once.
        if (heroSlots != null)
        {
            return;
        }

        heroSlots = new HeroCollectionSquadIcon[slots.Length];
        for (int i = 0, n = slots.Length; i < n; i++)
        {
            // Each slot gets its own icon instance, parented without keeping its world position
            // and centred on the slot root. Every flag starts hidden through HeroClass.None.
            var heroSlot = heroSlots[i] = Instantiate(slotPrefab);
            heroSlot.transform.SetParent(slots[i].root, false);
            heroSlot.transform.localPosition = Vector3.zero;
            heroSlot.BuildLocked();
            heroSlot.IsZoomIconVisible = false;
            BuildFlags(slots[i].flags, HeroClass.None);
        }
    }

    public void Build(Local.PlayerProgress player, bool buildForBattleEnd)
    {
        if (player != null)
        {
            Debug.LogErrorF("[RPG-5112][SquadPvP](Build) - player is (name: \"{0}\", grade: {1})", player.Name, player.GradesCollected);
        }
        else
        {
            Debug.LogError("[RPG-5112][SquadPvP](Build) - player is null");
        }
        Initialize();
        rank.SetPlayer(player, false);
        playerName.text = player != null ? player.Name : string.Empty;
        BuildWinstreak(player, buildForBattleEnd);
        if (player != null)
        {
            BuildsSlots(player);
        }
    }

    /// <summary>
    /// Отключает клики по отрядам
    /// </summary>
    public void DisableSquadClick()
    {
        enableSquadClick = false;
    }

    /// <summary>
    /// Закрыть появившееся окно с инфой о персонаже
    /// </summary>
    public void CloseHeroInfo()
    {
        if (heroInfoWindow != null)
        {
            heroInfoWindow.Close();
        }
    }

    /// <summary>
    /// Shared by all instances; -1 means no value is stored. A non-battle-end build for the local
    /// player stores the current damage, and the battle-end build uses that value at most once.
    /// </summary>
    private static int localPlayerLastWinstreakDamageValue = -1;

    private void BuildWinstreak(Local.PlayerProgress player, bool isForBattleEnd)
    {
        if (player == null)
        {
            winstrick.text = "----";
            ShowAxesIcon(false);
            return;
        }
        bool hasWinstreak = player.WinstreakStep > 0;
        var winstreakDamage = player.WinstreakDamage;
        if (player == Local.PlayerProgress.Instance)
        {
            if (isForBattleEnd)
            {
                // If the step changed during the match and a value was stored, the stored
                // pre-battle damage is shown instead of the current one. The store then goes back
                // to -1, so a later battle-end build shows the current value.
                if (hasWinstreak && player.WinstreakPreviousStep != player.WinstreakStep && localPlayerLastWinstreakDamageValue > -1)
                {
                    winstreakDamage = localPlayerLastWinstreakDamageValue;
                    localPlayerLastWinstreakDamageValue = -1;
                }
            }
            else
            {
                localPlayerLastWinstreakDamageValue = player.WinstreakDamage;
            }
        }
        // Both a positive step and positive damage are needed. For example, step 2 with damage 15
        // shows "+15%", while step 0 shows "----".
        if (hasWinstreak && winstreakDamage > 0)
        {
            winstrick.text = string.Format("+{0}%", winstreakDamage);
            ShowAxesIcon(true);
        }
        else
        {
            winstrick.text = "----";
            ShowAxesIcon(false);
        }
    }

    private void ShowAxesIcon(bool set)
    {
        if (axesIcon != null)
        {
            axesIcon.SetActive(set);
        }
    }

    private void BuildsSlots(Local.PlayerProgress player)
    {
        // True when the last level-up changed the squad size, which means a slot was gained in
        // this match.
        bool lastHeroWasGetInThisMatch = player.LastLevelUpInfo != null && !(player.LastLevelUpInfo.PreviousSquadSize == player.LastLevelUpInfo.SquadSize);
        for (int i = 0, n = heroSlots.Length; i < n; i++)
        {
            var slot = heroSlots[i];
            // Slots beyond the length of the squad's hero array are shown locked.
            if (i >= player.Squad.Heroes.Length)
            {
                slot.BuildLocked();
                BuildFlags(slots[i].flags, HeroClass.None);
                continue;
            }
            var progress = player.Squad.Heroes[i];
            if (progress == null)
            {
                // If the squad grew this match, the empty slot at index SquadSize - 1 stays locked
                // instead of empty. For example, growing from 3 to 4 keeps index 3 locked.
                if (lastHeroWasGetInThisMatch && i == player.LastLevelUpInfo.SquadSize - 1)
                {
                    slot.BuildLocked();
                }
                else
                {
                    slot.BuildEmpty();
                }
                BuildFlags(slots[i].flags, HeroClass.None);
                continue;
            }
            slot.BuildForHero(progress, progress.Settings);
            BuildFlags(slots[i].flags, progress.Settings.Class);
        }
    }

    private static void BuildFlags(IEnumerable<Slot.Flag> flags, HeroClass @class)
    {
        foreach (var flag in flags)
        {
            // Only flags whose class equals the given one stay active. HeroClass.None therefore
            // hides every flag, unless a flag is itself configured with None.
            flag.gameObject.SetActive(flag.@class == @class);
        }
    }

    void UnityEngine.EventSystems.IPointerClickHandler.OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (enableSquadClick)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                // Each slot root is cast to RectTransform, and the hit test uses the main camera.
                var root = (RectTransform)slots[i].root;
                if (RectTransformUtility.RectangleContainsScreenPoint(root, eventData.position, Camera.main))
                {
                    var heroIcon = root.GetComponentInChildren<HeroCollectionSquadIcon>();
                    // The window opens only for an icon that holds a hero with settings owned by
                    // the local player; clicks on other players' heroes do nothing.
                    if (heroIcon != null && heroIcon.SelfHeroLocal != null && heroIcon.SelfHeroLocal.Settings != null && heroIcon.SelfHeroLocal.Owner == Local.PlayerProgress.Instance)
                    {
                        // The reference is kept so CloseHeroInfo can close the window; a later
                        // click replaces it.
                        heroInfoWindow = Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);
                        if (heroInfoWindow == null)
                        {
                            Debug.LogWarning("CollectionSlotButton.OnPointerClick() failed : Instantiate(heroInfoWindowPrefab) returned null");
                            return;
                        }
                        heroInfoWindow.BuildLocked(heroIcon.SelfHeroLocal, true);
                    }
                }
            }
        }
    }
}
