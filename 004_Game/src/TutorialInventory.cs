/*
 * Shows the inventory tutorial in two one-time stages when the inventory state is current.
 * WaitAndStart waits out any state switch, then shows an introductory bottom panel. Next, if some
 * locked page already holds an item, it scrolls to that page and shows the panel again. Each stage
 * records its own TutorialTriggers flag so it runs once.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;

using Game.Common;
using Game.Settings;

using Local;

using UI.Inventory;

using UnityEngine;

#endregion

public sealed class TutorialInventory : TutorialBase {
    #region Fields

    [SerializeField]
    private string desc1 = "tut inventory 1";
    [SerializeField]
    private string desc2 = "tut inventory 2";

    [SerializeField]
    private List<string> desc;

    #endregion

    #region Methods

    /// <summary>
    /// Marks both inventory stages as shown.
    /// </summary>
    private static void Skip() {
        TutorialTriggers.Showed(TutorialTriggers.TutorialType.Inventory, null);
        TutorialTriggers.Showed(TutorialTriggers.TutorialType.InventoryLockedSlots, null);
    }

    private void Start() {
        if (StateManager.CurrentState == StateManager.State.Inventory) {
            StartCoroutine(WaitAndStart());
        }
    }

    private IEnumerator WaitAndStart() {
        while (StateManager.IsSwitching) {
            yield return null;
        }

        // first stage: before any inventory activity
        if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Inventory, null)) {
            bool showed = false;
            // System clicks stay blocked until the panel has been dismissed and the stage
            // recorded.
            StateManager.BlockSystemClick = true;
            TutorialPanel.ShowBottom(() => { TutorialPanel.Hide(() => { showed = true; }); }, desc, null, true);
            while (!showed) { yield return null; }

            TutorialTriggers.Showed(TutorialTriggers.TutorialType.Inventory, null);
            StateManager.BlockSystemClick = false;
        }

        // second: looking for the first locked page with runes inside
        if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.InventoryLockedSlots, null)) {
            // pageIndex counts the pages passed over, so after the break it is the index of the
            // first locked page holding an item. If none is found, the stage is not marked and is
            // checked again on the next run.
            bool hasLockedItems = false;
            int pageIndex = 0;
            foreach (InventoryPage page in PlayerProgress.Instance.Inventory.Pages) {
                if (page.Locked) {
                    foreach (Local.InventorySlot slot in page.Slots) {
                        if (slot.Item != null) {
                            hasLockedItems = true;
                            break;
                        }
                    }
                    if (hasLockedItems) {
                        break;
    }
                }
                ++pageIndex;
            }

            if (hasLockedItems) {
                // Waits one frame before scrolling.
                yield return null;
                // если нашли -- скроллим на эту страницу
                if (InventoryScreen.Instance != null) {
                    bool hPag = InventoryScreen.Instance.ScrollRectSnap.HorizontalPagination;
                    InventoryScreen.Instance.ScrollRectSnap.HorizontalPagination = true;
                    // Converts the page index to a screen index. Example: with PagesOnScreen 2,
                    // page 3 gives ActivePage 1. Horizontal pagination is switched on only while
                    // setting it, then restored.
                    InventoryScreen.Instance.ScrollRectSnap.ActivePage = pageIndex / SingletonBehaviour<InventorySettings>.Instance.PagesOnScreen;
                    InventoryScreen.Instance.ScrollRectSnap.HorizontalPagination = hPag;
                }

                // No need to show tut panel. Just show bottom info
                bool showed = false;
                // Uses the same text list as the first stage.
                TutorialPanel.ShowBottom(() => { TutorialPanel.Hide(() => { showed = true; }); }, desc, null, true);
                while (!showed) { yield return null; }

                TutorialTriggers.Showed(TutorialTriggers.TutorialType.InventoryLockedSlots, null);
            }
        }
    }

    #endregion
}
