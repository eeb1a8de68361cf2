/*
 * Asks the player to confirm selling one item and can then play a sale animation. Show draws the
 * item, either through an equipment slot or as a sprite loaded from the "items" resources folder.
 * It shows the top of the item's sale price range and records the player's gold before the sale.
 * ShowSellAnimation locks the buttons, queues the caller's callback on Closing, and runs particles
 * while the gold counter counts from the recorded amount to the current gold. After a short pause
 * the dialog closes.
 */
using UI.Inventory;

using UnityEngine;
using UnityEngine.UI;

using globe = global::Localization;

namespace UI.DialogWindows
{
    public sealed class ConfirmSellDialog : ConfirmDialog
    {
        private int moneyBeforeSell;
        private CurrencyStore.SoftCurrencyViewer viewer;

        [SerializeField]
        private Text titleText = null;

        [SerializeField]
        private Text descriptionText = null;

        [SerializeField]
        private RectTransform particles = null;

        [SerializeField]
        private EquipmentSlotWithLevel slot = null;

        private static readonly Vector2 FRAME_SIZE = new Vector2(25, 25);

        /// <summary>
        /// Show must run before the sale, because moneyBeforeSell is read here and used later as
        /// the start of the count.
        /// </summary>
        public void Show(Game.Settings.ItemSettings itemKind)
        {
            globe.Localizer.LocalizeAndShow(titleText, "confirm sell");

            // The title is set before this check, and a null item closes the dialog right away.
            if (itemKind == null)
            {
                Debug.LogError("Show failed: itemKind is null");
                Close();
                return;
            }

            if (slot != null)
            {
                slot.Build(itemKind, false, -1, false);
            }
            else
            { 
                string path = string.Format("{0}/{1}", "items", itemKind.ImageFileName);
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


            // The description quotes the maximum of CostOfSaleRange, not a sampled price.
            int amount = itemKind.CostOfSaleRange.max;
            globe.Localizer.LocalizeAndShow(descriptionText, "confirm sell desc", amount);

            moneyBeforeSell = Local.PlayerProgress.Instance.Gold;
            globe.Localizer.LocalizeAndShow(confirmButton.GetComponentInChildren<Text>(), "confirm button");
        }

        /// <summary>
        /// All close buttons and the confirm button are disabled, so the dialog cannot be left
        /// while the count is running.
        /// </summary>
        public void ShowSellAnimation(UnityEngine.Events.UnityAction onFinished)
        {
            for (int i = 0; i < closeButtons.Length; ++i)
            {
                closeButtons[i].interactable = false;
            }

            confirmButton.interactable = false;
            // onFinished is added to any handlers already on Closing instead of replacing them.
            Closing = (Closing) == null ? onFinished : Closing + onFinished;

            StartCoroutine(AnimateRoutine());
        }

        private System.Collections.IEnumerator AnimateRoutine()
        {
            particles.gameObject.SetActive(true);

            int start = moneyBeforeSell;
            int end = Local.PlayerProgress.Instance.Gold;

            // Counts from the gold before the sale to the gold now, for example from 100 to 160.
            yield return StartCoroutine(UIHelper.TweenFloat(start, end, 4, OnUpdate));

            yield return new WaitForSeconds(1.5f);
            
            Close();
        }

        private void OnUpdate(float current)
        {
            // The soft currency viewer is searched for once and then cached. Unity's null check
            // also triggers a new search if the cached viewer was destroyed.
            if (!viewer)
            {
                viewer = FindObjectOfType<CurrencyStore.SoftCurrencyViewer>();
            }

            if (viewer)
            {
                // The value is rounded for display, so 12.6 shows as "13".
                viewer.Text.text = Mathf.RoundToInt(current).ToString();
            }
        }
    }
}
