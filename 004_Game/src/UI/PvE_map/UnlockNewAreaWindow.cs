/*
 * Offers to unlock the next area for diamonds. Build fills the embedded status panel in non-map
 * mode, shows the price and stores how many areas were completed at that moment. Buying charges
 * the price and unlocks the area by its product id. On success the window closes and compares the
 * completed-area count with that snapshot to choose between the reward animation and a return to
 * the map state. Too few diamonds opens the diamond purchase dialog instead.
 */
using UnityEngine;
using UI.DialogWindows;

namespace UI.PvE_map
{
    using UnityEngine.UI;

    public class UnlockNewAreaWindow : SimpleWindow
    {
        [SerializeField]
        private AdventureMapStatusPanel mapStatusPanel;

        [SerializeField]
        private Text starsStatsDescrLabel;

        [SerializeField]
        private Text buyPriceLabel;

        [SerializeField]
        private Button buyButton;

        [SerializeField]
        private const string StarsStatsDescrLocKey = "open area stars";

        private Local.Area nextAreaInfo;

        private bool canClose = true;

        private int oldCompletedAreasCount;

        public void Build(int actualStarsCount, int needStarsCount, Local.Area nextAreaInfo, Local.Area currentAreaInfo)
        {
            this.nextAreaInfo = nextAreaInfo;
            mapStatusPanel.Build(actualStarsCount, needStarsCount, nextAreaInfo, currentAreaInfo, false);
            Localization.Localizer.LocalizeAndShow(starsStatsDescrLabel, StarsStatsDescrLocKey, needStarsCount);
            buyButton.interactable = true;
            DisableUI.SetEnabled(buyButton.gameObject, true, false, false, false, true);
            // The shown price is a literal that must match PromotionCreateAreaPrice in OnBuyClick.
            buyPriceLabel.text = "90";
            oldCompletedAreasCount = StateAdventure.ComputeCompletedAreasCount();
        }

        protected void Start()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void DoAwake()
        {
            base.DoAwake();

            buyButton.onClick.AddListener(OnBuyClick);
        }

        private void OnBuyClick()
        {
            Debug.Log("[UnlockNewAreaWindow]: OnBuyClick...");
            int PromotionCreateAreaPrice = 90;
            // Nothing happens when there is no next area or it has no product id.
            if (nextAreaInfo != null && !string.IsNullOrEmpty(nextAreaInfo.ProductId))
            {
                canClose = true;
                var diamond = Local.PlayerProgress.Instance.Diamond;
                if (Local.PlayerProgress.Instance.Diamond >= PromotionCreateAreaPrice)
                {
                    // Diamonds are deducted before the unlock call, and only when the balance
                    // covers the full price; for example, 100 diamonds leave 10.
                    Local.PlayerProgress.Instance.Diamond -= PromotionCreateAreaPrice;
                    SingletonBehaviour<Local.AreaSystem>.Instance.UnlockWithHC(nextAreaInfo.ProductId);
                    OnSucceeded();
                }
                else
                {
                    OnFailed(PromotionCreateAreaPrice);
                }
            }
        }


        private void OnFailed(int price)
        {
            Debug.Log("[UnlockNewAreaWindow]: New zone buying failed.");
            canClose = true;
            BuyDiamondPackDialog.ShowForExpansiveAction(price, isOK =>
            {
            }, BuyDiamondPackDialog.ShowType.Other);
        }

        private void OnSucceeded()
        {
            Debug.Log("[UnlockNewAreaWindow]: New zone buying successed.");
            canClose = true;
            Close();
            // The animation call runs only when the completed-area count grew since Build. If it
            // returns false, or the count did not grow, the game switches to the map state.
            if (StateAdventure.ComputeCompletedAreasCount() > oldCompletedAreasCount && StateAdventure.PlayAreaRewardReceivingAnimation())
            {

            }
            else
            {
                StateManager.SetState(StateManager.State.Map);
            }
        }

        protected override bool CanClose()
        {
            return canClose && base.CanClose();
        }
    }
}
