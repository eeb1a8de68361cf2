/*
 * Offers a coin pack when the player cannot afford an action and reports the outcome to the
 * caller's callback. ShowForExpansiveAction instantiates the dialog. Show picks a pack with
 * FindBestPackage, reads its cost and amount, fills the texts, and wires Confirm and Cancel. On a
 * successful purchase, progress is saved, a reward window is shown if the pack is known, and the
 * callback gets true. If the purchase fails and diamonds are short, the diamond dialog opens and
 * the purchase is retried after it; otherwise the callback gets false, as it does on Cancel.
 */
using System;
using Game;
using Game.Common;
using Game.Settings;
using UnityEngine;
using Localization;
using UI;

namespace UI.DialogWindows
{
    public class BuyCoinPackDialog : BaseBuyDialog
    {
        /// <summary>
        /// The caller's continuation: true when the coins were bought, false on cancel or failure.
        /// </summary>
        private Action<bool> buyableAction;
        private CoinPack buyableCoinPackInfo;

        /// <summary>
        /// Cost and amount of the chosen item's first coin pack. OnBuyFailed compares price with
        /// the diamond balance.
        /// </summary>
        public int price;
        public int amount;

        [SerializeField] private UnityEngine.UI.Text confirmButtonText;
        private string buyableProductId = string.Empty;

        public override bool CanOverlapOtherWindows
        {
            get
            {
                return true;
            }
        }

        public enum ShowType
        {
            TresuryChest,
            Other,
        }

        public static void ShowForExpansiveAction(int actionPrice, Action<bool> action, ShowType showType = ShowType.Other)
        {
            BuyCoinPackDialog dialog = GameObject.Instantiate(WindowPrefabs.Instance.notEnoughCoinsWithBuy);
            dialog.Show(actionPrice, action, showType);
        }

        private void Show(int actionPrice, Action<bool> action, ShowType showType)
        {
            buyableProductId = FindBestPackage(actionPrice);
            buyableAction = action;

            // Stops at the first bank item with the chosen id. If that item has no coin packs, or
            // no item matches, price, amount and buyableCoinPackInfo keep their earlier values.
            foreach (BankItemSettings item in MultitonBehaviour<object, BankItemSettings>.AllInstances)
            {
                if (item.ProductId == buyableProductId)
                {
                    if (item.CoinPacks != null && item.CoinPacks.Count > 0)
                    {
                        buyableCoinPackInfo = item.CoinPacks[0];
                        
                        price = item.CoinPacks[0].PackCost;
                        amount = item.CoinPacks[0].CurrentAmount;

                        confirmButtonText.text = price.ToString();
                    }
                    break;
                }
            }
            string titleLocKey = "not_enough_coins_buy_title";
            string descriptionLocKey = "not_enough_coins_buy_descr";

            switch (showType)
            {
                case ShowType.TresuryChest:
                    titleLocKey = "not_enough_coins_buy_title_chest";
                    descriptionLocKey = "not_enough_coins_buy_descr_chest";
                    break;
                case ShowType.Other:
                default:
                    break;
            }
            GeneralSetup(buyableProductId, true, titleLocKey, descriptionLocKey);
            // The format arguments are the action price and the pack amount, with the action price
            // used again when no pack was found.
            LocalizeDescriptionWithParams(descriptionLocKey, actionPrice, buyableCoinPackInfo != null ? buyableCoinPackInfo.CurrentAmount : actionPrice);
            // Removing before adding keeps one subscription each if Show runs again on this
            // dialog.
            this.Confirm -= OnConfirmAction;
            this.Confirm += OnConfirmAction;
            this.Cancel -= OnCancelAction;
            this.Cancel += OnCancelAction;
        }

        private void OnConfirmAction()
        {
            Local.PlayerProgress.Instance.BuyCoins(buyableProductId, price, amount, OnBuySuccess, OnBuyFailed);
        }

        private void OnCancelAction()
        {
            this.buyableAction(false);
        }

        private void OnBuySuccess(string sku)
        {
            Local.PlayerProgress.Instance.Save();
            if (buyableCoinPackInfo != null)
            {
                UniversalRewardWindow rewardWindow = GameObject.Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                rewardWindow.ShowCoinPackReceive(GameObjectsImagesUtils.LoadCoinPackIcon(buyableCoinPackInfo.ImageFileName), buyableCoinPackInfo.Rarity, () =>
                    {
                        this.buyableAction(true);
                    });
            }
            else
            {
                this.buyableAction(true);
            }
        }

        private void OnBuyFailed(string sku)
        {
            if (Local.PlayerProgress.Instance.Diamond < price)
            {
                // The retry reuses this dialog's price, amount and handlers, so a further failure
                // can open the diamond dialog again.
                BuyDiamondPackDialog.ShowForExpansiveAction(this.price, (isOk) =>
                {
                    if (isOk)
                    {
                        Local.PlayerProgress.Instance.BuyCoins(sku, this.price, amount, OnBuySuccess, OnBuyFailed);
                    }
                    else
                    {
                        this.buyableAction(false);
                    }
                }, BuyDiamondPackDialog.ShowType.Other);
            }
            else
            {
                this.buyableAction(false);
            }
        }

        /// <summary>
        /// Among actual bank items with coin packs, picks the one whose first pack brings gold to
        /// at least actionPrice with the smallest surplus. Ties keep the first item found, and if
        /// no pack is enough, the PlayerSettings default product id is returned. For example, with
        /// gold 30, price 100 and packs of 50, 80 and 200: 30+50 falls short, 30+80 leaves 10,
        /// 30+200 leaves 130, so the 80-coin pack wins.
        /// </summary>
        private string FindBestPackage(int actionPrice)
        {
            string productId = SingletonBehaviour<PlayerSettings>.Instance.NotEnoughCoinsProductId;
            int packAmount = 0;
            // -1 marks that no pack has been chosen yet.
            int sellectedOverAmount = -1;

            int goldAmount = Local.PlayerProgress.Instance.Gold;
            foreach (BankItemSettings bankItem in MultitonBehaviour<object, BankItemSettings>.AllInstances)
            {
                if (bankItem.CoinPacks != null && bankItem.CoinPacks.Count > 0 && bankItem.IsActual)
                {
                    packAmount = bankItem.CoinPacks[0].CurrentAmount;
                    if ((goldAmount + packAmount) >= actionPrice)
                    {
                        if (sellectedOverAmount < 0 || goldAmount + packAmount - actionPrice < sellectedOverAmount)
                        {
                            sellectedOverAmount = goldAmount + packAmount - actionPrice;
                            productId = bankItem.ProductId;
                        }
                    }
                }
            }
            
            return productId;
        }
    }
}
