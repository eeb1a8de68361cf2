/*
 * Drives one button that either buys a hero for real money or levels a hero up, depending on which
 * SetUp method ran last. In buy mode, Update polls the store for the hero's product details every
 * two seconds until they arrive, showing a connecting label and keeping the button disabled
 * meanwhile. Clicks are ignored while the section is blocked or while any BaseBuyDialog window is
 * open; otherwise they raise BuyHero or LevelUpHero for the owner to handle.
 */
using System;
using System.Linq;
using Game.Settings;
using InApps;
using Local;
using Localization;
using OnePF;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

namespace UI.HeroInfo
{
    public class HeroImprovingSection : MonoBehaviour
    {
        [SerializeField]
        private GameObject buyingItemsGroup;

        [SerializeField]
        private GameObject levelUpItemsGroup;

        [SerializeField]
        private Text buttonLabel;

        [SerializeField]
        private Text buyRealPriceLabel;

        [SerializeField]
        private Text levelUpCoinsLabel;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Sprite upgradeSprite;

        [SerializeField]
        private Sprite realBuySprite;

        private const float PRICE_CHECK_INTERVAL = 2f;

        private bool isBuying;

        /// <summary>
        /// Remembered so that, once the price arrives, the button is enabled only for buyable
        /// heroes.
        /// </summary>
        private bool isBuyable = true;

        private HeroSettings baseHero;

        /// <summary>
        /// Stays null until the store returns details; while it is null in buy mode, Update keeps
        /// polling.
        /// </summary>
        private SkuDetails lotInfo;

        private float timer;

        private bool areButtonsBlocked;

        /// <summary>
        /// Both actions start as empty delegates, so they are non-null before an owner assigns
        /// them.
        /// </summary>
        public System.Action BuyHero = delegate
        {
        };

        public System.Action LevelUpHero = delegate
        {
        };

        /// <summary>
        /// Clears lotInfo and the timer, then queries the store immediately; if the details are not
        /// available yet, Update retries.
        /// </summary>
        public void SetUpBuying(HeroSettings hero, bool newIsBuyable)
        {
            isBuyable = newIsBuyable;
            buyingItemsGroup.SetActive(isBuyable);
            levelUpItemsGroup.SetActive(false);
            Localizer.LocalizeAndShow(buttonLabel, "buy hero button", new object[0]);
            baseHero = hero;
            isBuying = true;
            lotInfo = null;
            timer = 0f;
            Image buttonImage = button.GetComponent<Image>();
            if (buttonImage != null && realBuySprite != null)
            {
                buttonImage.sprite = realBuySprite;
            }
            Localizer.LocalizeAndShow(buyRealPriceLabel, "connecting", new object[0]);
            DisableUI.SetEnabled(button.gameObject, false);
            CheckSkuDetails();
        }

        public void SetUpLevelUp(HeroProgress hero, bool isImprovable)
        {
            // The button is enabled only when the hero is below its current max level and
            // isImprovable is true. lotInfo is left as it was.
            DisableUI.SetEnabled(button.gameObject, !hero.IsCurrentMaxLevel && isImprovable);
            isBuying = false;
            if (hero.IsMaxLevel)
            {
                Localizer.LocalizeAndShow(buttonLabel, "hero have max level", new object[0]);
            }
            else
            {
                Localizer.LocalizeAndShow(buttonLabel, "buy level button", new object[0]);
                isBuying = false;
            }
        }

        private void Awake()
        {
            if (button != null)
            {
                button.onClick.AddListener(onClick);
            }
            else
            {
                Debug.LogWarning("[HeroImproveButton] Button reference is null!");
            }
        }

        private void Update()
        {
            // Polling stops once details arrive, or once SetUpLevelUp sets isBuying to false.
            if (isBuying && lotInfo == null)
            {
                timer += UnityEngine.Time.deltaTime;
                if (timer >= PRICE_CHECK_INTERVAL)
                {
                    timer = 0f;
                    CheckSkuDetails();
                }
            }
        }

        private void CheckSkuDetails()
        {
            lotInfo = Store.GetSkuDetails(baseHero.ProductId);
            if (lotInfo != null)
            {
                // Shows the price value followed by the currency code, for example "4.99 USD".
                buyRealPriceLabel.text = $"{lotInfo.PriceValue} {lotInfo.CurrencyCode}";
                DisableUI.SetEnabled(button.gameObject, isBuyable);
            }
        }

        private void onClick()
        {
            // A click does nothing while BlockGUI has blocked the section or while any buy dialog
            // window is open.
            if (!areButtonsBlocked && !BaseWindow.AllWindows.Any((BaseWindow window) => window is BaseBuyDialog))
            {
                if (isBuying)
                {
                    ActionExtensions.Dispatch(BuyHero);
                }
                else
                {
                    ActionExtensions.Dispatch(LevelUpHero);
                }
            }
        }

        public void BlockGUI(bool block = true)
        {
            areButtonsBlocked = block;
        }

        /// <summary>
        /// Sets interactable directly on the button, separately from the DisableUI calls used
        /// elsewhere.
        /// </summary>
        public void EnableConfirmButton(bool enabled)
        {
            button.interactable = enabled;
        }
    }
}
