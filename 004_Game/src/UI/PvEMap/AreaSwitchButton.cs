/*
 * Wires a click callback into a button and localizes its label as a next or previous location
 * control.
 */
namespace UI.PvEMap
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class AreaSwitchButton : MonoBehaviour
    {
        [SerializeField]
        private Text buttonLabel;

        [SerializeField]
        private UnityEngine.UI.Button button;

        public void SetUp(bool isNext, UnityAction onClick)
        {
            // Each call adds another listener, and earlier ones stay.
            button.onClick.AddListener(onClick);
            Localization.Localizer.LocalizeAndShow(buttonLabel, isNext ? "next loc" : "prev loc");
        }
    }
}
