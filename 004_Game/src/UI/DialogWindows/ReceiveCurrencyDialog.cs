/*
 * Builds a confirm dialog that tells the player they receive gold or gems. The two static entry
 * points each instantiate their own prefab from the WindowPrefabs singleton and pass the amount, a
 * title key and a description key to the private Show. Show stores the callback, localizes the
 * texts and attaches handlers to the inherited Confirm and Cancel events, which pass true to the
 * stored callback. The three overridden flags mark the dialog as an overlay that may hide and
 * overlap other windows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UI.DialogWindows;

namespace UI.DialogWindows
{
    public class ReceiveCurrencyDialog : ConfirmDialog
    {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text descriptionText;
        /// <summary>
        /// Set by Show before either event handler can run; the handlers call it directly, so a
        /// dialog whose Show was never called would throw on confirm or cancel.
        /// </summary>
        private Action<bool> action;
        protected void GeneralSetup(bool canBuy, string titleLocKey, string descriptionLocKey)
        {
            Localization.Localizer.LocalizeAndShow(titleText, titleLocKey);
            Localization.Localizer.LocalizeAndShow(descriptionText, descriptionLocKey);
        }

        protected void LocalizeDescriptionWithParams(string descriptionLocKey, params object[] args)
        {
            Localization.Localizer.LocalizeAndShow(descriptionText, descriptionLocKey, args);
        }

        /// <summary>
        /// Creates a new gold-dialog instance on every call, titled "daily_bonus" with "reward
        /// gold" as the description key.
        /// </summary>
        public static void ShowGoldForExpansiveAction(int value, Action<bool> action)
        {
            ReceiveCurrencyDialog dialog = UnityEngine.Object.Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.receiveCurrencyGoldDialog);
            dialog.Show(value, "daily_bonus", "reward gold", action);
        }

        /// <summary>
        /// Same flow as the gold version, but it uses the diamond-dialog prefab and the "reward
        /// gems" key.
        /// </summary>
        public static void ShowDiamondsForExpansiveAction(int value, Action<bool> action)
        {
            ReceiveCurrencyDialog dialog = UnityEngine.Object.Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.receiveCurrencyDiamondDialog);
            dialog.Show(value, "daily_bonus", "reward gems", action);
        }

        private void Show(int value, string title, string description, Action<bool> action)
        {
            this.action = action;
            var titleLocKey = title;
            var descriptionLocKey = description;

            // GeneralSetup localizes the title and description without arguments, then the
            // description key is localized again into the same text field with the value as an
            // argument.
            GeneralSetup(true, titleLocKey, descriptionLocKey);
            LocalizeDescriptionWithParams(descriptionLocKey, value);

            // Removing each handler before adding it keeps one subscription per event; removing a
            // handler that isn't attached does nothing, so a repeated Show never fires the
            // callback twice.
            Confirm -= OnConfirmAction;
            Confirm += OnConfirmAction;
            Cancel -= OnCancelAction;
            Cancel += OnCancelAction;
        }

        public override bool IsOverlayCanvas
        {
            get
            {
                return true;
            }
        }

        public override bool CanHideOtherWindows
        {
            get
            {
                return true;
            }
        }

        public override bool CanOverlapOtherWindows
        {
            get
            {
                return true;
            }
        }

        private void OnConfirmAction()
        {
            action(true);
        }

        private void OnCancelAction()
        {
            action(true);
        }
    }
}
