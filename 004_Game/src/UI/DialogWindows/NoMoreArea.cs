/*
 * Localizes the title, description and OK button label of the "no more area" panel when the
 * component wakes; it has no other behaviour.
 */
using Local;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    public class NoMoreArea : MonoBehaviour
    {
        [SerializeField]
        protected Text titleText;

        [SerializeField]
        Text descr;

        [SerializeField]
        Text okButtonLabel;

        void Awake()
        {
            Localizer.LocalizeAndShow(titleText, "no more area title");
            Localizer.LocalizeAndShow(descr, "no more area descr");
            Localizer.LocalizeAndShow(okButtonLabel, "ok");
        }
    }
}
