/*
 * Fills the locked-inventory-slot confirmation panel once, when the component wakes, with
 * localized texts and the gold cost of unlocking the first locked inventory page.
 */
using Game.Common;
using Game.Settings;
using Local;
using Localization;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    public class InventoryLockedSlot : MonoBehaviour
    {
        [SerializeField]
        protected Text titleText;

        [SerializeField]
        Text descrTitle;

        [SerializeField]
        Text descr;

        [SerializeField]
        Text descrPriceLabel;

        [SerializeField]
        Text buttonMainLabel;

        protected bool isBuyingAndEnoughMoney;

        void Awake()
        {
            // The cost is read for the first locked page only at Awake, so if pages change while
            // this panel stays alive, the shown price is not updated.
            var cost = SingletonBehaviour<InventorySettings>
                .Instance.GetPageCost(PlayerProgress.Instance.Inventory.FirstLockedPageIndex);

            descrPriceLabel.text = cost.ToString();

            // The cost is also passed into the button's localized string, so the same number
            // appears in both the price label and the button.
            Localizer.LocalizeAndShow(buttonMainLabel, "unlock squad slot button", cost);
            Localizer.LocalizeAndShow(descrTitle, "locked slot confirm title");
            Localizer.LocalizeAndShow(descr, "locked slot confirm descr");
            Localizer.LocalizeAndShow(titleText, "locked slot confirm title");
        }
    }
}
