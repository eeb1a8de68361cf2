/*
 * Base for purchase dialogs; it fills a title and description from localization keys. Subclasses
 * call GeneralSetup first. LocalizeDescriptionWithParams then rewrites the same description text
 * with format arguments.
 */
using Localization;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    public abstract class BaseBuyDialog : ConfirmDialog
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text descriptionText;

        protected void GeneralSetup(string productId, bool canBuy, string titleLocKey, string descriptionLocKey)
        {
            Localizer.LocalizeAndShow(titleText, titleLocKey);
            Localizer.LocalizeAndShow(descriptionText, descriptionLocKey);
        }

        protected void LocalizeDescriptionWithParams(string descriptionLocKey, params System.Object[] args)
        {
            Localizer.LocalizeAndShow(descriptionText, descriptionLocKey, args);
        }
    }
}
