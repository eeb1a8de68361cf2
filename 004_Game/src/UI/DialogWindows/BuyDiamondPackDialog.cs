/*
 * Offers a diamond purchase when the player lacks diamonds for an action, and reports the result
 * through one bool callback. Show picks the cheapest pack that covers the price, fills the texts
 * and hooks the confirm and cancel handlers. Confirm starts the store purchase, which reports true
 * on success and false on failure or cancel. On success it first shows a reward window when pack
 * info was found. Start polls the store for the product's price to label the confirm button.
 */
using System;
using System.Collections;
using Game.Common;
using Game.Settings;
using Local;
using OnePF;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UI.DialogWindows
{
  public class BuyDiamondPackDialog : BaseBuyDialog
  {
    private Action<bool> buyableAction;
    private string buyableProductId = string.Empty;
    /// <summary>
    /// Null when no bank item matches the chosen product or that item has no packs; the description
    /// and OnBuySuccess then fall back.
    /// </summary>
    private DiamondPack buyableDiamondPackInfo;
    private SkuDetails skuDetails;

    [SerializeField]
    private Text confirmButtonText;

    public override bool CanOverlapOtherWindows
    {
      get
      {
        return true;
      }
    }

    public static void ShowForExpansiveAction(int actionPrice, Action<bool> action, BuyDiamondPackDialog.ShowType showType = BuyDiamondPackDialog.ShowType.Other)
    {
      BuyDiamondPackDialog instance = Object.Instantiate<BuyDiamondPackDialog>(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.notEnoughDiamondsWithBuy);
      instance.Show(actionPrice, action, showType);
    }

    private void Show(int actionPrice, Action<bool> action, BuyDiamondPackDialog.ShowType showType)
    {
      this.buyableProductId = this.FindBestPackage(actionPrice);
      this.buyableAction = action;

      // Only the first bank item with the chosen product id is used, and only its first pack.
      foreach (BankItemSettings bankItem in MultitonBehaviour<object, BankItemSettings>.AllInstances)
      {
        if (bankItem.ProductId == this.buyableProductId)
        {
          if (bankItem.DiamondPacks != null && bankItem.DiamondPacks.Count > 0)
            this.buyableDiamondPackInfo = bankItem.DiamondPacks[0];
          break;
        }
      }

      string titleId = "not_enough_diamonds_buy_title";
      string descriptionId = "not_enough_diamonds_buy_descr";
      if (showType == BuyDiamondPackDialog.ShowType.TresuryChest)
      {
        titleId = "not_enough_diamonds_buy_title_chest";
        descriptionId = "not_enough_diamonds_buy_descr_chest";
      }

      this.GeneralSetup(this.buyableProductId, true, titleId, descriptionId);
      // The second value is the pack's diamonds, or the action price when no pack info was found.
      this.LocalizeDescriptionWithParams(descriptionId, actionPrice, (this.buyableDiamondPackInfo != null ? this.buyableDiamondPackInfo.CurrentAmount : actionPrice));
      // Removing before adding keeps a single subscription if Show runs twice on this instance,
      // since removal matches by method and target.
      this.Confirm = (UnityEngine.Events.UnityAction) Delegate.Remove((Delegate) this.Confirm, (Delegate) new UnityEngine.Events.UnityAction(OnConfirmAction));
      this.Confirm = (UnityEngine.Events.UnityAction) Delegate.Combine((Delegate) this.Confirm, (Delegate) new UnityEngine.Events.UnityAction(OnConfirmAction));
      this.Cancel = (UnityEngine.Events.UnityAction) Delegate.Remove((Delegate) this.Cancel, (Delegate) new UnityEngine.Events.UnityAction(OnCancelAction));
      this.Cancel = (UnityEngine.Events.UnityAction) Delegate.Combine((Delegate) this.Cancel, (Delegate) new UnityEngine.Events.UnityAction(OnCancelAction));
    }

    private void OnConfirmAction()
    {
      // Both result handlers ignore the product id string they receive.
      Local.PlayerProgress.Instance.Buy(this.buyableProductId, (Action<string>) (r => this.OnBuySuccess(r)), (Action<string>) (e => this.OnBuyFailed(e)));
    }

    private void OnCancelAction()
    {
      this.OnBuyFailed(this.buyableProductId);
    }

    private void OnBuySuccess(string sku)
    {
      if (this.buyableDiamondPackInfo != null)
      {
        UniversalRewardWindow universalRewardWindow = Object.Instantiate<UniversalRewardWindow>(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.universalRewardWindow);
        // The caller hears true only when the reward window fires its action.
        universalRewardWindow.ShowDiamondPackReceive(GameObjectsImagesUtils.LoadDiamondPackIcon(this.buyableDiamondPackInfo.ImageFileName), this.buyableDiamondPackInfo.Rarity, (UnityEngine.Events.UnityAction) (() => this.buyableAction.Invoke(true)));
      }
      else
        this.buyableAction.Invoke(true);
    }

    private void OnBuyFailed(string sku)
    {
      this.buyableAction.Invoke(false);
    }

    private string FindBestPackage(int actionPrice)
    {
      // Kept when no active diamond-tab pack covers the shortfall.
      string diamondsProductId = SingletonBehaviour<PlayerSettings>.Instance.NotEnoughDiamondsProductId;
      int packAmount = 0;
      int bestSurplus = -1;
      int diamond = PlayerProgress.Instance.Diamond;
      foreach (BankItemSettings bankItem in MultitonBehaviour<object, BankItemSettings>.AllInstances)
      {
        if (bankItem.DiamondPacks != null && bankItem.DiamondPacks.Count > 0 && bankItem.IsActual && bankItem.TabType.ToString() == "Diamonds")
        {
          packAmount = bankItem.DiamondPacks[0].CurrentAmount;
          // Keeps the pack leaving the smallest surplus, and ties go to the earlier one. Example:
          // with 30 diamonds, a price of 100 and packs of 50, 80 and 200, the 50 pack reaches only
          // 80 and is skipped, 80 leaves a surplus of 10, and 200 leaves 130 and loses.
          if (diamond + packAmount >= actionPrice && (bestSurplus < 0 || diamond + packAmount - actionPrice < bestSurplus))
          {
            bestSurplus = diamond + packAmount - actionPrice;
            diamondsProductId = bankItem.ProductId;
          }
        }
      }
      return diamondsProductId;
    }

    private IEnumerator CheckSkuDetails()
    {
      // Polls once per frame until the store returns details; the button is labeled only after
      // that.
      while (this.skuDetails == null)
      {
        this.skuDetails = InApps.Store.GetSkuDetails(this.buyableProductId);
        yield return null;
      }

      this.confirmButtonText.text = string.Format("{0} {1}", this.skuDetails.PriceValue, this.skuDetails.CurrencyCode);
    }

    protected void Start()
    {
        StartCoroutine(CheckSkuDetails());
    }

    public enum ShowType
    {
      TresuryChest,
      Other,
    }
  }
}
