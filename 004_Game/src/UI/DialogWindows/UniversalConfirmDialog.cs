/*
 * A host dialog that builds different confirmation windows inside itself. Each Show method
 * instantiates a prefab from the WindowPrefabs singleton through MakeWindow, which sizes it to a
 * 1080 by 1920 reference and places it under root. The method then fills the nested component or
 * attaches handlers to the inherited Confirm and Cancel events. On a null argument, the chest and
 * sell methods log an error and close the host. When destroyed during a battle, the host removes
 * itself from the battle's back-button listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Local;
using Game.Settings;
using UI.DialogWindows;

namespace UI.DialogWindows
{
    public class UniversalConfirmDialog : ConfirmDialog
    {
        [SerializeField]
        private Transform root;
        [SerializeField]
        private GameObject iconframe;
        [SerializeField]
        private GameObject iconBack;

        /// <summary>
        /// Reference size given to each nested window's RectTransform.
        /// </summary>
        public static readonly Vector2 TARGET_RESOLUTION = new Vector2(1080, 1920);

        public override bool CanOverlapOtherWindows
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The bank handler removes itself when it runs, so confirming opens the store once, even
        /// if the event fires again.
        /// </summary>
        public void ShowNoEnoughMoney()
        {
            Confirm += OnShowBankDialog;
            MakeWindow(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.notEnoughLifes.gameObject);
        }

        private void OnShowBankDialog()
        {
            Confirm -= OnShowBankDialog;
            CurrencyStore.OpenStoreButton.ShowStore();
        }

        public void ShowNoMoreArea()
        {
            MakeWindow(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.noMoreArea.gameObject);
        }

        public void ShowBuyGoldConfirmationPopup(CoinPack packInfo)
        {
            GameObject window = MakeWindow(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.confirmBuyCurrencyDialogPrefab.gameObject);
            window.transform.SetParent(root, false);
            var confirmDialog = window.GetComponent<ConfirmBuyCurrencyDialog>();
            confirmDialog.Show(packInfo);
        }

        public void ShowBuyPackConfirmationPopup(BankItemSettings packInfo)
        {
            GameObject window = MakeWindow(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.confirmBuyPackDialogPrefab.gameObject);
            window.transform.SetParent(root, false);
            var confirmDialog = window.GetComponent<ConfirmBuyPackDialog>();
            confirmDialog.Show(packInfo);
        }

        /// <summary>
        /// A null chest logs an error and closes the host without building anything; otherwise the
        /// host's own frame and background are hidden because the nested window draws its own.
        /// </summary>
        public void ShowChestOpenConfirmation(TreasureChestSettings chest)
        {
            if(chest == null)
            {
                Debug.LogError("Show failed: chest is null");
                Close();
                return;
            }
            iconframe.SetActive(false);
            iconBack.SetActive(false);
            GameObject window = MakeWindow(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.chestOpenConfirmation.gameObject);
            window.transform.SetParent(root, false);
            var confirmDialog = window.GetComponent<ChestOpenConfirmation>();
            confirmDialog.Show(chest);
        }

        /// <summary>
        /// Reuses the chest-open confirmation prefab but calls its full-treasury variant with the
        /// two chest sprites.
        /// </summary>
        public void ShowFullTreasuryWarning(Sprite chestIconBottom, Sprite chestIconTop)
        {
            iconframe.SetActive(false);
            iconBack.SetActive(false);
            GameObject window = MakeWindow(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.chestOpenConfirmation.gameObject);
            window.transform.SetParent(root, false);
            var confirmDialog = window.GetComponent<ChestOpenConfirmation>();
            confirmDialog.ShowFullTreasuryWarning(chestIconBottom, chestIconTop);
        }

        /// <summary>
        /// The coin sound is attached as a lambda, so it can't be removed later and plays on every
        /// confirm of this host.
        /// </summary>
        public void ShowSellItem(ItemSettings itemKind)
        {
            if(itemKind == null)
            {
                Debug.LogError("Show failed: itemKind is null");
                Close();
                return;
            }
            GameObject window = MakeWindow(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.sellItem.gameObject);
            window.transform.SetParent(root, false);
            var dialog = window.GetComponent<SellItem>();
            dialog.Show(itemKind, image);
            Confirm += () => Sounds.PlaySound("coin_sound", 0f, 0.35f);

            // The background is hidden after the nested window is built, and only when it is
            // assigned in the prefab.
            if (iconBack != null)
            {
                iconBack.SetActive(false);
            }
        }

        /// <summary>
        /// Confirming runs OnInventorySlotBuy, which checks the page cost against the player's
        /// gold.
        /// </summary>
        public void ShowInventorySlotBuy()
        {
            MakeWindow(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.inventorySlotBuy.gameObject);
            Confirm += OnInventorySlotBuy;
        }

        public void ShowLoadGameStateConfirmation()
        {
            GameObject window = MakeWindow(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.loadGameState.gameObject);
            var confirmDialog = window.GetComponent<ConfirmLoadGameStateDialog>();
            confirmDialog.Show();
        }

        /// <summary>
        /// A zero or negative amount returns before any callback is subscribed or a window is made,
        /// so the callbacks are never attached.
        /// </summary>
        public void ShowCoinsReceive(int coins, UnityAction confirm = null, UnityAction cancel = null, string tagText = null)
        {
            if (coins <= 0) return;

            if (confirm != null) Confirm += confirm;
            if (cancel != null) Cancel += cancel;

            var window = MakeWindow(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.confirmBuyPackDialogPrefab.gameObject);
            window.transform.SetParent(root, false);
            var confirmDialog = window.GetComponent<ConfirmBuyPackDialog>();
        }
        
        /// <summary>
        /// Resets scale and local position, then sets the RectTransform's world position to zero
        /// and its size to TARGET_RESOLUTION. Parenting with worldPositionStays false keeps those
        /// local values under root. Windows without a RectTransform only get the scale and position
        /// reset.
        /// </summary>
        private GameObject MakeWindow(GameObject prefab)
        {
            GameObject window = UnityEngine.Object.Instantiate(prefab);
            window.transform.localScale = Vector3.one;
            window.transform.localPosition = Vector3.zero;
            RectTransform rectTransform = window.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                rectTransform.position = Vector3.zero;
                rectTransform.sizeDelta = TARGET_RESOLUTION;
            }
            window.transform.SetParent(root, false);
            return window;
        }

        private void OnInventorySlotBuy()
        {
            // Cost is for the first locked inventory page; for example, a cost of 100 with 150
            // gold plays the coin sound, while 200 gold needed against 150 plays nothing.
            int gold = InventorySettings.Instance.GetPageCost(PlayerProgress.Instance.Inventory.FirstLockedPageIndex);
            if (gold <= PlayerProgress.Instance.Gold)
            {
                Sounds.PlaySound("coin_sound", 0f, 0.35f);
            }
            
        }
        /// <summary>
        /// The base cleanup runs first; the back-button listener is removed only when the current
        /// state is a StateBattle.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (StateManager.Current is StateBattle)
            {
                ((StateBattle)StateManager.Current).RemoveBackButtonListener(this);
            }
        }
    }
}
