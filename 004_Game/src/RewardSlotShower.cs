/*
 * One reward slot that builds a single child view for the reward it is given and decides what a
 * click does. BuildForReward and BuildForChest both go through BuildSlot, which destroys the
 * previous view, resets the reward fields, runs a kind-specific builder and keeps the returned
 * transform as the anchor for the target hint. Each builder records its view in lastBuildedInfo
 * and sets onSlotClick, which is null when a click should do nothing. The click handler then runs
 * that action with a short debounce.
 */
using Game.Settings;
using Localization;
using Local;
using UI;
using UI.Inventory;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Reward = Local.Reward;

public class RewardSlotShower : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private HeroCollectionIconReward heroInfoPrefab;
    [SerializeField]
    private InventorySlotReward itemInfoPrefab;
    [SerializeField]
    private SoftCurrencyRewardSlot coinsInfoPrefab;
    [SerializeField]
    private HardCurrencyRewardSlot gemsInfoPrefab;
    [SerializeField]
    private GameEvents.GloryRewardSlot gloryInfoPrefab;
    [SerializeField]
    private CoinPackReward coinPackPrefab;
    [SerializeField]
    private ChestSlotReward chestInfoPrefab;
    [SerializeField]
    private RewardTargetShower targetShowerPrefab;
    [SerializeField]
    private float targetShowerOffsetToUp = 190f;
    [SerializeField]
    private float targetShowerOffsetToBottom = -100f;

    private ItemSettings baseItem;
    private ItemProgress localItem;
    private HeroSettings baseHero;
    private HeroProgress localHero;
    private int softCurrency;
    private int hardCurrency;
    private int glory;
    private bool isSlotChecked;
    private bool isSlotInteractable = true;
    /// <summary>
    /// Passed to the item slot view: -1 until the first build, then 1 for a locked slot and 0 for
    /// an unlocked one.
    /// </summary>
    private int lockedState = -1;
    /// <summary>
    /// The only child view this slot owns; Clear destroys it before each rebuild.
    /// </summary>
    private GameObject lastBuildedInfo;
    private System.Action onSlotClick;
    private BaseRaycaster parentRaycaster;

    /// <summary>
    /// Checked on every click, unlike isSlotInteractable, which is only read while building to
    /// decide whether a click action is created at all.
    /// </summary>
    public bool IsInteractable
    {
        get
        {
            return isInteractable;
        }
        set
        {
            isInteractable = value;
        }
    }
    /// <summary>
    /// Upward offset for hero and item views outside the battle reward states; see Shift.
    /// </summary>
    private float slotShift = 24f;
    private bool isInteractable = true;
    private RewardTargetShower targetShower;
    /// <summary>
    /// Real time of the last accepted click, used to drop clicks that follow it within 0.25
    /// seconds.
    /// </summary>
    private float lastClickTime;
    /// <summary>
    /// Returned by the builder and used as the parent of the target hint, so the hint is destroyed
    /// together with the view on rebuild.
    /// </summary>
    private Transform mainRewardSlot;

    public void BuildForReward(Reward reward, bool isLocked, bool isChecked, bool checkGlory = false, bool interactable = true)
    {
        BuildSlot(() =>
        {
            // Only the first hero and the first item of each array are shown.
            baseHero = reward.HeroesConverted != null && reward.HeroesConverted.Length > 0 ? reward.HeroesConverted[0] : null;
            localHero = reward.HeroesLocal != null && reward.HeroesLocal.Length > 0 ? reward.HeroesLocal[0] : null;
            baseItem = reward.Items != null && reward.Items.Length > 0 ? reward.Items[0] : null;
            localItem = reward.ItemsLocal != null && reward.ItemsLocal.Length > 0 ? reward.ItemsLocal[0] : null;
            softCurrency = reward.Gold;
            hardCurrency = reward.Diamond;
            glory = reward.Glory;

            // The kinds are tried in priority order: hero, item, glory, gems, coins. For example,
            // a reward with Gold 0, Diamond 50 and no heroes or items builds gems, and with Gold
            // 0, Diamond 0 and checkGlory false it builds gems showing 0.
            if (baseHero != null || localHero != null)
            {
                return BuildHero();
            }

            if (baseItem != null)
            {
                return BuildItem();
            }

            // Glory is shown only when the caller asks for it and the reward has neither gold nor
            // diamonds.
            if (checkGlory && reward.Gold == 0 && reward.Diamond == 0)
            {
                return BuildGlory();
            }

            if (reward.Gold == 0)
            {
                return BuildGems();
            }

            return BuildCoins();
        }, isLocked, isChecked, checkGlory, interactable);
    }

    public void BuildForChest(int chestId, int slotIndex, bool isLocked, bool isChecked, bool checkGlory = false, bool interactable = true)
    {
        BuildSlot(() =>
        {
            var info = Instantiate(chestInfoPrefab);
            info.transform.SetParent(transform, false);
            info.Build(chestId, isSlotChecked);
            lastBuildedInfo = info.gameObject;
            if (!isSlotInteractable)
            {
                onSlotClick = null;
            }
            else
            {
                // The index is captured by the click action, which reports it to the active
                // TreasuryPanel, or does nothing when no panel is active.
                var indexRef = slotIndex;
                onSlotClick = () =>
                {
                    if (TreasuryPanel.ActivePanel != null)
                    {
                        TreasuryPanel.ActivePanel.ClickedOnSlot(indexRef);
                    }
                };
            }

            return info.transform;
        }, isLocked, isChecked, checkGlory, interactable);
    }

    private void BuildSlot(System.Func<Transform> slotSpecificBuildWork, bool isLocked, bool isChecked, bool checkGlory = false , bool interactable = true)
    {
        // Clears first, so the old view is destroyed before the new one is added next to it.
        Clear();

        // These flags are set before the builder runs because the builders read them.
        isSlotChecked = isChecked;
        isSlotInteractable = interactable;
        lockedState = isLocked ? 1 : 0;

        // Resets the reward values so a value from the previous reward never reaches a builder
        // that does not set it.
        baseHero = null;
        localHero = null;
        baseItem = null;
        localItem = null;
        softCurrency = 0;
        hardCurrency = 0;
        glory = 0;
        mainRewardSlot = slotSpecificBuildWork();

        // Locked slots are disabled through DisableUI with the enabled flag set to !isLocked.
        DisableUI.SetEnabled(gameObject, !isLocked, false, false, false, true);
    }

    /// <summary>
    /// Creates the hint only once, so its vertical position comes from isAtTop on the first call;
    /// later calls only change its text and icon until HideTarget or a rebuild destroys it. Grouped
    /// hints show text with an icon, others show a single text.
    /// </summary>
    public void ShowTarget(bool isGrouped, bool isAtTop, string text, Sprite icon = null)
    {
        if (targetShower == null)
        {
            targetShower = Instantiate(targetShowerPrefab);
            // Parenting under the built view means a rebuild destroys the hint too, and Unity's
            // null check then makes the next call create a new one.
            targetShower.transform.SetParent(mainRewardSlot != null ? mainRewardSlot : transform, false);
            targetShower.transform.localPosition = new Vector3(0f, isAtTop ? targetShowerOffsetToUp : targetShowerOffsetToBottom, 0f);
        }

        if (isGrouped)
        {
            targetShower.BuildGroup(text, icon);
        }
        else
        {
            targetShower.BuildSingleText(text);
        }
    }

    public void HideTarget()
    {
        if (targetShower != null)
        {
            Destroy(targetShower.gameObject);
            targetShower = null;
        }
    }

    private void BuildCoinPack(CoinPack coinPack)
    {
        var coinPackReward = Instantiate(coinPackPrefab);
        coinPackReward.transform.SetParent(transform, false);
        coinPackReward.Build(coinPack);
        lastBuildedInfo = coinPackReward.gameObject;
        // Coin packs get no click action.
        onSlotClick = null;
    }

    /// <summary>
    /// Leaves the currency values and glory alone; BuildSlot resets those.
    /// </summary>
    private void Clear()
    {
        if (lastBuildedInfo != null)
        {
            Destroy(lastBuildedInfo);
            lastBuildedInfo = null;
        }
        
        baseHero = null;
        localHero = null;
        baseItem = null;
        localItem = null;
    }

    /// <summary>
    /// Items of rarity None, and slots built as not interactable, hide the magnifier icon and get
    /// no click action. Otherwise a click opens the item info window.
    /// </summary>
    private Transform BuildItem()
    {
        var info = Instantiate(itemInfoPrefab, Shift(), Quaternion.identity);
        info.transform.SetParent(transform, false);
        info.Build(baseItem, isSlotChecked, lockedState);
        lastBuildedInfo = info.gameObject;
        
        if (baseItem.Rarity == Game.Settings.Rarity.None || !isSlotInteractable)
        {
            if (info.lupaIcon != null)
            {
                info.lupaIcon.SetActive(false);
            }
            onSlotClick = null;
            return info.transform;
        }
        else
        {
            if (info.lupaIcon != null)
            {
                info.lupaIcon.SetActive(true);
            }
        }

        onSlotClick = () =>
        {
            if (baseItem != null)
            {
                var windowPrefabs = WindowPrefabs.Instance;
                var window = Instantiate(windowPrefabs.inventoryItemInfoWindow);
                // With no player progress for the item, one is created from the settings and kept
                // for later clicks.
                if (localItem == null)
                {
                    localItem = new ItemProgress(baseItem);
                }

                window.Build(baseItem, localItem, null);
                Sounds.PlaySound("window_open", 0f, 0.35f, null);
            }
        };
        return info.transform;
    }

    /// <summary>
    /// Unless the slot was built as not interactable, a click opens the hero info window in its
    /// receiving state with a localized "ok" label.
    /// </summary>
    private Transform BuildHero()
    {
        var info = Instantiate(heroInfoPrefab, Shift(), Quaternion.identity);
        info.transform.SetParent(transform, false);
        info.Build(localHero, baseHero, isSlotChecked);
        lastBuildedInfo = info.gameObject;
        
        if (!isSlotInteractable)
        {
            onSlotClick = null;
            return info.transform;
        }

        onSlotClick = () =>
        {
            if (baseHero != null || localHero != null)
            {
                var window = Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);
                if (localHero == null)
                {
                    localHero = PlayerProgress.Instance.GetPlayersHero(baseHero.Id);
                }

                // The window gets the hero settings and a new HeroProgress for that hero and the
                // player.
                window.Build(baseHero, new HeroProgress(baseHero, PlayerProgress.Instance), false);
                window.SetUpReceivingState(Localizer.Instance.Localize("ok"));
            }
        };
        return info.transform;
    }

    /// <summary>
    /// Coins, gems and glory are plain displays, so they clear the click action.
    /// </summary>
    private Transform BuildCoins()
    {
        var coinsSlotInfo = Instantiate(coinsInfoPrefab);
        coinsSlotInfo.transform.SetParent(transform, false);
        coinsSlotInfo.Build(softCurrency, isSlotChecked);
        lastBuildedInfo = coinsSlotInfo.gameObject;
        onSlotClick = null;
        return coinsSlotInfo.transform;
    }

    private Transform BuildGems()
    {
        var gemsSlotInfo = Instantiate(gemsInfoPrefab);
        gemsSlotInfo.transform.SetParent(transform, false);
        gemsSlotInfo.Build(hardCurrency, isSlotChecked);
        lastBuildedInfo = gemsSlotInfo.gameObject;
        onSlotClick = null;
        return gemsSlotInfo.transform;
    }

    private Transform BuildGlory()
    {
        var gloryInfo = Instantiate(gloryInfoPrefab);
        gloryInfo.transform.SetParent(transform, false);
        gloryInfo.Build(glory, isSlotChecked);
        lastBuildedInfo = gloryInfo.gameObject;
        onSlotClick = null;
        return gloryInfo.transform;
    }

    /// <summary>
    /// Returns zero in the three battle reward states and otherwise lifts the view by slotShift,
    /// for example (0, 24, 0) with the default shift.
    /// </summary>
    private Vector3 Shift()
    {
        if (StateManager.CurrentState == StateManager.State.BattleReward || StateManager.CurrentState == StateManager.State.BattleRewardEventPvP || StateManager.CurrentState == StateManager.State.BattleRewardPvP)
        {
            return Vector3.zero;
        }

        var result = Vector3.zero;
        result.y += slotShift;
        return result;
    }

   
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // A click within 0.25 seconds of the last accepted one is dropped; rejected clicks do not
        // move that time forward.
        if (Time.realtimeSinceStartup - lastClickTime < 0.25f)
        {
            return;
        }

        // Clicks are also ignored while the game state is switching, when there is no click
        // action, or when IsInteractable is false.
        if (!StateManager.IsSwitching && onSlotClick != null && IsInteractable)
        {
            lastClickTime = Time.realtimeSinceStartup;
            onSlotClick();
            SoundClick.Play();
        }
    }
}
