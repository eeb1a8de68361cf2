/*
 * Currency store window. Show creates one slot per pack and starts a loop that updates the offers
 * every second. BuyItem starts a store purchase for one slot at a time and stops the window from
 * closing until OnSucceeded or OnFailed runs. After a successful buy, the pack reward is shown. If
 * the portal activity is on, either a one-time portal tutorial reward runs, which closes the
 * window and goes to the Hub, or a portal reward is shown when the portal cost threshold is
 * crossed.
 */
using Localization;

namespace UI.CurrencyStore
{
    using System.Collections.Generic;
    using UI.DialogWindows;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Local;
    using Game.Settings;
    using Debug = global::Debug;

    public class CurrencyStoreWindow : AnimatedWindow
    {
        [SerializeField]
        private CurrencyStoreSlot slotPrefab = null;
        [SerializeField]
        private RectTransform slotsListRoot = null;
        private CurrencyStoreSlot[] slots = null;

        [SerializeField]
        private string tutPortalText = "tut portal text";
        [SerializeField]
        private string tutPortalButton = "tut portal but";
        [SerializeField]
        private string tutPortalActivationText = "portpamit";

        /// <summary>
        /// This flag is static, so it is shared by every window instance and outlives any single
        /// window.
        /// </summary>
        private static bool canClose = true;
        /// <summary>
        /// A value of -1 means no purchase is pending. Any other value is the index of the slot
        /// being bought.
        /// </summary>
        private int currentPurchaseSlotIndex = -1;

        public static bool IsWindowActive { get; private set; }

        public void Show(List<HardCurrencyItem> packs)
        {
            if (packs == null)
            {
                Debug.LogError("CurrencyStoreWindow: Show failed : Argument is null");
                StartCoroutine(CloseRoutine());
                return;
            }

            try
            {
                // All slots are created first and then built. If any step throws, the error is
                // logged and the window closes after a short delay instead of opening half-built.
                List<CurrencyStoreSlot> slots = new List<CurrencyStoreSlot>(5);
                foreach (var _ in packs)
                {
                    var slot = Instantiate(slotPrefab);
                    slot.transform.SetParent(slotsListRoot,false);
                    slots.Add(slot);
                }
                this.slots = slots.ToArray();
                for (var i = 0; i < this.slots.Length; i++)
                {
                    this.slots[i].Build(this, packs[i], i);
                }
            }
            catch (System.Exception exc)
            {
                Debug.LogError("CurrencyStoreWindow: " + exc.Message);
                StartCoroutine(CloseRoutine());
                return;
            }

            IsWindowActive = true;
            Debug.Log("CurrencyStoreWindow.Show()");

            // The offer loop only starts after all slots are built.
            StartCoroutine(TrackOffers());
        }

        public void BuyItem(CurrencyStoreSlot slot, int slotIndex)
        {
            // Taps made while a purchase is pending are ignored, so only one store purchase runs
            // at a time.
            if (currentPurchaseSlotIndex != -1)
            {
                return;
            }

            canClose = false;
            currentPurchaseSlotIndex = slotIndex;
            InApps.Store.Buy(slot.Pack.AppleProductId, OnSucceeded, OnFailed);
        }

        public override void Close()
        {
            // Closing is refused while a purchase is pending, so the success and failure callbacks
            // always find the window still open.
            if (!canClose)
            {
                return;
            }

            base.Close();
            IsWindowActive = false;
        }

        private void OnSucceeded()
        {
            // The pending index is read and then reset before anything else happens, so a new
            // purchase can start again.
            var slotIndex = currentPurchaseSlotIndex;
            currentPurchaseSlotIndex = -1;
            canClose = true;

            // The index is checked against the slot count before it is used.
            var pack = slotIndex < slots.Length ? slots[slotIndex] : null;
            if (pack != null)
            {
                // The same callback is passed as both of the reward window's handlers, so the
                // portal logic runs however that window is dismissed.
                UnityEngine.Events.UnityAction callback = () =>
                {
                    if (PlayerProgress.Instance.Info.Portal)
                    {
                        if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Portal, null))
                        {
                            if (!TutorialHub.IsShowed(PlayerProgress.GameActivities.Activity.Portal))
                            {
                                // ShowPortalReward starts by closing this window, so it is started
                                // through Coroutiner rather than through this component.
                                Coroutiner.InvokeAfter(() => true, () =>
                                {
                                    Coroutiner.StartCoroutine(ShowPortalReward());
                                });
                            }
                            else
                            {
                                TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal, null);
                            }
                        }
                        else
                        {
                            // This checks whether the purchase moved the balance across the portal
                            // cost. For example, with a cost of 100, a balance of 120 and a pack
                            // of 50, the earlier value is 70. Since 70 is below the cost and 120
                            // is not, the activation reward is shown.
                            int currentValuta = PlayerProgress.Instance.Gold;
                            int nextValuta = currentValuta - pack.Pack.Amount;
                            if (nextValuta < PortalSettings.Instance.Cost &&
                                currentValuta >= PortalSettings.Instance.Cost)
                            {
                                Instantiate(WindowPrefabs.Instance.universalRewardWindow).Show(UniversalRewardWindow.Special.Portal, null, null, tutPortalActivationText, null);
                            }
                        }
                    }
                };
                Game.Settings.Rarity rarity = pack.Pack.Rarity;
                Sprite sprite = pack.PackIconSprite;
                Instantiate(WindowPrefabs.Instance.universalRewardWindow).ShowCoinPackReceive(sprite, rarity, callback);
            }
        }

        private System.Collections.IEnumerator ShowPortalReward()
        {
            Close();

            // The root canvas raycaster is turned off so the window below cannot take input while
            // the portal reward is shown.
            var rayCaster = UIHelper.FindRootCanvas(gameObject).GetComponent<BaseRaycaster>();
            if (rayCaster != null)
                rayCaster.enabled = false;

            bool rewardShowed = false;
            Instantiate(WindowPrefabs.Instance.universalRewardWindow).Show(UI.DialogWindows.UniversalRewardWindow.Special.Portal,
            () =>
            {
                rewardShowed = true;
            }, null, tutPortalText, tutPortalButton);

            // The routine waits one frame at a time until the reward window's first callback sets
            // the flag.
            while (!rewardShowed)
                yield return null;

            TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal, null);
            StateManager.SetState(StateManager.State.Hub, true);
        }

        private void OnFailed()
        {
            currentPurchaseSlotIndex = -1;
            canClose = true;
        }

        private System.Collections.IEnumerator CloseRoutine()
        {
            // The short delay lets the opening animation begin before the window closes.
            yield return new WaitForSeconds(0.25f);
            Close();
        }

        private System.Collections.IEnumerator TrackOffers()
        {
            while (true)
            {
                // TryDisableOffer runs before UpdateSaleOffer, so an offer that has expired
                // switches to the default amount and hides its sale display on the same tick.
                foreach (var slot in this.slots)
                {
                    slot.Pack.TryDisableOffer();
                    slot.UpdateSaleOffer();
                }
                yield return new WaitForSeconds(1f);
            }
        }
    }
}
