/*
 * Window that offers one alternative way to get an item, with its own button, price and icon. Show
 * configures it from a NoAdsWindowConfig. It hides both blocks and activates the in-app block for
 * InApp or the gold block for any other type. It then sends that block's button clicks to the
 * config's callback, fills description, button and price texts through the localizer and picks the
 * icon sprite.
 */
using System;
using Ads;
using JetBrains.Annotations;
using Localization;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    public class NoAdsDialog : SimpleWindow
    {
        [Serializable]
        public class AlternativeConfirmBlock
        {
            [NotNull] public RectTransform blockRoot;
            [NotNull] public Button confirmButton;
            [NotNull] public Text confirmButtonText;
            [NotNull] public Text priceText;
            [NotNull] public Image iconImage;
        }

        [SerializeField] [NotNull]
        Text alternativeConfirmText;

        [SerializeField] [NotNull]
        AlternativeConfirmBlock alternativeConfirmGoldBlock;

        [SerializeField] [NotNull]
        AlternativeConfirmBlock alternativeConfirmInAppBlock;
        [SerializeField] [NotNull]
        private Sprite lifesIcon;
        [SerializeField] [NotNull]
        private Sprite attemptsIcon;

        public override bool CanOverlapOtherWindows
        {
            get { return true; }
        }

        public void Show([NotNull] AdsController.NoAdsWindowConfig windowConfig)
        {
            AlternativeConfirmBlock alternativeBlock = null;

            // Both blocks are hidden first so that only the chosen one is visible, even when Show
            // runs again on the same instance.
            alternativeConfirmGoldBlock.blockRoot.gameObject.SetActive(false);
            alternativeConfirmInAppBlock.blockRoot.gameObject.SetActive(false);

            switch (windowConfig.AlternativeType)
            {
                case AdsController.NoAdsWindowConfig.AlternativeTypes.InApp:
                    alternativeBlock = alternativeConfirmInAppBlock;
                    break;
                // Any type other than InApp falls back to the gold block.
                default:
                    alternativeBlock = alternativeConfirmGoldBlock;
                    break;
            }

            alternativeBlock.blockRoot.gameObject.SetActive(true);

            // The callback is checked for null at click time, so a config without
            // OnAlternativeClick gives a button that does nothing.
            alternativeBlock.confirmButton.onClick.AddListener(() =>
            {
                if (windowConfig.OnAlternativeClick != null)
                    windowConfig.OnAlternativeClick();
            });

            Localizer.LocalizeAndShow(alternativeConfirmText, windowConfig.AlternativeDescriptionLocKey);
            Localizer.LocalizeAndShow(alternativeBlock.confirmButtonText, windowConfig.AlternativeButtonLocKey);
            Localizer.LocalizeAndShow(alternativeBlock.priceText, windowConfig.AlternativePriceValue);

            // Blocks without an icon image skip this step; an icon value other than Lifes or
            // Attempts sets the sprite to null.
            if (alternativeBlock.iconImage != null)
            {
                Sprite icon = null;

                switch (windowConfig.AlternativeIcon)
                {
                    case AdsController.NoAdsWindowConfig.AlternativeIcons.Lifes:
                        icon = lifesIcon;
                        break;
                    case AdsController.NoAdsWindowConfig.AlternativeIcons.Attempts:
                        icon = attemptsIcon;
                        break;
                }

                alternativeBlock.iconImage.sprite = icon;
            }
        }
    }
}
