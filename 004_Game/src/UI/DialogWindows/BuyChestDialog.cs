/*
 * Confirmation dialog for buying either a treasure chest or a locked slot. BuildForChest shows the
 * chest's top and bottom sprites from the treasury and a frame chosen by the chest's rarity.
 * BuildForLockedSlot hides the chest icons and frames and shows the lock image. Both fill the
 * title, description, button and cost text through BuildInternal. While the dialog exists it
 * records itself in the static ActiveDialog.
 */
using UI;
using UnityEngine;

namespace UI.DialogWindows
{
    // The UI.Rarity component hides the settings enum inside namespace UI.
    using Rarity = Game.Settings.Rarity;
    public class BuyChestDialog : ConfirmDialog
    {
        [SerializeField]
        protected UnityEngine.UI.Text titleText;
        [SerializeField]
        private UnityEngine.UI.Text descriptionText;
        [SerializeField]
        private UnityEngine.UI.Text costText;
        [SerializeField]
        private UnityEngine.UI.Text buttonText;
        [SerializeField]
        private UnityEngine.UI.Image lockedSlotImage;
        [SerializeField]
        private UnityEngine.UI.Image chestIconImageBottom;
        [SerializeField]
        private UnityEngine.UI.Image chestIconImageTop;

        [SerializeField]
        private UnityEngine.UI.Image[] frames;

        [SerializeField]
        private UnityEngine.UI.Image[] frameAngles;

        public override bool CanOverlapOtherWindows
        {
            get
            {
                // Overlaps other windows only in the hub state.
                return StateManager.CurrentState == StateManager.State.Hub;
            }
        }

        /// <summary>
        /// Set in DoAwake and cleared in OnDestroy. With two dialogs alive it holds the newer one,
        /// and destroying either sets it to null.
        /// </summary>
        public static BuyChestDialog ActiveDialog { get; private set; }

        public void BuildForChest(int costCoins, string titleLocKey, string descriptionLocKey, string buttonLocKey, int chestId)
        {
            chestIconImageBottom.enabled = true;
            chestIconImageTop.enabled = true;
            // The lock image is optional on this path, unlike in BuildForLockedSlot, which uses it
            // without a check.
            if (lockedSlotImage != null)
            {
                lockedSlotImage.enabled = false;
            }
            chestIconImageBottom.sprite = TreasuryController.Instance.GetBottomSpriteOfChest(chestId);
            chestIconImageTop.sprite = TreasuryController.Instance.GetTopSpriteOfChest(chestId);
            BuildInternal(costCoins, titleLocKey, descriptionLocKey, buttonLocKey);

            // All frames are hidden first, so at most one rarity frame stays visible if the dialog
            // is rebuilt.
            HideFrames();
            
            Game.Settings.TreasureChestSettings treasureChestSettings =
                MultitonBehaviour<object, Game.Settings.TreasureChestSettings>.GetInstance(chestId);
            // Rarity picks the frame index: Common 0, Rare 1, Epic 2, Legendary 3, so both arrays
            // need at least four entries. Any other rarity leaves every frame hidden.
            switch (treasureChestSettings.Rarity)
            {
                case Game.Settings.Rarity.Common:
                    frames[0].gameObject.SetActive(true);
                    frameAngles[0].gameObject.SetActive(true);
                    break;
                case Game.Settings.Rarity.Rare:
                    frames[1].gameObject.SetActive(true);
                    frameAngles[1].gameObject.SetActive(true);
                    break;
                case Game.Settings.Rarity.Epic:
                    frames[2].gameObject.SetActive(true);
                    frameAngles[2].gameObject.SetActive(true);
                    break;
                case Game.Settings.Rarity.Legendary:
                    frames[3].gameObject.SetActive(true);
                    frameAngles[3].gameObject.SetActive(true);

                    break;
            }
        }

        public void BuildForLockedSlot(int costCoins, string titleLocKey, string descriptionLocKey, string buttonLocKey)
        {
            chestIconImageBottom.enabled = false;
            chestIconImageTop.enabled = false;
            HideFrames();
            lockedSlotImage.enabled = true;
            BuildInternal(costCoins, titleLocKey, descriptionLocKey, buttonLocKey);
        }

        private void BuildInternal(int costCoins, string titleLocKey, string descriptionLocKey, string buttonLocKey)
        {
            Localization.Localizer.LocalizeAndShow(titleText, titleLocKey);
            Localization.Localizer.LocalizeAndShow(descriptionText, descriptionLocKey);
            Localization.Localizer.LocalizeAndShow(buttonText, buttonLocKey);
            // Cost text is optional in the prefab; title, description and button text are used
            // without a check.
            if (costText != null)
            {
                costText.text = costCoins.ToString();
            }
        }

        void HideFrames()
        {
            foreach (var frame in frames)
            {
                frame.gameObject.SetActive(false);
            }
            foreach (var angle in frameAngles)
            {
                angle.gameObject.SetActive(false);
            }
        }

        protected override void DoAwake()
        {
            // Recorded before the base Awake logic runs.
            ActiveDialog = this;
            base.DoAwake();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ActiveDialog = null;
        }
    }
}
