/*
 * Builds one reward icon inside a bank offer slot: CommonSettingUp parents and centres the slot
 * under a root, then one Build method instantiates the matching reward prefab as a child, sets the
 * slot's scale and decides what a click does. Hero and item slots store a click handler that opens
 * an info window, while coin, diamond and slot packs clear the handler, so clicking them does
 * nothing and plays no sound. OnPointerClick runs the stored handler and then the click sound.
 * CommonSettingUp must run before any Build method, because only it assigns slotRectTransform.
 */
using UnityEngine;
using UI.Inventory;
using Local;
using Game.Settings;
using Game.Common;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UI;
using UI.HeroInfo;

public class BankSlotShower : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    HeroCollectionIconReward heroInfoPrefab;
    [SerializeField]
    InventorySlotReward itemInfoPrefab;
    [SerializeField]
    CoinPackReward coinPackPrefab;
    [SerializeField]
    DiamondPackReward diamondPackPrefab;
    [SerializeField]
    SlotPackReward slotPackPrefab;
    [SerializeField]
    float heroIconScale = 0.88f;
    [SerializeField]
    float coinPackIconScale = 0.83f;

    /// <summary>
    /// Set by the last Build call; null means the slot ignores clicks.
    /// </summary>
    Action onSlotClick;
    GraphicRaycaster mainScreenRaycaster;
    RectTransform slotRectTransform;

    public void CommonSettingUp(Transform rootTransform, GraphicRaycaster newMainScreenRaycaster)
    {
        slotRectTransform = transform.GetComponent<RectTransform>();
        // Passing false keeps the slot's local values, so the anchors and zero anchored position
        // below centre it in rootTransform rather than keeping its old world position.
        slotRectTransform.SetParent(rootTransform, false);
        slotRectTransform.anchorMin = 0.5f * Vector2.one;
        slotRectTransform.anchorMax = slotRectTransform.anchorMin;
        slotRectTransform.anchoredPosition = Vector2.zero;
        // Moving it to the first sibling makes it draw before, and so behind, the root's other
        // children.
        slotRectTransform.SetAsFirstSibling();
    }

    public void BuildCoinPack(CoinPack coinPack)
    {
        var newCoinPackObject = Instantiate(coinPackPrefab);
        newCoinPackObject.transform.SetParent(transform, false);
        newCoinPackObject.Build(coinPack);

        slotRectTransform.localScale = coinPackIconScale * Vector2.one;
        onSlotClick = null;
    }

    public void BuildDiamondPack(DiamondPack diamondPack)
    {
        var newDiamondPackObject = Instantiate(diamondPackPrefab);
        newDiamondPackObject.transform.SetParent(transform, false);
        newDiamondPackObject.Build(diamondPack);

        slotRectTransform.localScale = coinPackIconScale * Vector2.one;
        onSlotClick = null;
    }

    public void BuildSlotPack(SlotPack slotPack)
    {
        var newSlotPackObject = Instantiate(slotPackPrefab);
        newSlotPackObject.transform.SetParent(transform, false);
        newSlotPackObject.Build(slotPack);

        slotRectTransform.localScale = coinPackIconScale * Vector2.one;
        onSlotClick = null;
    }

    public void BuildItem(ItemSettings baseItem)
    {
        var newIconRewardObject = Instantiate(itemInfoPrefab);
        newIconRewardObject.transform.SetParent(transform, false);
        newIconRewardObject.Build(baseItem, false, -1);

        slotRectTransform.localScale = heroIconScale * Vector2.one;
        // The closure captures baseItem; a click while StateManager.IsSwitching is true, or with a
        // null item, opens nothing but still plays the click sound.
        onSlotClick = delegate
        {
            if (baseItem != null && !StateManager.IsSwitching)
            {
                var infoWindow = Instantiate(WindowPrefabs.Instance.inventoryItemInfoWindow);
                infoWindow.Build(baseItem, new ItemProgress(baseItem), null);
                // Closing the info window calls the switch-on counterpart of the switch-off call
                // below.
                infoWindow.Closed += SwitchOnGraphicsRayCaster;

                SwitchOffGraphicsRayCaster();
                Sounds.PlaySound("window_open", 0f, 0.35f, null);
            }
        };
    }

    public void BuildHero(HeroSettings baseHero)
    {
        var newIconRewardObject = Instantiate(heroInfoPrefab);
        newIconRewardObject.transform.SetParent(transform, false);

        newIconRewardObject.Build(null, baseHero, false);
        slotRectTransform.localScale = heroIconScale * Vector2.one;
        // Unlike the item handler, there is no null check on baseHero and no window-open sound,
        // and the window is put in its receiving state with the localized "ok" label.
        onSlotClick = delegate
        {
            if (StateManager.IsSwitching)
            {
                return;
            }
            var infoWindow = Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);
            HeroProgress heroProgress = new HeroProgress(baseHero, PlayerProgress.Instance);
            infoWindow.Build(baseHero, heroProgress, false);
            infoWindow.SetUpReceivingState(Localization.Localizer.Instance.Localize("ok"));
            infoWindow.Closed += SwitchOnGraphicsRayCaster;

            SwitchOffGraphicsRayCaster();
        };
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // The click sound plays only after a handler ran, so pack slots stay silent.
        if (onSlotClick != null)
        {
            onSlotClick();
            SoundClick.Play();
        }
    }

    private void SwitchOnGraphicsRayCaster()
    {
    }

    private void SwitchOffGraphicsRayCaster()
    {
    }
}
