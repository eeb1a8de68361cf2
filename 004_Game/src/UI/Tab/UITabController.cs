/*
 * Keeps one tab of a list selected: it registers itself as every tab's listener in Awake, then in
 * Start deselects all tabs and selects the one at startingTab. When a tab reports that it was
 * enabled, the controller deselects all tabs, after which that tab reselects itself. When a
 * selected tab hides itself because its panel has too little content, selection moves to the next
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.Tab
{
    public class UITabController : MonoBehaviour, UITabListener
    {
        [SerializeField]
        public List<UITabButton> tabs;

        public int startingTab;

        protected void Awake()
        {
            if (tabs != null)
            {
                foreach (var tab in tabs)
                {
                    tab.Listener = this;
                }
            }
        }

        protected void Start()
        {
            // Since tab is singleton, deactivate all related button
            // panel first
            if (tabs != null)
            {
                foreach (var tab in tabs)
                {
                    tab.EnableTab(false);
                }
            }

            // startingTab must be a valid index into tabs, or the list indexer throws.
            if (tabs != null && tabs[startingTab] != null)
            {
                tabs[startingTab].EnableTab(true);
            }
        }

        public void EnableTab(int value)
        {
            if (tabs != null && tabs[value] != null)
            {
                tabs[value].EnableTab(true);
            }
        }

        public void OnEnableTab(bool value)
        {
            // If a tab button invoke this method because it's enabled...
            if (value)
            {
                // Then disable all other tabs under this controller
                foreach (var tab in tabs)
                {
                    // Each EnableTab(false) calls back into OnEnableTab with false, which does
                    // nothing, so this loop does not recurse.
                    tab.EnableTab(false);
                }
            }
        }

        public void OnResfreshTab()
        {
            foreach (var tab in tabs)
            {
                // Hidden tabs refresh at once inside the setter; visible ones refresh on their
                // next Update.
                tab.NeedRefresh = true;
            }
        }

        public void OnActivateTab(UITabButton tab, bool value)
        {
            if (!value && tab.IsSelected)
            {
                SelectNextTab();
            }
        }

        public void SelectNextTab()
        {
            int currentActiveIndex = -1;

            for (int i = 0; i < tabs.Count; i++)
            {
                UITabButton button = tabs[i];

                if (button.IsSelected)
                {
                    currentActiveIndex = i;

                    break;
                }
            }

            // Wraps to 0 after the last tab, and also gives 0 when no tab was selected, since -1
            // becomes 0; with 3 tabs, selected index 2 gives 0 and index 0 gives 1.
            currentActiveIndex =
                (currentActiveIndex >= tabs.Count - 1)
                ? 0 : currentActiveIndex + 1;

            EnableTab(currentActiveIndex);
        }
    }
}
