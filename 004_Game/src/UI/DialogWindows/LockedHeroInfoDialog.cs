/*
 * Extends the confirm dialog so its confirm button either just reads "ok" or takes the player to
 * the heroes screen and opens the prompt for the next locked squad slot. Setting
 * IsEnabledTransitionToParty picks the label and, when allowed, adds a one-shot handler to
 * Confirm. That handler starts a coroutine through Coroutiner. The coroutine switches to the
 * heroes state, waits for it to become current and then passes the first empty squad index to the
 * collection screen's locked-slot handler.
 */
using System.Collections;
using System.Diagnostics;
using Local;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    /// <summary>
    /// Appears when you click on locked heroes
    /// </summary>
    public class LockedHeroInfoDialog : ConfirmDialog
    {
        [SerializeField]
        private Text confirmButtonText;

        private bool isAutoCloseEnabled;
        private bool isAutoCloseSubscribed;
        private bool isToPartySubscribed;

        public bool IsEnabledTransitionToParty
        {
            set
            {
                // Disabling the text's own localizer component keeps it from replacing the label
                // set below.
                var localizedText = confirmButtonText.GetComponent<LocalizerTextComponent>();
                if (localizedText != null)
                    localizedText.enabled = false;

                if (!value)
                {
                    Localizer.LocalizeAndShow(confirmButtonText, "ok");
                    return;
                }

                Localizer.LocalizeAndShow(confirmButtonText, "unlock reward battle");

                // Prevents OnToPartyClick from being added to Confirm twice when the property is
                // set to true more than once.
                if (isToPartySubscribed)
                    return;

                // If the heroes collection is not unlocked or the tutorial is not complete, the
                // confirm button is disabled and no handler is added.
                if (!PlayerProgress.Instance.Info.HeroesCollection || !PlayerProgress.Instance.Tutorial.IsComplete)
                {
                    DisableUI.SetEnabled(confirmButton.gameObject, false);
                    return;
                }

                Confirm += OnToPartyClick;
                isToPartySubscribed = true;
            }
        }

        private void OnToPartyClick()
        {
            // The handler removes itself, so one confirm starts one transition.
            Confirm -= OnToPartyClick;
            Coroutiner.StartCoroutine(ShowBuyLockedSlot());
        }

        private IEnumerator ShowBuyLockedSlot()
        {
            TutorialHeroes.SkipTutorial = true;

            yield return new WaitForSeconds(0.2f);
            StateManager.SetState(StateManager.State.Heroes, false);
            
            // The state switch may take several frames, so this waits one frame at a time until
            // Heroes is current.
            while (StateManager.CurrentState != StateManager.State.Heroes)
                yield return null;

            var state = StateManager.Current as StateHeroes;
            
            if (state == null)
                yield break;

            var screen = StateManager.Current.GetComponentInChildren<HeroCollectionScreen>();

            if (screen == null)
                yield break;

            // Example: MaxSquadSize 5 with 3 heroes gives index 3, the slot just past the filled
            // ones; a full squad keeps 0.
            var firstClosedSlotIndex = 0;

            var player = PlayerProgress.Instance;

            if (player.Squad.Settings.MaxSquadSize > player.Squad.Heroes.Length)
            {
                firstClosedSlotIndex = player.Squad.Heroes.Length;

                Debug.Log("Try open squad slot on index = " + firstClosedSlotIndex);
            }
            else
                Debug.LogWarning("All slots in squad opened.");

            // An index of 0 opens nothing, which covers both a full squad and an empty hero list.
            if (firstClosedSlotIndex > 0)
                screen.OnLockedSlotClicked(firstClosedSlotIndex);
        }
    }
}
