/*
 * Two dialog components built on ConfirmDialog. The first reuses one set of child objects for four
 * prompts: not enough gold, no more area, selling an item, and buying an inventory slot. Each Show
 * method switches children on or off, fills texts through Localizer, and may subscribe handlers to
 * the inherited Confirm event. The isBuyingAndEnoughMoney flag from the last buy mode decides
 * whether confirming plays a coin sound. The second, UniversalRewardWindow, subscribes the
 * caller's callbacks and then spawns one reward content prefab under its root through MakeWindow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Local;
using UI.CurrencyStore;
using Localization;
using Game.Settings;
using UI.Inventory;
using Game.Common;
using UnityEngine.UI;

namespace UI.DialogWindows
{
  // The UI.Rarity component hides the settings enum inside namespace UI.
  using Rarity = Game.Settings.Rarity;
  public class UniversalConfirmDialog1 : ConfirmDialog
  {

    [Serializable]
    public class IconsSprites
    {
      public Sprite money;
      public Sprite area;
      public Sprite slot;
    }

    [SerializeField] protected Text titleText = null;
    [SerializeField] private Text descrTitle = null;
    [SerializeField] private Text descr = null;
    [SerializeField] private GameObject descrPriceGroup = null;
    [SerializeField] private Text descrPriceLabel = null;
    [SerializeField] private GameObject buttonBuyGroup = null;
    [SerializeField] private Text buttonMainLabel = null;
    [SerializeField] private Text okButtonLabel = null;
    [SerializeField] private Image inventoryLockedSlotImage = null;
    [SerializeField] private Image coinPackeImage = null;
    [SerializeField] private Image pveMapImage = null;
    [SerializeField] private Image heroLockedSlotImage = null;
    [SerializeField] private Image waitImage = null;
    [SerializeField] private string titleTagSell = "sale title";
    [SerializeField] private string titleTagMoney = "enough gold title";
    [SerializeField] private string titleTagSlotHero = "unlock squad slot title";
    [SerializeField] private string titleTagSlotItem = "locked slot confirm title";
    [SerializeField] private EquipmentSlotWithLevel slot = null;
    [SerializeField] private List<Image> icons = null;
    [SerializeField] private GameObject bankPanel = null;

    protected bool isBuyingAndEnoughMoney = false;

    /// <summary>
    /// Nothing in this class assigns this property; it is only cleared on destroy.
    /// </summary>
    public static UniversalConfirmDialog Instance { get; private set; }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      // Cleared only when it still points at this object, so destroying some other copy leaves a
      // live reference in place.
      if (Instance == this)
        Instance = null;
      // While a battle state is current, this dialog is taken off its back-button listeners, so
      // the state keeps no reference to a destroyed dialog.
      if (StateManager.Current is StateBattle)
      {
        (StateManager.Current as StateBattle).RemoveBackButtonListener(this);
      }
    }

    protected override void OnConfirmClick()
    {
      base.OnConfirmClick();
      // The flag keeps the value from the last ShowSellItem or ShowInventorySlotBuy call; the
      // other modes do not change it.
      if (isBuyingAndEnoughMoney) Sounds.PlaySound("coin_sound");
    }

    /// <summary>
    /// Hides the item slot, buy group, price, bank panel and wait image, and shows only the OK
    /// button, relabelled to lead to the bank. The coin pack image is the only icon left enabled.
    /// </summary>
    public void ShowNoEnoughMoney()
    {
      slot.gameObject.SetActive(false);
      buttonBuyGroup.SetActive(false);
      descrPriceGroup.SetActive(false);
      bankPanel.SetActive(false);
      okButtonLabel.gameObject.SetActive(true);
      waitImage.gameObject.SetActive(false);

      icons.ForEach(icon => icon.enabled = false);
      coinPackeImage.enabled = true;
      pveMapImage.enabled = false;

      Localizer.LocalizeAndShow(descrTitle, "not enough soft");
      Localizer.LocalizeAndShow(descr, "not enough soft desc");
      Localizer.LocalizeAndShow(okButtonLabel, "to the bank");
      Localizer.LocalizeAndShow(titleText, titleTagMoney);

      // Each call adds one subscription, and OnShowBankDialog removes one when it runs, so a
      // single show followed by a confirm opens the store once.
      Confirm += OnShowBankDialog;
    }

    /// <summary>
    /// Same layout as the gold prompt, but only the map image is shown and the OK button gets no
    /// extra handler.
    /// </summary>
    public void ShowNoMoreArea()
    {
      slot.gameObject.SetActive(false);
      buttonBuyGroup.SetActive(false);
      descrPriceGroup.SetActive(false);
      bankPanel.SetActive(false);
      okButtonLabel.gameObject.SetActive(true);
      waitImage.gameObject.SetActive(false);

      icons.ForEach(icon => icon.enabled = false);
      pveMapImage.enabled = true;

      Localizer.LocalizeAndShow(titleText, "no more area title");
      Localizer.LocalizeAndShow(descr, "no more area descr");
      Localizer.LocalizeAndShow(okButtonLabel, "ok");
    }

    void OnShowBankDialog()
    {
      // Unsubscribes first, so the handler does not stay attached for later uses of this dialog.
      Confirm -= OnShowBankDialog;
      OpenStoreButton.ShowStore();
    }

    /// <summary>
    /// Target size for the fallback item image, used only when no slot component is assigned.
    /// </summary>
    static readonly Vector2 FRAME_SIZE = new Vector2(25.0f, 25.0f);
    public void ShowSellItem(ItemSettings itemKind)
    {
      // A null item is logged and the dialog closes without changing any of its contents.
      if (itemKind == null)
      {
        Debug.LogError("Show failed: itemKind is null");
        Close();
        return;
      }

      slot.gameObject.SetActive(true);
      icons.ForEach(icon => icon.enabled = false);
      waitImage.gameObject.SetActive(false);
      pveMapImage.enabled = false;

      Localizer.LocalizeAndShow(descrTitle, "confirm sell");
      Localizer.LocalizeAndShow(descr, "confirm sell desc");
      // The button and the price label both use the maximum of CostOfSaleRange, the top of the
      // sale price range.
      Localizer.LocalizeAndShow(buttonMainLabel, "sell for", itemKind.CostOfSaleRange.max);
      Localizer.LocalizeAndShow(titleText, titleTagSell);

      // With a slot component, the slot draws the item. Otherwise the sprite is loaded from
      // Resources at "items/" plus the file name (for example, "sword" gives "items/sword") into
      // the inherited image, and the image is fitted to FRAME_SIZE only if the load succeeds.
      if (slot != null)
      {
        slot.Build(itemKind, false);
      }
      else
      {
        var path = string.Format("{0}/{1}", "items", itemKind.ImageFileName);
        image.sprite = Resources.Load<Sprite>(path);
        if (image.sprite == null)
        {
          Debug.LogError("Show failed : Sprite resource not found");
        }
        else
        {
          UIHelper.FitImageToSize(image, FRAME_SIZE);
        }
      }

      buttonBuyGroup.SetActive(true);
      descrPriceGroup.SetActive(false);
      okButtonLabel.gameObject.SetActive(false);
      descrPriceLabel.text = itemKind.CostOfSaleRange.max.ToString();
      // A sale always counts as a purchase the player can afford, so confirming always plays the
      // coin sound.
      isBuyingAndEnoughMoney = true;
    }

    public void ShowInventorySlotBuy()
    {
      slot.gameObject.SetActive(false);
      icons.ForEach(icon => icon.enabled = false);
      inventoryLockedSlotImage.enabled = true;
      waitImage.gameObject.SetActive(false);
      pveMapImage.enabled = false;

      // The price comes from the inventory settings for the page index the player's inventory
      // reports as its first locked page.
      var price = InventorySettings.Instance.GetPageCost(PlayerProgress.Instance.Inventory.FirstLockedPageIndex);

      Localizer.LocalizeAndShow(buttonMainLabel, "unlock squad slot button", price);
      Localizer.LocalizeAndShow(descrTitle, "locked slot confirm title");
      Localizer.LocalizeAndShow(descr, "locked slot confirm descr");
      Localizer.LocalizeAndShow(titleText, titleTagSlotItem);

      buttonBuyGroup.SetActive(true);
      descrPriceGroup.SetActive(false);
      okButtonLabel.gameObject.SetActive(false);
      descrPriceLabel.text = price.ToString();
      // Equal counts as enough: with price 500, gold of 500 sets the flag and gold of 400 clears
      // it.
      isBuyingAndEnoughMoney = price <= PlayerProgress.Instance.Gold;
    }
  }

  /// <summary>
  /// Shows rewards by instantiating content prefabs from WindowPrefabs under root. Each content
  /// script gets its own data, and the window's Confirm, Cancel and Closed events carry the
  /// caller's callbacks.
  /// </summary>
  public sealed class UniversalRewardWindow : ConfirmDialog
  {

    /// <summary>
    /// Show maps SquadSlot, Portal and PvP to their own prefabs. NewAdventureMap and TreasuryChest
    /// both fall to the default map prefab.
    /// </summary>
    public enum Special
    {
      SquadSlot,
      Portal,
      PvP,
      NewAdventureMap,
      TreasuryChest,
    }

    [SerializeField] private Transform root = null;
    [SerializeField] private Text titleText = null;

    public override bool CanOverlapOtherWindows { get { return true; } }

    /// <summary>
    /// The optional callback is added to Closed before the content is spawned; unlike the coin and
    /// diamond amount windows, no confirm or cancel handlers are taken.
    /// </summary>
    public void ShowCoinPackReceive(Sprite coinPackSprite, Rarity rarity, UnityAction closed = null)
    {
      if (closed != null)
      {
        Closed += closed;
      }
      var window = MakeWindow(WindowPrefabs.Instance.rewardCoinPack.gameObject);
      var script = window.GetComponent<RewardCoinPack>();
      script.Show(coinPackSprite, rarity);
    }

    public void ShowDiamondPackReceive(Sprite diamondPackSprite, Rarity rarity, UnityAction closed = null)
    {
      if (closed != null)
      {
        Closed += closed;
      }
      var window = MakeWindow(WindowPrefabs.Instance.rewardDiamondPack.gameObject);
      var script = window.GetComponent<RewardDiamondPack>();
      script.Show(diamondPackSprite, rarity);
    }

    public void Show(int coins, UnityAction confirm = null, UnityAction cancel = null, string tagText = null)
    {
      // A zero or negative amount returns before any callback is subscribed or any content is
      // made, so the passed callbacks never run.
      if (coins <= 0) return;
      if (confirm != null) { Confirm += confirm; }
      if (cancel != null) { Cancel += cancel; }
      var window = MakeWindow(WindowPrefabs.Instance.rewardCoins.gameObject);
      var script = window.GetComponent<RewardCoins>();
      // Without a tag, the text is chosen from the player's current grade through GetRewardText.
      var text = string.IsNullOrEmpty(tagText) ? GetRewardText(PlayerProgress.Instance.Grade) : tagText;
      script.Show(coins, text);
    }

    public void ShowDiamonds(int diamonds, UnityAction confirm = null, UnityAction cancel = null, string tagText = null)
    {
      if (diamonds <= 0) return;
      if (confirm != null) { Confirm += confirm; }
      if (cancel != null) { Cancel += cancel; }
      var window = MakeWindow(WindowPrefabs.Instance.rewardDiamonds.gameObject);
      var script = window.GetComponent<RewardDiamonds>();
      var text = string.IsNullOrEmpty(tagText) ? GetRewardText(PlayerProgress.Instance.Grade) : tagText;
      script.Show(diamonds, text);
    }

    private const string TEXT_TAG_NEW_SLOT = "new slot";
    private const string TEXT_TAG_NEW_GOLD = "new gold";
    private const string TEXT_TAG_RANK_UP_1 = "rank up 1";
    private const string TEXT_TAG_RANK_UP_2 = "rank up 2";
    /// <summary>
    /// Picks a text tag for the grade after the given one. For example, grade 3 looks up 4 and
    /// gives the second rank-up tag, grade 19 looks up 20 and gives the new slot tag, and grade 0
    /// or 15 (looking up 1 or 16) falls to the new gold tag.
    /// </summary>
    private string GetRewardText(int grade)
    {
      string returnStr = string.Empty;
      switch (grade + 1)
      {
        case 2:
        case 3:
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
          returnStr = TEXT_TAG_RANK_UP_1;
          break;
        case 4:
        case 10:
          returnStr = TEXT_TAG_RANK_UP_2;
          break;
        case 20:
          returnStr = TEXT_TAG_NEW_SLOT;
          break;
        default:
          returnStr = TEXT_TAG_NEW_GOLD;
          break;
      }
      return returnStr;
    }


    public void ShowTreasuryChest(int chestId, string titleLocKey, string messageLocKey, string buttonLocKey, UnityAction confirm = null, UnityAction cancel = null)
    {
      if (confirm != null) { Confirm += confirm; }
      if (cancel != null) { Cancel += cancel; }

      var window = MakeWindow(WindowPrefabs.Instance.rewardTreasuryChest.gameObject);
      var script = window.GetComponent<RewardTreasuryChest>();
      script.Show(chestId, messageLocKey, buttonLocKey);

      // Any LocalizerTextComponent on the title is destroyed before the text is set, so only
      // titleLocKey drives the title.
      if (titleText != null)
      {
        var localizer = titleText.GetComponent<LocalizerTextComponent>();
        // Destroy is deferred by Unity to the end of the frame, but the component is gone before
        // the next frame's update.
        if (localizer != null) Destroy(localizer);
        Localizer.LocalizeAndShow(titleText, titleLocKey);
      }
    }

    public void Show(UniversalRewardWindow.Special special, UnityAction confirm = null, UnityAction cancel = null, string tagText = null, string tagButton = null)
    {
      if (confirm != null) { Confirm += confirm; }
      if (cancel != null) { Cancel += cancel; }
      GameObject reward;
      switch (special)
      {
        case UniversalRewardWindow.Special.SquadSlot:
          reward = WindowPrefabs.Instance.rewardBattleSquadSlot.gameObject; break;
        case UniversalRewardWindow.Special.Portal:
          reward = WindowPrefabs.Instance.rewardBattlePortal.gameObject; break;
        case UniversalRewardWindow.Special.PvP:
          reward = WindowPrefabs.Instance.rewardBattlePvp.gameObject; break;
        default:
          reward = WindowPrefabs.Instance.rewardBattleMap.gameObject; break;
      }

      var window = MakeWindow(reward);
      var script = window.GetComponent<RewardBattle>();
      // Like the amount windows, this uses the grade-based tag only when tagText is null or empty;
      // tagButton is passed on unchanged, even when null.
      var text = string.IsNullOrEmpty(tagText) ? GetRewardText(PlayerProgress.Instance.Grade) : tagText;
      script.Show(special, text, tagButton);
    }

    /// <summary>
    /// Resets scale and local position, then, for UI prefabs, zeroes the RectTransform position and
    /// sizes it to UniversalConfirmDialog.TARGET_RESOLUTION. It is parented last with
    /// worldPositionStays false, so the reset local values are kept relative to root.
    /// </summary>
    private GameObject MakeWindow(GameObject prefab)
    {
      var window = Instantiate<GameObject>(prefab);
      window.transform.localScale = Vector3.one;
      window.transform.localPosition = Vector3.zero;

      var rt = window.GetComponent<RectTransform>();
      if (rt != null)
      {
        rt.position = Vector3.zero;
        rt.sizeDelta = UniversalConfirmDialog.TARGET_RESOLUTION;
      }
      window.transform.SetParent(root, false);
      return window;
    }

    public override void PlaySound()
    {
      // The 0f and 0.35f values and this window are passed straight to Sounds.PlaySound.
      Sounds.PlaySound("recieve_reward", 0f, 0.35f, this);
    }
  }
}
