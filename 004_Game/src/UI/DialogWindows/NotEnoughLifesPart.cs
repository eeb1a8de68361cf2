/*
 * Localizes the title, description heading, description and button label of the not-enough-gold
 * panel when it wakes; the button text is the "to the bank" entry.
 */
using Local;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    public class NotEnoughLifesPart : MonoBehaviour
    {
        [SerializeField]
        protected Text titleText;

        [SerializeField]
        Text descrTitle;

        [SerializeField]
        Text descr;

        [SerializeField]
        Text okButtonLabel;

        void Awake()
        {
            Localizer.LocalizeAndShow(descrTitle, "not enough soft");
            Localizer.LocalizeAndShow(descr, "not enough soft desc");
            Localizer.LocalizeAndShow(okButtonLabel, "to the bank");
            Localizer.LocalizeAndShow(titleText, "enough gold title");
        }
    }
}
