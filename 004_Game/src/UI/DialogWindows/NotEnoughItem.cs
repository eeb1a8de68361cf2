/*
 * Abstract window for when the player lacks a countable resource, offering refills by rewarded ad,
 * in-app purchase or hard currency. Subclasses supply counts, timer text, product id, sound and
 * fallback texts through abstract properties, and react to outcomes through virtual hooks. Show
 * must be called once: it records the starting count, clones the item template up to MaxCount,
 * wires the buttons and starts polling the store for a price. After that, Update redraws the
 * count, icons, timer and animated gold. The window also closes itself when the Bank state
 * finishes starting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ads;
using Game.Common;
using Game.Settings;
using InApps;
using Local;
using UnityEngine;
using UnityEngine.UI;
using OnePF;
using UI.DialogWindows;

namespace UI.DialogWindows
{
    public abstract class NotEnoughItem : SimpleWindow, StateManager.ISubscriber, Elsarex.Framework.ISubscriber<StateChangeData, StateManager.State>
    {
        /// <summary>
        /// Seconds between store price lookups in SkuTimer.
        /// </summary>
        const float WAIT_SKU_TIME = 0.5f;

        public bool IsClosedDueToNoMoney { get; private set; }

        [SerializeField]
        GameObject item;

        [SerializeField]
        Text timer;

        [SerializeField]
        Text count;

        [SerializeField]
        protected Button buyButton;

        [SerializeField]
        protected Button buyIAPButton;

        [SerializeField]
        protected Button buyHCButton;

        [SerializeField]
        Text iapPriceLabel;

        [SerializeField]
        Button bankButton;

        [SerializeField]
        Text softCurrency;

        [SerializeField]
        Text lifeCostText;

        /// <summary>
        /// Count at the last sound cue; Update plays SoundCounterFull whenever the count differs
        /// from it.
        /// </summary>
        int initialCount;

        /// <summary>
        /// Animated gold value shown in softCurrency; stays -1 until Show reads the real balance.
        /// </summary>
        float soft = -1f;

        string lastTimer;

        /// <summary>
        /// isShowed is set at the end of Show and cleared when auto-close is scheduled, so closing
        /// starts once. showedFull records that the count was already at max when shown, and in
        /// that case the window never closes itself.
        /// </summary>
        bool isShowed;
        bool showedFull;

        bool hasIAPPrice;
        /// <summary>
        /// -1 forces the first Update to draw the count and light icons from index 0.
        /// </summary>
        int lastCount = -1;
        SkuDetails lotInfo;

        /// <summary>
        /// Item template plus its clones; entry i represents the (i+1)th unit of the resource.
        /// </summary>
        readonly List<GameObject> items = new List<GameObject>();

        protected abstract int MaxCount { get; }
        protected abstract int CurrentCount { get; }
        protected abstract int GoldPrice { get; }
        protected abstract bool IsTimerEndsAndCounterFull { get; }
        protected abstract string SoundCounterFull { get; }
        protected abstract string ProductSku { get; }
        protected abstract string TimerValue { get; }
        protected abstract string NoAdsDescriptionLocKey { get; }
        protected abstract string NoAdsConfirmButtonLocKey { get; }
        protected abstract AdsController.NoAdsWindowConfig.AlternativeIcons NoAdsIcon { get; }

        protected virtual void WatchAdsStarted()
        {
        }

        protected virtual void WatchAdsResult(bool isSuccess)
        {
        }

        protected virtual void InAppPurchaseResult(bool isSuccess)
        {
        }

        /// <summary>
        /// Each call appends the template and MaxCount-1 new clones to items and adds button
        /// listeners again, so it is meant to run once per window.
        /// </summary>
        public void Show()
        {
            showedFull = CurrentCount >= MaxCount;
            initialCount = CurrentCount;

            items.Add(item);
            // Example: MaxCount 5 keeps the template as entry 0 and creates 4 clones under the
            // same parent, giving 5 slots; MaxCount 0 or 1 creates none.
            for (int i = 1, iMax = MaxCount; i < iMax; i++)
            {
                var newItem = Instantiate(item);
                newItem.transform.SetParent(item.transform.parent, false);
                items.Add(newItem);
            }

            if (buyButton != null)
                buyButton.onClick.AddListener(GetByAds);

            if (buyIAPButton != null)
            {
                buyIAPButton.onClick.AddListener(GetByInApp);
                // In the editor the price counts as known. On a device the button stays disabled
                // until SkuTimer finds store details.
                if (Application.isEditor)
                    hasIAPPrice = true;
                else
                {
                    DisableUI.SetEnabled(buyIAPButton.gameObject, false);
                    Coroutiner.StartCoroutine(SkuTimer());
                }
            }
            
            if(buyHCButton != null)
            {
                buyHCButton.onClick.AddListener(GetByHardCurrency);
                
                if (Application.isEditor)
                    hasIAPPrice = true;
            }

            // In the editor the label gets fixed text instead of a store price, with different
            // text for two specific product ids.
            if (iapPriceLabel != null && Application.isEditor)
            {
                iapPriceLabel.text = "0 RUB";
                if(ProductSku == "com.elsarex.hp.life_restore")
                    iapPriceLabel.text = "30";
                if(ProductSku == "com.elsarex.hp.attempt")
                    iapPriceLabel.text = "30";
            }

            if (softCurrency != null)
            {
                soft = PlayerProgress.Instance.Gold;
                softCurrency.text = Mathf.RoundToInt(soft).ToString();
            }

            // The label's current text is used as a format string, with GoldPrice filling {0}.
            if (lifeCostText != null)
                lifeCostText.text = string.Format(lifeCostText.text, GoldPrice);

            // Runs before isShowed is set, so a counter that is already full at this point cannot
            // trigger the auto-close.
            Update();
            isShowed = true;
        }

        protected override void DoAwake()
        {
            base.DoAwake();
            // Only the Bank state is subscribed; the Event handler below closes this window when
            // that state finishes starting.
            StateManager.Subscribe(this, StateManager.State.Bank);
        }

        protected override void OnDestroy() 
        {
            base.OnDestroy();
            StateManager.UnSubscribe(this, StateManager.State.All);
        }

        /// <summary>
        /// Show and subclasses also call this directly to redraw at once; it does nothing until
        /// PlayerProgress exists.
        /// </summary>
        protected void Update()
        {
            if (PlayerProgress.Instance == null)
                return;

            // The count and icons are redrawn only when the count changed since the last redraw.
            if (count != null && lastCount != CurrentCount)
            {
                int current = CurrentCount;
                count.text = current.ToString();

                // Turns on the children of slots from the previous count up to the new one, capped
                // by the slot count. Example: lastCount 2, current 4 lights slots 2 and 3. A drop
                // in count lights nothing, and lit slots stay lit.
                for (int i = Mathf.Max(0, lastCount), iMax = Mathf.Min(items.Count, current); i < iMax; i++)
                {
                    if (items[i] == null)
                        continue;

                    foreach (Transform tr in items[i].transform)
                        tr.gameObject.SetActive(true);
                }

                lastCount = current;

                // The sound plays on any change from the recorded count, up or down, and the new
                // count becomes the reference.
                if (current != initialCount)
                {
                    initialCount = current;
                    Sounds.PlaySound(SoundCounterFull);
                }
            }

            if (timer != null)
            {
                // While full, the timer shows the localized "full" text and all buy buttons are
                // disabled on every frame.
                if (IsTimerEndsAndCounterFull)
                {
                    Localization.Localizer.LocalizeAndShow(timer, "full");
                    SetButtonsEnable(false);

                    // Closes one second later only if the window opened while not full, that is,
                    // when it filled while open.
                    if (isShowed && !showedFull)
                    {
                        isShowed = false;
                        Coroutiner.StartCoroutine(CloseAfterDelay());
                    }
                }
                else if (lastTimer != TimerValue)
                {
                    // The text is reassigned only when the string changes, not on every frame.
                    timer.text = lastTimer = TimerValue;
                }
            }
            if (softCurrency != null)
            {
                int targetSoft = PlayerProgress.Instance.Gold;
                // Moves the shown gold toward the real balance at five times the remaining gap per
                // second, but at least five per second. Example: shown 100, real 200, 0.02 s
                // frame: the step is 100 × 0.02 × 5 = 10, so 110 is shown.
                soft = Mathf.MoveTowards(soft, targetSoft, Mathf.Max(1, Mathf.Abs(soft - targetSoft)) * Time.deltaTime * 5);
                softCurrency.text = Mathf.RoundToInt(soft).ToString();
            }
        }

        IEnumerator SkuTimer()
        {
            // Polls until store details arrive or the window is destroyed; the null check on this
            // is true for a destroyed Unity object, which ends the loop.
            while (this != null && lotInfo == null)
            {
                CheckSkuDetails();
                if (lotInfo == null)
                    yield return new WaitForSeconds(WAIT_SKU_TIME);
            }
        }

        void CheckSkuDetails()
        {
            lotInfo = Store.GetSkuDetails(ProductSku);
            if (lotInfo != null)
            {
                hasIAPPrice = true;
                iapPriceLabel.text = string.Format("{0} {1}", lotInfo.PriceValue, lotInfo.CurrencyCode);
                // The buy button is enabled only while the count is below MaxCount.
                DisableUI.SetEnabled(buyIAPButton.gameObject, CurrentCount < MaxCount);
            }
        }

        void GetByAds()
        {
            WatchAdsStarted();
            // When the ad reports false, the no-ads window offers the in-app purchase instead,
            // using the current price label text and this subclass's texts and icon.
            AdsController.Instance.ShowRewardedVideo(result =>
                                                                         {
                                                                             if (result)
                                                                             {
                                                                                 WatchAdsResult(true);
                                                                                 // Disables the buttons at once if the reward filled
                                                                                 // the counter, without waiting for Update.
                                                                                 if (IsTimerEndsAndCounterFull)
                                                                                     SetButtonsEnable(false);
                                                                             }
                                                                             else
                                                                             {
                                                                                 WatchAdsResult(false);
                                                                                 AdsController.Instance.ShowNoAdsWindow(
                                                                                     new AdsController.NoAdsWindowConfig()
                                                                                     {
                                                                                         AlternativeType = AdsController.NoAdsWindowConfig.AlternativeTypes.InApp,
                                                                                         AlternativePriceValue = iapPriceLabel.text,
                                                                                         OnAlternativeClick = GetByInApp,
                                                                                         AlternativeButtonLocKey = NoAdsConfirmButtonLocKey,
                                                                                         AlternativeDescriptionLocKey = NoAdsDescriptionLocKey,
                                                                                         AlternativeIcon = NoAdsIcon
                                                                                     });
                                                                             }
                                                                         });
        }

        void GetByInApp()
        {
            // Both callbacks ignore the id and report only success or failure.
            PlayerProgress.Instance.Buy(ProductSku, id => OnInAppPurchaseComplete(true), id => OnInAppPurchaseComplete(false));
        }

        void GetByHardCurrency()
        {
            // Only the two product ids checked below are handled, each costing 30 diamonds; for
            // any other ProductSku this button does nothing.
            int price = 30;
            if(ProductSku == "com.elsarex.hp.life_restore")
            {
                if(PlayerProgress.Instance.Diamond >= price)
                {
                    PlayerProgress.Instance.Diamond -= price;
                    // Both the lives count and the lives timer limit are set to MaxLifes before
                    // saving.
                    PlayerProgress.Instance.LifesTimerLimit = PlayerProgress.Instance.Lifes = SingletonBehaviour<PlayerSettings>.Instance.MaxLifes;
                    PlayerProgress.Instance.Save();
                    SetButtonsEnable(false);
                }
                else
                {
                    // With too few diamonds, a diamond pack dialog is offered for the price; on
                    // success progress is saved, but the resource itself is not granted here.
                    BuyDiamondPackDialog.ShowForExpansiveAction(price, isOk =>
                    {
                        if(isOk)
                            PlayerProgress.Instance.Save();
                    });
                }
            }
            if(ProductSku == "com.elsarex.hp.attempt")
            {
                if(PlayerProgress.Instance.Diamond >= price)
                {
                    PlayerProgress.Instance.Diamond -= price;
                    PlayerProgress.Instance.AddEventAttempt(PlayerProgress.EventAttemptStatus.InApp);
                    PlayerProgress.Instance.Save();
                    SetButtonsEnable(false);
                }
                else
                {
                    BuyDiamondPackDialog.ShowForExpansiveAction(price, isOk =>
                    {
                        if(isOk)
                            PlayerProgress.Instance.Save();
                    });
                }
            }
        }

        void OnInAppPurchaseComplete(bool isSuccess)
        {
            // The subclass hook runs first; on success all buy buttons are disabled.
            InAppPurchaseResult(isSuccess);
            if (isSuccess)
                SetButtonsEnable(false);
        }

        void SetButtonsEnable(bool isEnable)
        {
            if (buyButton != null)
                DisableUI.SetEnabled(buyButton.gameObject, isEnable);
            if (bankButton != null)
                DisableUI.SetEnabled(bankButton.gameObject, isEnable);
            if (buyIAPButton != null)
                DisableUI.SetEnabled(buyIAPButton.gameObject, isEnable);
            if (buyHCButton != null)
                DisableUI.SetEnabled(buyHCButton.gameObject, isEnable);
        }

        IEnumerator CloseAfterDelay()
        {
            // Started from Update once the counter fills; waits one second and then closes the
            // window.
            yield return new WaitForSeconds(1);
            Close();
        }

        #region ISubscriber implementation

        /// <summary>
        /// Only StartCompleted events count; when the Bank state finishes starting, this window
        /// closes.
        /// </summary>
        void Elsarex.Framework.ISubscriber<StateChangeData,StateManager.State>.Event (StateChangeData eventData, StateManager.State eventId)
        {
            if (eventData.Event != StateManager.StateEvent.StartCompleted)
                return;

            if (eventId == StateManager.State.Bank)
                Close();
        }

        #endregion
    }
}
